/*
 * Draws a line graph into a WPF Panel from a flat float array of alternating frequency and gain
 * values, both on a 0–100 scale. PrintEQLine clears the panel, walks the array one pair at a time
 * and joins each point to the next with a half-opaque Line. The coordinates are scaled to the
 * panel's current ActualWidth and ActualHeight. TestData builds such an array whose values bounce
 * between 0 and 100.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace AlriNo
{
    public class VoiceEQLine
    {
        private Panel m_Panel = null;
        private string m_Color = "#EFEFEFEF";
        private double m_StrokeThickness = 4.0;
        private double m_Resolution = 1.0;

        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // The value changes only while it is still 1.0, so the thickness is multiplied
                // once: setting 2 gives 8, and a later set of 3 is then ignored.
                if (m_Resolution == 1.0)
                {
                    m_Resolution = value;
                    m_StrokeThickness *= value;
                }
            }
        }

        public VoiceEQLine(Panel panel, string color = "")
        {
            m_Panel = panel;

            if (!string.IsNullOrEmpty(color))
            {
                m_Color = color;
            }
        }

        public void PrintEQLine(float[] floatArray)
        {
            if (m_Panel != null)
            {
                m_Panel.Children.Clear();

                float Frequency = 0;
                float Gain = 0;
                float NextFrequency = 0;
                float NextGain = 0;

                int i = 0;
                // Each pass takes pair i as the segment start and pair i+2 as its end, then moves
                // one pair on, so consecutive points are chained.
                while (i < floatArray.Length)
                {
                    Frequency = GetArrayVal(floatArray, i);
                    Gain = GetArrayVal(floatArray, i + 1);
                    NextFrequency = GetArrayVal(floatArray, i + 2);
                    NextGain = GetArrayVal(floatArray, i + 3);

                    // Any negative value skips the segment, including the -1 that GetArrayVal
                    // returns past the end. The final point therefore starts no line, so 200 pairs
                    // give at most 199 lines.
                    if (Frequency >= 0 && Gain >= 0 && NextFrequency >= 0 && NextGain >= 0)
                    {
                        PrintLine(ToControlWidth(Frequency), ToControlHeight(Gain),
                            ToControlWidth(NextFrequency), ToControlHeight(NextGain));
                    }

                    i += 2;
                }
            }
        }

        public float GetArrayVal(float[] floatArray, int index)
        {
            if (index < floatArray.Length)
            {
                return floatArray[index];
            }

            // -1 stands for no value; PrintEQLine treats any negative as missing.
            return -1;
        }

        private float ToControlWidth(float width)
        {
            // Maps 0–100 onto pixels, e.g. 50 on a 300-wide panel gives 150; before layout
            // ActualWidth is 0 and every point lands at x 0.
            return (float)(((width / 100f) * m_Panel.ActualWidth));
        }

        private float ToControlHeight(float height)
        {
            return (float)(((height / 100f) * m_Panel.ActualHeight));
        }

        private void PrintLine(double X1, double Y1, double X2, double Y2)
        {
            SolidColorBrush brush = new SolidColorBrush();
            // The colour string is parsed for every segment, and a string the converter cannot
            // read makes this throw.
            brush.Color = (Color)ColorConverter.ConvertFromString(m_Color);
            brush.Opacity = .5;

            var line = new Line();
            line.HorizontalAlignment = HorizontalAlignment.Left;
            line.VerticalAlignment = VerticalAlignment.Top;
            line.X1 = X1; line.Y1 = Y1; line.X2 = X2; line.Y2 = Y2;
            line.Stroke = brush;
            line.StrokeThickness = m_StrokeThickness;

            m_Panel.Children.Add(line);
        }

        public static float[] TestData(float ofset)
        {
            float Frequency = 0;
            float Gain = 50 + ofset;
            int FrequencyDirection = 1;
            int GainDirection = 1;
            Random rand = new Random();

            // 400 values hold 200 frequency/gain pairs.
            float[] floatArray = new float[400];

            int i = 0;
            while (i < floatArray.Length)
            {
                if (i < floatArray.Length)
                {
                    floatArray[i] = Frequency;
                }

                if ((i + 1) < floatArray.Length)
                {
                    floatArray[i + 1] = Gain;
                }

                Frequency += (float)(.5 * FrequencyDirection);
                // The offset is added on every step on top of the 0.5 slope, e.g. ofset 1 takes
                // gain from 51 to 52.5, so it steepens the curve.
                Gain += (float)(.5 * GainDirection) + ofset;

                if (Frequency < 0)
                {
                    Frequency = 0;
                    FrequencyDirection = 1;
                }

                // Clamping at either edge reverses direction, so values bounce inside 0–100.
                if (Frequency > 100)
                {
                    Frequency = 100;
                    FrequencyDirection = -1;
                }

                if (Gain < 0) 
                {
                    Gain = 0;
                    GainDirection = 1;
                }
                if (Gain > 100)
                {
                    Gain = 100f;
                    GainDirection = -1;
                }

                i = i + 2;
            }

            return floatArray;
        }
    }
}
