/*
 * Draws a live recording waveform from level/time samples. SetMeterValus keeps the samples in a
 * rolling buffer, and PrintWave redraws the visible window as one mirrored zigzag polyline on
 * pnlWaves after each accepted sample. Setting IsRecording clears the buffer and switches the
 * APIConnector meter feed on or off. UserControl_Loaded hands the control to APIConnector with the
 * record-waveform meter type. Samples that arrive while not recording are dropped.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for RecordingWaveform.xaml
    /// </summary>
    public partial class RecordingWaveform : UserControl, IWavesMeter, IWavesControl
    {
        /// <summary>
        /// ColorConverter parses this string into a new brush each time a polyline is drawn.
        /// </summary>
        private const string m_LineColor = "#EFEFEFEF";

        private double m_WaveWidthOffset = 0;

        private bool m_IsRecording = false;
        private double m_LineStrokeThickness = 2;

        /// <summary>
        /// Once the buffer holds this many samples, each new sample evicts the oldest one.
        /// </summary>
        private int m_DataBufferMaxLength = 200;
        /// <summary>
        /// Width of the drawn time window, in the same units as the sample time; samples older than
        /// this, counted from the newest, are not drawn.
        /// </summary>
        private int m_MaxMediaDuration = 5;

        private List<Point> m_DataBuffer = new List<Point>();

        private double m_Resolution = 1;
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // Only the first change away from 1 is applied, so the stroke and the center-line
                // coordinates are scaled exactly once; later sets are ignored.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    m_WaveWidthOffset *= value;

                    AppHelper.SetResolution(pnlCont, value);
                    AppHelper.SetResolution(pnlInner, value, false);

                    m_LineStrokeThickness *= m_Resolution;
                    centerLine.StrokeThickness = m_LineStrokeThickness;
                    centerLine.X1 *= m_Resolution;
                    centerLine.Y1 *= m_Resolution;
                    centerLine.X2 *= m_Resolution;
                    centerLine.Y2 *= m_Resolution;
                }
            }
        }

        public string TimeString
        {
            get { return lblTime.Text; }
            set { lblTime.Text = value; }
        }

        public bool IsRecording
        {
            get { return m_IsRecording; }
            set
            {
                m_IsRecording = value;

                // Every assignment calls APIConnector, even when the value is unchanged; errors go
                // to AppHelper.ErrorHandler instead of reaching the caller.
                try
                {
                    if (m_IsRecording)
                    {
                        // Clearing before the feed starts keeps samples from an earlier take out
                        // of the new drawing.
                        m_DataBuffer.Clear();
                        APIConnector.RecordWaveformMetersProcess(true);
                    }
                    else
                    {
                        TimeString = "00:00";
                        APIConnector.RecordWaveformMetersProcess(false);
                    }
                }
                catch (Exception e)
                {
                    AppHelper.ErrorHandler(e);
                }
            }
        }
        private float WaveZero { get { return (float)(pnlBackground.ActualHeight / 2d); } }
        /// <summary>
        /// X of the newest sample: half the background width minus the offset, so the wave runs
        /// from the left edge up to about the center.
        /// </summary>
        private float WaveWidth { get { return (float)(pnlBackground.ActualWidth / 2d - m_WaveWidthOffset); } }

        public RecordingWaveform()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            APIConnector.LoadControlMeterType(this, APIMeterValueType.Meter_Record_Waveform);
        }

        public void SetMeterValus(float[] values)
        {
            try
            {
                // values[0] is the level and values[1] the time; shorter arrays are ignored.
                if (m_IsRecording && values.Length >= 2)
                {
                    float level = values[0];
                    float time = values[1];

                    if (m_DataBuffer.Count >= m_DataBufferMaxLength)
                        m_DataBuffer.RemoveAt(0);

                    m_DataBuffer.Add(new Point(time, level));

                    PrintWave();
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }

        private void PrintWave()
        {
            try
            {
                pnlWaves.Children.Clear(); // line
                PointCollection pointCollection = new PointCollection();

                // p holds the previous upper point and lastP the previous mirrored point, where
                // the next segment starts; both begin at the right end of the midline.
                Point p = new Point(WaveWidth, WaveZero);
                Point lastP = p;

                int count = m_DataBuffer.Count;
                if (count > 0)
                {
                    Point lastPoint = null;

                    // Walks from newest to oldest, so X runs right to left; lastPoint is fixed to
                    // the newest sample on the first pass, which makes millSec each sample's age
                    // relative to it.
                    for (int i = count - 1; i >= 0; i--)
                    {
                        Point point = m_DataBuffer[i];

                        if (lastPoint == null)
                            lastPoint = point;

                        float millSec = lastPoint.X - point.X;
                        float value = point.Y;

                        // Stops at the first sample that is older than the window or has a time
                        // after the newest one, so every older sample is dropped too.
                        if (millSec < 0 || millSec > m_MaxMediaDuration)
                        { /// out of frame with
                            break;
                        }

                        // Example with WaveWidth 100 and WaveZero 50: age 2.5 of 5 gives X = 100 -
                        // 100*0.5 = 50, and level 0.4 gives Y = 50 + 50*0.4 = 70.
                        Point newPoint = new Point(GetLineX(millSec, m_MaxMediaDuration), GetLineY(value));

                        float dX = p.X - newPoint.X;
                        // The mirrored point sits half a step further left with the level negated:
                        // previous X 100 and new X 80 give dX 20 and X 70, and level 0.4 gives Y
                        // 30.
                        Point newPoint2 = new Point((float)(newPoint.X - dX / 2d), GetLineY(-value));

                        AddToPolyline(pointCollection, lastP.X, lastP.Y, newPoint.X, newPoint.Y);
                        AddToPolyline(pointCollection, newPoint.X, newPoint.Y, newPoint2.X, newPoint2.Y);

                        p = newPoint;
                        lastP = newPoint2;
                    }
                }

                PrintPolyline(pointCollection);
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }
        
        private float GetLineX(float value, float length)
        {
            return WaveWidth - WaveWidth * (value / length);
        }

        private float GetLineY(float value)
        {
            // Level 0 lands on the midline; because WPF Y grows downward, positive levels are
            // drawn below it and negative levels above.
            return WaveZero + WaveZero * value;
        }

        private void PrintLine(double X1, double Y1, double X2, double Y2)
        {
            if (X1 < 0 || X1 > WaveWidth || X2 < 0 || X2 > WaveWidth)
                return;

            SolidColorBrush lineColor = new SolidColorBrush();
            lineColor.Color = (Color)ColorConverter.ConvertFromString(m_LineColor);

            Line myLine = new Line();
            myLine.HorizontalAlignment = HorizontalAlignment.Left;
            myLine.VerticalAlignment = VerticalAlignment.Top;
            myLine.X1 = X1;
            myLine.Y1 = Y1;
            myLine.X2 = X2;
            myLine.Y2 = Y2;
            myLine.Stroke = lineColor;
            myLine.StrokeThickness = m_LineStrokeThickness;
            pnlWaves.Children.Add(myLine);
        }

        /// <summary>
        /// Points with a negative X lie left of the panel and are not added.
        /// </summary>
        private void AddToPolyline(PointCollection pointCollection, double X1, double Y1, double X2, double Y2)
        {
            if (X1 >= 0)
            {
                System.Windows.Point p = new System.Windows.Point(X1, Y1);
                pointCollection.Add(p);
            }

            if (X2 >= 0)
            {
                System.Windows.Point p = new System.Windows.Point(X2, Y2);
                pointCollection.Add(p);
            }
        }

        private void PrintPolyline(PointCollection pointCollection)
        {
            SolidColorBrush lineColor = new SolidColorBrush();
            lineColor.Color = (Color)ColorConverter.ConvertFromString(m_LineColor);

            Polyline polyLine = new Polyline();
            polyLine.Stroke = lineColor;
            polyLine.StrokeThickness = m_LineStrokeThickness;
            polyLine.FillRule = FillRule.EvenOdd;
            polyLine.Points = pointCollection;
            pnlWaves.Children.Add(polyLine);
        }

        /// <summary>
        /// Float pair used for buffered samples (X time, Y level) and for computed coordinates; it
        /// hides System.Windows.Point inside this class, so WPF points are written fully qualified.
        /// </summary>
        public class Point
        {
            public float X;
            public float Y;

            public Point(float x, float y)
            {
                X = x;
                Y = y;
            }
        }
    }
}
