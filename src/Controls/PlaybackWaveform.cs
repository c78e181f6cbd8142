/*
 * Draws a recorded file's level samples as a row of line segments, colours the segments up to the
 * playback position, lets the user pick a position by clicking or dragging on the meter, and lets
 * the user trim a range with two sliders. LoadWavesData fills the point buffer and calls
 * PrintWave. PrintWave turns the samples into Line shapes, records each line with its time offset
 * in m_LinesTime, may shrink the drawing width, and resets the sliders. Setting MediaPosition
 * recolours those recorded lines, and drawing, positions and range values all scale by
 * MediaDuration, so it should be set before loading. Mouse handlers use mouse capture to tell
 * whether the meter, the left slider or the right slider is being dragged, and they raise
 * PlaybackPositionChanged or MediaRangeChanged on release.
 */
namespace AlriNo.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;
    using System.Collections.Generic;
    using AlriNo.MediaRecorder;
    using System.Windows.Threading;

    public partial class PlaybackWaveform : UserControl, IWavesControl
    {
        #region Constants
        /// <summary>
        /// Stroke for lines after the playback position, written as #AARRGGBB so it can be compared
        /// with the text form of a SolidColorBrush in PrintMediaPosition.
        /// </summary>
        private const string m_LineNormalColor = "#EFEFEFEF";
        /// <summary>
        /// Stroke for lines at or before the playback position.
        /// </summary>
        private const string m_LineBlueColor = "#FF00A3EB";
        private const float m_LineResolutionAlpha = 2.0f;
        #endregion

        #region Public Fields

        #region Private Fields
        /// <summary>
        /// Multiplied once by Resolution and applied to each new Line in PrintLine.
        /// </summary>
        private double m_LineStrokeThickness = 2.0f;
        /// <summary>
        /// Samples from the loaded metadata in file order, with X as a time in seconds (PrintWave
        /// converts differences with SecondToMillisecond) and Y as a level.
        /// </summary>
        private List<LinePoint> m_DataBuffer = new List<LinePoint>();
        /// <summary>
        /// Holds one entry per drawn line with its time offset in milliseconds; PrintWave rebuilds
        /// it and PrintMediaPosition reads it to colour the lines.
        /// </summary>
        private List<LineTime> m_LinesTime = new List<LineTime>();
        /// <summary>
        /// Hides the position label once the interval passes without another ShowTimeLable call,
        /// which restarts it.
        /// </summary>
        private DispatcherTimer m_HideTimeLableTimer;
        /// <summary>
        /// In milliseconds: 4000 gives a four-second delay.
        /// </summary>
        private int m_HideTimeLableTimerInterval = 4000;

        /// <summary>
        /// Minimum span in milliseconds mapped onto the width. Shorter media is drawn to scale
        /// against 10000 ms, and the width then shrinks to the last point.
        /// </summary>
        private long m_MediaMinLength = 10000;//10 Seconds
        /// <summary>
        /// Held in ticks, as the APIConnector conversions expect; it is also the upper bound for
        /// MediaPosition.
        /// </summary>
        private long m_MediaDuration;
        private long m_MediaPosition;
        private bool m_IsDisabled;

        /// <summary>
        /// Mouse point at the start of a slider drag, relative to the slider canvas;
        /// SetPositionByMouse also writes the meter point here, relative to pnlWaves.
        /// </summary>
        private Point m_MousStart;
        /// <summary>
        /// Margins at drag start, so moves are applied as offsets from where the drag began rather
        /// than from the current margin.
        /// </summary>
        private double m_LeftStart;
        private double m_RightStart;

        private bool m_IsPlaying;
        /// <summary>
        /// Starts at 1; the Resolution setter acts only while it is still 1.
        /// </summary>
        private double m_Resolution = 1.0f;
        #endregion

        #endregion

        #region Constructores
        /// <summary>
        /// Wires the meter and both sliders to capture-based mouse handlers and creates the
        /// label-hiding timer; any exception is passed to AppHelper.ErrorHandler and not rethrown.
        /// </summary>
        public PlaybackWaveform()
        {
            try
            {
                InitializeComponent();

                //Mouse Move and Click
                //Mouse Down
                pnlMeter.MouseLeftButtonDown += new MouseButtonEventHandler(PnlMeter_MouseLeftButtonDown);
                pnlMeter.MouseUp += new MouseButtonEventHandler(PnlMeter_MouseUp);
                pnlMeter.MouseMove += new MouseEventHandler(PnlMeter_MouseMove);

                sliderLeft.MouseLeftButtonDown += new MouseButtonEventHandler(sliderLeft_MouseLeftButtonDown);
                // Both sliders share OnMouseUp and OnMouseMove, which tell them apart by
                // Mouse.Captured.
                sliderLeft.MouseUp += new MouseButtonEventHandler(OnMouseUp);
                sliderLeft.MouseMove += new MouseEventHandler(OnMouseMove);

                sliderRight.MouseLeftButtonDown += new MouseButtonEventHandler(sliderRight_MouseLeftButtonDown);
                sliderRight.MouseUp += new MouseButtonEventHandler(OnMouseUp);
                sliderRight.MouseMove += new MouseEventHandler(OnMouseMove);

                //Timer
                m_HideTimeLableTimer = new DispatcherTimer();
                m_HideTimeLableTimer.Tick += new EventHandler(M_HideTimeLableTimer_Tick);
                // The five-argument TimeSpan takes days, hours, minutes, seconds and milliseconds.
                m_HideTimeLableTimer.Interval = new TimeSpan(0, 0, 0, 0, m_HideTimeLableTimerInterval);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised on meter mouse-up with the clamped MediaPosition in ticks.
        /// </summary>
        public event PlaybackPositionChangedDelegate PlaybackPositionChanged;
        /// <summary>
        /// Raised when a slider drag ends, with MediaRangeStart and MediaRangeEnd in ticks.
        /// </summary>
        public event MediaRangeChangedDelegate MediaRangeChanged;
        /// <summary>
        /// Reports which part was pressed, and Normal when a capture ends.
        /// </summary>
        public event WaveformMouseStateDelegate WaveformMouseState;
        #endregion

        #region Delegates
        public delegate void PlaybackPositionChangedDelegate(long newPosition);
        public delegate void MediaRangeChangedDelegate(long start, long end);
        public delegate void WaveformMouseStateDelegate(MouseState state);
        #endregion

        #region Properties
        /// <summary>
        /// Only the first set made while the stored value is 1 takes effect: it scales the panels
        /// through AppHelper.SetResolution and multiplies the stroke thickness, and any later set
        /// is ignored. Example: setting 1.5 turns the 2.0 stroke into 3.0, and a following set of 2
        /// changes nothing.
        /// </summary>
        public double Resolution
        {
            get { return this.m_Resolution; }

            set
            {
                if (this.m_Resolution == 1)
                {
                    this.m_Resolution = value;

                    AppHelper.SetResolution(this.pnlCont, value);
                    AppHelper.SetResolution(this.pnlMeter, value, false);
                    AppHelper.SetResolution(this.sliderPositionCover, value, false);

                    this.m_LineStrokeThickness *= this.m_Resolution;
                }
            }
        }

        /// <summary>
        /// A plain store that does not redraw.
        /// </summary>
        public long MediaDuration
        {
            get { return this.m_MediaDuration; }

            set
            {
                this.m_MediaDuration = value;
            }
        }

        public long MediaPosition
        {
            get { return this.m_MediaPosition; }

            set
            {
                // Clamps the value to 0..MediaDuration. Example: with a duration of 500, setting
                // 700 stores 500.
                if (value < 0)
                {
                    value = 0;
                }

                if (value > this.m_MediaDuration)
                {
                    value = this.m_MediaDuration;
                }

                this.m_MediaPosition = value;

                // Recolours the drawn lines on every set, even when the value is unchanged.
                PrintMediaPosition();
            }
        }

        /// <summary>
        /// Maps the left slider's margin to ticks by its share of WaveWidth. Example: a margin of
        /// 50 on a 200-wide wave with duration 1000 gives 250. Returns 0 when the width is not
        /// positive.
        /// </summary>
        public long MediaRangeStart
        {
            get
            {
                var result = (double)0;
                var width = this.WaveWidth;

                if (width > 0)
                {
                    var rate = this.sliderLeft.Margin.Left / width;
                    result = this.m_MediaDuration * rate;
                }

                return (long)result;
            }

            set
            {
                // Converts ticks back to a margin; the set is skipped when the duration is 0,
                // which avoids dividing by zero. SetSliderLeft clamps the result.
                if (this.m_MediaDuration > 0)
                {
                    var rate = (double)value / (double)this.m_MediaDuration;
                    var newLeft = this.WaveWidth * rate;
                    SetSliderLeft(newLeft);
                }
            }
        }

        /// <summary>
        /// Measures the right slider's margin back from the end. Example: a margin of 50 on a
        /// 200-wide wave with duration 1000 gives 1000 - 250 = 750.
        /// </summary>
        public long MediaRangeEnd
        {
            get
            {
                var result = (double)0;
                var width = this.WaveWidth;

                if (width > 0)
                {
                    var rate = this.sliderRight.Margin.Right / width;
                    result = this.m_MediaDuration - (this.m_MediaDuration * rate);
                }
                
                // A result of 0, as with zero width or zero duration, is reported as 1.
                if (result == 0)
                {
                    result = 1;
                }

                return (long)result;
            }

            set
            {
                if (this.m_MediaDuration > 0)
                {
                    // A value of 0 or less selects the full duration, which puts the right slider
                    // at margin 0.
                    var duration = (value > 0) ? value : this.m_MediaDuration;
                    var rate = (double)duration / (double)this.m_MediaDuration;
                    // Example: a value of 750 out of 1000 on a width of 200 gives a margin of 200
                    // - 150 = 50.
                    var newRight = this.WaveWidth - (this.WaveWidth * rate);
                    SetSliderRight(newRight);
                }
            }
        }

        public string MediaPositionString
        {
            get
            {
                // Reads the label's content as text; null content makes ToString throw.
                return this.lblMediaPosition.Content.ToString();
            }

            set
            {
                this.lblMediaPosition.Content = value;
            }
        }

        public bool IsPlaying
        {
            get
            {
                return this.m_IsPlaying;
            }

            set
            {
                this.m_IsPlaying = value;

                // Setting true shows the label and restarts its hide timer. Setting false leaves
                // the label as it is until the timer hides it.
                if (this.m_IsPlaying == true)
                {
                    this.ShowTimeLable();
                }
            }
        }

        /// <summary>
        /// Checked only when a press starts and on meter moves, so a slider drag already under way
        /// still moves and releases normally.
        /// </summary>
        public bool Disabled
        {
            get
            {
                return this.m_IsDisabled;
            }

            set
            {
                this.m_IsDisabled = value;
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Half the drawable meter height after pnlWaves' top and bottom margins; GetLineY scales
        /// levels around this baseline. Example: a height of 100 with margins of 10 and 10 gives
        /// 40.
        /// </summary>
        private float WaveZero
        {
            get
            {
                var top = this.pnlWaves.Margin.Top;
                var bottom = this.pnlWaves.Margin.Bottom;
                var height = this.pnlMeter.Height - top - bottom;
                var half = height / 2;
                return (float)half;
            }
        }

        /// <summary>
        /// Drawable width: the slider canvas width less pnlWaves' side margins. Setting it resizes
        /// the canvas to that width plus the margins and repositions the label.
        /// </summary>
        private float WaveWidth
        {
            get
            {
                var left = this.pnlWaves.Margin.Left;
                var right = this.pnlWaves.Margin.Right;
                var width = this.SlidersCanvas.Width - left - right;
                return (float)width;
            }

            set
            {
                var left = this.pnlWaves.Margin.Left;
                var right = this.pnlWaves.Margin.Right;
                this.SlidersCanvas.Width = value + left + right;
                this.SetTimeLablePosition(this.SlidersCanvas.Width);
            }
        }

        /// <summary>
        /// The slider canvas is sliderPositionCover; its width defines WaveWidth.
        /// </summary>
        private Grid SlidersCanvas
        {
            get
            {
                return this.sliderPositionCover;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Formats both tick values with APIConnector and writes them to the label as "start /
        /// end".
        /// </summary>
        public void SetMediaPositionTimeString(long startTicks, long endTicks)
        {
            var str = APIConnector.TicksToStringTime(startTicks) + " / " + APIConnector.TicksToStringTime(endTicks);
            this.MediaPositionString = str;
        }

        /// <summary>
        /// پخش کننده مربوطه صدا رو هندل می کنیم، طبق فایلی که نمایش داده یا در حال پخش آن هست
        /// </summary>
        /// <param name="metadata"></param>
        public void LoadWavesData(RecordFileMetadata? metadata)
        {
            // Resets the canvas to the meter width before drawing, so a width shrunk by an earlier
            // PrintWave does not carry over. Null metadata still redraws, leaving an empty wave
            // and default sliders.
            try
            {
                //Canvas Width = Main Panel Width
                this.SlidersCanvas.Width = this.pnlMeter.Width;

                //Clear Old Datas ...
                this.m_DataBuffer.Clear();

                if (metadata != null)
                {
                    float[] timeLines = metadata.Value.PlaybackTime;
                    float[] levelLines = metadata.Value.PlaybackLevel;
                    int timeLinesCount = timeLines.Length;
                    int levelLinesCount = levelLines.Length;

                    // Arrays of different lengths load nothing, yet the label is still shown and
                    // the empty buffer is drawn.
                    if (timeLinesCount == levelLinesCount)
                    {
                        for (int i = 0; i < timeLinesCount; i++)
                        {
                            var x = timeLines[i];
                            var y = levelLines[i];
                            var pt = new LinePoint(x, y);
                            this.m_DataBuffer.Add(pt);
                        }
                    }

                    this.ShowTimeLable();
                }

                // Runs with or without data, clearing old lines and resetting the sliders.
                this.PrintWave();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        private void OnPlaybackPositionChanged(long position)
        {
            // The null check keeps an event with no subscribers from throwing.
            if (this.PlaybackPositionChanged != null)
            {
                this.PlaybackPositionChanged(position);
            }
        }

        private void OnMediaRangeChanged(long start, long end)
        {
            if (this.MediaRangeChanged != null)
            {
                this.MediaRangeChanged(start, end);
            }
        }
        #endregion

        #region TimeLable
        /// <summary>
        /// Calling Stop and then Start restarts the countdown, so the label stays visible for the
        /// full interval after the most recent call.
        /// </summary>
        private void ShowTimeLable()
        {
            if (this.lblMediaPosition.Visibility != System.Windows.Visibility.Visible)
            {
                this.lblMediaPosition.Visibility = System.Windows.Visibility.Visible;
            }

            this.m_HideTimeLableTimer.Stop();
            this.m_HideTimeLableTimer.Start();
        }

        private void M_HideTimeLableTimer_Tick(object sender, EventArgs e)
        {
            // Stops itself first, so it fires once per ShowTimeLable.
            this.m_HideTimeLableTimer.Stop();

            // Uses Hidden rather than Collapsed, so the label keeps its layout space.
            if (this.lblMediaPosition.Visibility != System.Windows.Visibility.Hidden)
            {
                this.lblMediaPosition.Visibility = System.Windows.Visibility.Hidden;
            }
        }
        #endregion

        #region Wave Drawing
        /// <summary>
        /// نمودار صدا را چاپ می کنیم
        /// </summary>
        private void PrintWave()
        {
            // Rebuilds every line from m_DataBuffer. Each sample after the first is drawn from the
            // previously drawn point to a new point. The new point's x is the sample's time offset
            // from the first sample over waveFWidth, and its y comes from the sample's level.
            // Drawing stops at the first sample with a non-positive time or an offset outside the
            // span.
            try
            {
                // Both are cleared together, so m_LinesTime holds only lines that are present in
                // pnlWaves.
                this.pnlWaves.Children.Clear();
                this.m_LinesTime.Clear();

                System.Windows.Shapes.Line currentLine;
                LinePoint dataBufferPrev = null;
                string waveColor = m_LineNormalColor;
                // The first segment starts at x 0 on the baseline, not at the first sample.
                LinePoint currentPoint = new LinePoint(0, WaveZero);

                //Wave Points
                int totalCount = this.m_DataBuffer.Count;

                long waveILength = APIConnector.TicksToMillisecond(this.m_MediaDuration);
                float waveFLength = waveILength;
                // The span mapped onto the width is the duration, or 10000 ms if the duration is
                // shorter. Example: a 4000 ms file spans 10000, so a sample 4 s in lands at 40% of
                // the width.
                float waveFWidth = ((waveFLength > m_MediaMinLength) ? (waveFLength) : m_MediaMinLength);
                int step = 1;
                if (totalCount > 0)
                {
                    for (int i = 0; i < totalCount; i = i + step)
                    {
                        var dataBufferItem = this.m_DataBuffer[i];
                        //Prev Point
                        if (dataBufferPrev == null)
                        {
                            // The first sample only sets the reference point and is not drawn;
                            // this variable is never reassigned, so every later offset is measured
                            // from the first sample.
                            dataBufferPrev = dataBufferItem;
                            continue;
                        }

                        //TimeOffset
                        var cTimeOffset = this.SecondToMillisecond(dataBufferItem.X - dataBufferPrev.X);

                        var cValue = dataBufferItem.Y;
                        // An offset past the media length becomes -1, which fails the test below
                        // and ends the loop.
                        cTimeOffset = (cTimeOffset <= waveFLength) ? cTimeOffset : -1;

                        // Example: with WaveWidth 400, a 4000 ms duration and a sample 2 s after
                        // the first, the offset is 2000 ms and x = 400 × 2000 / 10000 = 80.
                        if ((dataBufferItem.X > 0) && (cTimeOffset >= 0) && (cTimeOffset <= waveFWidth))
                        {
                            LinePoint newPoint = new LinePoint(GetLineX(cTimeOffset, waveFWidth), GetLineY(cValue));

                            // PrintLine returns null when either x lies outside 0..WaveWidth;
                            // AddLineTime then skips that line, but the current point still
                            // advances.
                            currentLine = PrintLine(currentPoint.X, currentPoint.Y, newPoint.X, newPoint.Y, waveColor);

                            //Time
                            AddLineTime(currentLine, cTimeOffset);

                            //update Current Point
                            currentPoint = newPoint;
                        }
                        else
                        {
                            break;
                        }
                    }
                }

                // For short media, the width shrinks to the last drawn x, so the slider range
                // covers only drawn data. Example: 4000 ms at width 400 with a last sample 4 s
                // after the first gives a width of 160.
                if (waveFLength < waveFWidth)
                {
                    this.WaveWidth = currentPoint.X;
                }

                // Every redraw returns the sliders to the full range.
                SetSlidersDefault();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Multiplies by 1000; PrintWave applies it to differences between sample X values.
        /// </summary>
        private float SecondToMillisecond(float second)
        {
            var result = second * 1000f;
            return result;
        }

        /// <summary>
        /// Colours each recorded line blue if its time offset is at or before the position and in
        /// the normal colour otherwise; when the position equals the full length, every line turns
        /// blue.
        /// </summary>
        private void PrintMediaPosition()
        {
            try
            {
                long waveILength = APIConnector.TicksToMillisecond(this.m_MediaDuration);
                long mediaPosition = APIConnector.TicksToMillisecond(this.m_MediaPosition);

                foreach (var item in this.m_LinesTime)
                {
                    var line = item.Line;

                    if (item.Time <= mediaPosition || mediaPosition == waveILength)
                    {
                        // Compares the brush's #AARRGGBB text with the constant, so a new brush is
                        // made only when the colour actually changes.
                        if (line.Stroke.ToString() != m_LineBlueColor)
                        {
                            var brush = new SolidColorBrush();
                            //Set Blue Color
                            brush.Color = (Color)ColorConverter.ConvertFromString(m_LineBlueColor);
                            line.Stroke = brush;
                        }
                    }
                    else
                    {
                        if (line.Stroke.ToString() != m_LineNormalColor)
                        {
                            var brush = new SolidColorBrush();
                            //Set Normal Color
                            brush.Color = (Color)ColorConverter.ConvertFromString(m_LineNormalColor);
                            line.Stroke = brush;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        #endregion

        #region TimeLable
        /// <summary>
        /// Places the label at x plus the left margin, moves it to the left of x when it would
        /// overrun the right edge, and keeps it at or after the left margin. Does nothing while the
        /// duration is 0.
        /// </summary>
        private void SetTimeLablePosition(double x)
        {
            if (this.m_MediaDuration > 0)
            {     
                // ActualWidth is 0 until the label's first layout, so the edge checks then treat
                // the label as zero-width.
                double lableWidth = this.lblMediaPosition.ActualWidth;

                double offsetX = this.pnlWaves.Margin.Left;
                double waveWidth = this.WaveWidth;
                double maxX = offsetX + waveWidth - lableWidth;
                double offsetXDouble = offsetX * 2;
                double checkMaxX = waveWidth + offsetX - lableWidth;

                x += offsetX;

                //Set position
                if (x > checkMaxX)
                {
                    // Example: with a margin of 10, a wave of 200 and a label of 50, an x of 170
                    // becomes 180, which is past 160, so the label moves to 110.
                    x -= (lableWidth + offsetXDouble);
                    if (x > maxX)
                    {
                        x = maxX;
                    }
                }

                if (x < offsetX)
                {
                    x = offsetX;
                }

                // When the meter leaves more room than the label's width beyond the wave and both
                // margins, this overrides the steps above, and the label stays fixed there instead
                // of following the mouse.
                if (this.pnlMeter.Width - (waveWidth + offsetXDouble) > lableWidth)
                {
                    x = waveWidth + offsetXDouble;
                }

                this.lblMediaPosition.Margin = new Thickness(x, 0, 0, 0);
            }
        }
        #endregion

        #region LineTime
        private void AddLineTime(System.Windows.Shapes.Line line, float time)
        {
            // Lines that PrintLine rejected arrive as null and are not recorded, so they are never
            // recoloured.
            if (line != null)
            {
                var item = new LineTime(line, time);
                this.m_LinesTime.Add(item);
            }
        }
        #endregion

        #region Mouse Methods
        /// <summary>
        /// Starts a meter drag only when the control is enabled and neither slider holds the mouse;
        /// capturing pnlMeter keeps moves and the release routed here even outside the control.
        /// </summary>
        private void PnlMeter_MouseLeftButtonDown(
            object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (this.m_IsDisabled == false)
                {
                    //mouse Capture pnlMeter
                    //If mouse is not captured
                    if (Mouse.Captured != this.sliderLeft)
                    {
                        //If mouse is not captured
                        if (Mouse.Captured != sliderRight)
                        {
                            Mouse.Capture(pnlMeter);
                            // The click itself sets the position, before any move.
                            this.SetPositionByMouse();

                            this.OnWaveformMouseState(MouseState.MeterMouseDown);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        private void PnlMeter_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Acts only when a meter drag ends; the position event fires once, on release, not
            // during the drag.
            if (Mouse.Captured == this.pnlMeter)
            {
                //Cancel Mouse Capture
                Mouse.Capture(null);
                var position = this.MediaPosition;
                this.OnPlaybackPositionChanged(position);
                this.OnWaveformMouseState(MouseState.Normal);
            }
        }

        private void PnlMeter_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.m_IsDisabled == false)
            {
                // Any hover over the enabled meter shows the label and restarts its timer; the
                // position follows the mouse only while the meter holds capture.
                this.ShowTimeLable();

                if (Mouse.Captured == pnlMeter)
                {
                    this.SetPositionByMouse();
                }
            }
        }

        private void sliderLeft_MouseLeftButtonDown(
            object sender, MouseButtonEventArgs e)
        {
            if (this.m_IsDisabled == false)
            {
                //Mouse - Start 
                Mouse.Capture(sliderLeft);
                // Records the mouse point and current margin, so OnMouseMove can add the distance
                // moved.
                this.m_MousStart = Mouse.GetPosition(this.SlidersCanvas);
                this.m_LeftStart = sliderLeft.Margin.Left;

                this.OnWaveformMouseState(MouseState.SliderLeftMouseDown);
            }
        }

        private void sliderRight_MouseLeftButtonDown(
            object sender, MouseButtonEventArgs e)
        {
            if (this.m_IsDisabled == false)
            {
                //Mouse - Start 
                Mouse.Capture(sliderRight);
                this.m_MousStart = Mouse.GetPosition(this.SlidersCanvas);
                // The right slider's offset is its right margin, so moving the mouse to the right
                // shrinks it.
                this.m_RightStart = sliderRight.Margin.Right;

                this.OnWaveformMouseState(MouseState.SliderRightMouseDown);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends whichever slider drag holds the capture and reports the new range in ticks;
            // other releases are ignored.
            if (Mouse.Captured == sliderLeft)
            {
                //Cancel Mouse Capture
                Mouse.Capture(null);
                OnMediaRangeChanged(this.MediaRangeStart, this.MediaRangeEnd);
                this.OnWaveformMouseState(MouseState.Normal);
            }
            else if (Mouse.Captured == sliderRight)
            {
                //Cancel Mouse Capture
                Mouse.Capture(null);
                OnMediaRangeChanged(this.MediaRangeStart, this.MediaRangeEnd);
                this.OnWaveformMouseState(MouseState.Normal);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == sliderLeft)
            {
                //Positons
                Point mousPoint = Mouse.GetPosition(this.SlidersCanvas);
                // Example: a drag that started at margin 40 with the mouse at x 100 gives 70 when
                // the mouse reaches 130, before SetSliderLeft clamps it.
                double newLeft = this.m_LeftStart + (mousPoint.X - this.m_MousStart.X);
                this.SetSliderLeft(newLeft);
            }
            else if (Mouse.Captured == sliderRight)
            {
                //Positons
                Point mousPoint = Mouse.GetPosition(this.SlidersCanvas);
                // The distance is subtracted because the margin is measured from the right: moving
                // 30 to the right from margin 40 gives 10.
                double newRight = this.m_RightStart - (mousPoint.X - this.m_MousStart.X);
                this.SetSliderRight(newRight);
            }

            // During a slider drag, the label follows the mouse and shows the selected range
            // rather than the playback position.
            if (Mouse.Captured == sliderLeft || Mouse.Captured == sliderRight)
            {
                var pos = Mouse.GetPosition(this.SlidersCanvas);
                this.SetTimeLablePosition(pos.X);
                this.SetMediaPositionTimeString(this.MediaRangeStart, this.MediaRangeEnd);
            }
        }
        #endregion

        #region WaveformMouseState
        private void OnWaveformMouseState(MouseState state)
        {
            if (this.WaveformMouseState != null)
            {
                this.WaveformMouseState(state);
            }
        }

        /// <summary>
        /// Values reported through WaveformMouseState: the part that holds the mouse, or Normal
        /// once it is released.
        /// </summary>
        public enum MouseState
        {
            Normal,
            MeterMouseDown,
            SliderLeftMouseDown,
            SliderRightMouseDown
        }
        #endregion

        #region Positions
        /// <summary>
        /// Maps the mouse x inside pnlWaves to ticks by its share of WaveWidth and applies it only
        /// if it lies strictly inside the wave and within the slider range. Example: x 50 on a
        /// width of 200 with duration 1000 gives 250, which is kept only if the range covers 250.
        /// Any other point leaves the position unchanged.
        /// </summary>
        private void SetPositionByMouse()
        {
            this.m_MousStart = Mouse.GetPosition(this.pnlWaves);
            var widthF = this.WaveWidth;
            if ((this.m_MousStart.X > 0) && (widthF - this.m_MousStart.X > 0))
            {
                var rate = this.m_MousStart.X / widthF;
                var position = (long)(this.MediaDuration * rate);

                if ((position >= this.MediaRangeStart) && (position <= this.MediaRangeEnd))
                {
                    this.MediaPosition = position;
                    this.SetTimeLablePosition(this.m_MousStart.X);
                    // The label shows the new position against the range end, not the full
                    // duration.
                    this.SetMediaPositionTimeString(this.MediaPosition, this.MediaRangeEnd);
                }
            }
        }

        /// <summary>
        /// Clamps the margin between 0 and the room left of the right slider, so the sliders cannot
        /// overlap, and sizes the cover to the margin. Example: a canvas of 300, sliders 10 wide
        /// and a right margin of 50 give a maximum of 300 - 10 - 60 = 230.
        /// </summary>
        private void SetSliderLeft(double newLeft)
        {
            var panelWidth = this.SlidersCanvas.Width;

            double maxLeft = panelWidth - (this.sliderLeft.Width) - (this.sliderRight.Margin.Right + this.sliderRight.Width);
            newLeft = (newLeft < 0) ? (0) : (newLeft);
            newLeft = (newLeft > maxLeft) ? (maxLeft) : (newLeft);
            if ((newLeft >= 0) && (newLeft <= maxLeft))
            {
                sliderLeft.Margin = new Thickness(newLeft, 0, 0, 0);
                sliderLeftCover.Width = newLeft;
            }
        }

        /// <summary>
        /// Mirrors SetSliderLeft for the right margin, which is limited by the left slider's margin
        /// and both slider widths.
        /// </summary>
        private void SetSliderRight(double newRight)
        {
            newRight = (newRight < 0) ? (0) : (newRight);

            double maxRight = this.SlidersCanvas.Width - (this.sliderRight.Width) - (this.sliderLeft.Margin.Left + this.sliderLeft.Width);
            newRight = (newRight < 0) ? (0) : (newRight);
            newRight = (newRight > maxRight) ? (maxRight) : (newRight);
            if ((newRight >= 0) && (newRight <= maxRight))
            {
                sliderRight.Margin = new Thickness(0, 0, newRight, 0);
                sliderRightCover.Width = newRight;
            }
        }

        /// <summary>
        /// Puts both sliders at the edges, selecting the whole wave.
        /// </summary>
        private void SetSlidersDefault()
        {
            this.sliderLeft.Margin = new Thickness(0, 0, 0, 0);
            this.sliderLeftCover.Width = 0;
            this.sliderRight.Margin = new Thickness(0, 0, 0, 0);
            this.sliderRightCover.Width = 0;
        }
        #endregion

        #region Lines
        /// <summary>
        /// Scales a millisecond offset to x by its share of length; an offset equal to length gives
        /// WaveWidth.
        /// </summary>
        private float GetLineX(float value, float length)
        {
            var result = this.WaveWidth * (value / length);
            return result;
        }

        private float GetLineY(float value)
        {
            // Level 0 sits on the baseline and -1 at the top; positive levels go down because WPF
            // y grows downward. Example: WaveZero 40 and level 0.5 give 60.
            var result = this.WaveZero + (this.WaveZero * value);
            return result;
        }

        /// <summary>
        /// این فیوز یک خط در محل داده شده چاپ می کند
        /// </summary>
        /// <param name="X1"></param>
        /// <param name="Y1"></param>
        /// <param name="X2"></param>
        /// <param name="Y2"></param>
        /// <param name="color"></param>
        private Line PrintLine(double X1, double Y1, double X2, double Y2, string color)
        {
            // Adds a segment to pnlWaves with a new brush and the current stroke thickness only
            // when both x values lie in 0..WaveWidth, and y is not checked. Returns the line, or
            // null when the segment is rejected.
            var widthF = this.WaveWidth;

            if ((X1 >= 0) && (X1 <= widthF) && (X2 >= 0) && (X2 <= widthF))
            {
                //New Line
                SolidColorBrush newBrush = new SolidColorBrush();
                newBrush.Color = (Color)ColorConverter.ConvertFromString(color);

                Line newLine = new Line();
                // Left and Top alignment keep the coordinates relative to the top-left corner of
                // pnlWaves.
                newLine.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
                newLine.VerticalAlignment = System.Windows.VerticalAlignment.Top;
                //Positions
                newLine.X1 = X1;
                newLine.Y1 = Y1;
                newLine.X2 = X2;
                newLine.Y2 = Y2;
                //Brsuh and StrokeThickness
                newLine.Stroke = newBrush;
                newLine.StrokeThickness = this.m_LineStrokeThickness;
                //Add To Wave Panel
                this.pnlWaves.Children.Add(newLine);

                return newLine;
            }

            return null;
        }
        #endregion

        /// <summary>
        /// A mutable pair. In m_DataBuffer, X is a sample time in seconds and Y is a level;
        /// PrintWave also uses this type for screen points.
        /// </summary>
        public class LinePoint
        {
            #region Constructores
            public LinePoint(float x, float y)
            {
                X = x;
                Y = y;
            }
            #endregion

            #region Fields
            public float X;
            public float Y;
            #endregion
        }

        /// <summary>
        /// Links a drawn Line with its time offset in milliseconds, so PrintMediaPosition can
        /// recolour it.
        /// </summary>
        public class LineTime
        {
            #region Constructores
            public LineTime(Line line, float time)
            {
                Line = line;
                Time = time;
            }
            #endregion

            #region Fields
            public Line Line;
            public float Time;
            #endregion
        }
    }
}
