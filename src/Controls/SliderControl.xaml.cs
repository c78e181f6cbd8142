/*
 * Horizontal slider for integer values 0..100: a fader image moves along a track, and a blue fill
 * image widens to the fader position. A press on the fader drags it from the grab point, while a
 * press on the track jumps to the pointer and then follows it. Each move turns the pixel position
 * into a value and raises ValueChanged; setting Value moves the fader without raising it. Fader
 * placement and image swaps are marshalled to the UI thread through the Dispatcher.
 */
using AlriNo.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for SliderControl.xaml
    /// </summary>
    public partial class SliderControl : UserControl, IWavesControlInt, IWavesControl
    {
        public event IntValueChangedDelegate ValueChanged;

        private int m_Value = 50;
        public int Value
        {
            get { return m_Value; }
            set
            {
                // Out-of-range values are ignored, and no event is raised here.
                if (value >= m_MinValue && value <= m_MaxValue)
                {
                    m_Value = value;
                    SetPosByVal(value);
                }
            }
        }

        private Cursor m_LastCursor = null;
        private Point m_MousStart;

        private int m_MaxValue = 100;
        private int m_MinValue = 0;

        private ImageSource m_LineImageNormal;
        private ImageSource m_LineImageDisabled;
        private ImageSource m_FaderImageNormal;
        private ImageSource m_FaderImageDisabled;

        private bool m_IsEnable = true;

        /// <summary>
        /// Pixel corrections: Min pulls the fader margin to the left of the fill edge, and Max
        /// extends the travel past the track width; both scale with Resolution.
        /// </summary>
        private double m_FaderOfsetMin = 1;
        private double m_FaderOfsetMax = 2;

        private double m_Resolution = 1;
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // Only the first change away from 1 is applied, so the offsets are multiplied
                // once.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    m_FaderOfsetMin *= value;
                    m_FaderOfsetMax *= value;

                    AppHelper.SetResolution(pnlCont, value);
                }
            }
        }

        public bool Enable
        {
            get { return m_IsEnable; }
            set
            {
                m_IsEnable = value;
                SetEnable(value);
            }
        }

        public SliderControl()
        {
            try
            {
                InitializeComponent();

                // A press on the fader reaches the fader's handler first as it travels up to the
                // control, and that capture makes the control's own handler skip.
                this.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
                this.MouseUp += new MouseButtonEventHandler(OnMouseUp);
                this.MouseMove += new MouseEventHandler(OnMouseMove);

                cmdFader.MouseLeftButtonDown += new MouseButtonEventHandler(OnFaderMouseLeftButtonDown);
                cmdFader.MouseMove += new MouseEventHandler(OnFaderMouseMove);

                m_LineImageNormal = pnlBlue.Source;
                m_LineImageDisabled = pnlBlueDisabled.Source;
                m_FaderImageNormal = cmdFader.Source;
                m_FaderImageDisabled = cmdFaderDisabled.Source;
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }

        private void SetEnable(bool enable)
        {
            Dispatcher dispatcher = this.Dispatcher;
            // From a non-UI thread the method re-runs itself on the UI thread and Invoke waits for
            // it; Enable only swaps images and blocks new drags, and Value can still be set.
            if (!dispatcher.CheckAccess())
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    SetEnable(enable);
                }));
            else
            {
                if (enable)
                {
                    pnlBlue.Source = m_LineImageNormal;
                    cmdFader.Source = m_FaderImageNormal;
                }
                else
                {
                    pnlBlue.Source = m_LineImageDisabled;
                    cmdFader.Source = m_FaderImageDisabled;
                }
            }
        }

        private void OnFaderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A drag starts only when nothing holds the mouse and the slider is enabled; the
            // cursor stays hidden until release, and m_MousStart records the grab point inside the
            // fader.
            if (Mouse.Captured == null && m_IsEnable)
            {
                m_LastCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.None;

                m_MousStart = Mouse.GetPosition(cmdFader);
                Mouse.Capture(cmdFader);
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.Captured == null && m_IsEnable)
            {
                m_LastCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.None;

                m_MousStart = Mouse.GetPosition(this);
                // The first jump puts the fader's left edge at the pointer; later moves in
                // OnMouseMove center it on the pointer.
                SetNewMousePos(m_MousStart.X);
                Mouse.Capture(this);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Ends either kind of drag and restores the cursor saved at the press.
            Mouse.Capture(null);

            Mouse.OverrideCursor = m_LastCursor;
        }

        private void OnFaderMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == cmdFader)
            {
                Point p = Mouse.GetPosition(cmdFader);
                // Distance from the grab point, added to the fader's current left margin.
                double offset = p.X - m_MousStart.X;
                double newPos = cmdFader.Margin.Left + offset;
                SetNewMousePos(newPos);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == this)
            {
                Point p = Mouse.GetPosition(this);
                double newPos = p.X - cmdFader.Width / 2;
                SetNewMousePos(newPos);
            }
        }

        private void SetNewMousePos(double newPos)
        {
            double minPos = 0;
            double maxPos = getMaxMove();

            if (newPos < minPos)
                newPos = minPos;

            if (newPos > maxPos)
                newPos = maxPos;

            int deff = m_MaxValue - m_MinValue;
            // Example: travel 180 and position 90 give (int)(90/180*100) + 0 = 50; the fraction is
            // truncated, not rounded.
            int val = (int)(newPos / maxPos * deff) + m_MinValue;

            if (val < m_MinValue)
                val = m_MinValue;

            if (val > m_MaxValue)
                val = m_MaxValue;

            m_Value = val;

            SetPos(newPos);

            // Raised on every move, even when the value did not change.
            if (ValueChanged != null)
                ValueChanged(this, m_Value);
        }

        private double getMaxMove()
        {
            // Travel limit: track width minus fader width, extended by m_FaderOfsetMax.
            return pnlCont.Width - cmdFader.Width + m_FaderOfsetMax;
        }

        private void SetPosByVal(int val)
        {
            Dispatcher dispatcher = this.Dispatcher;
            if (!dispatcher.CheckAccess())
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    SetPosByVal(val);
                }));
            else
            {
                // Treats the value as a percentage of the travel; with the default 0..100 range
                // this reverses the mapping in SetNewMousePos.
                double per = (double)(val) / 100;
                double maxPos = getMaxMove();
                double newPos = maxPos * per;
                SetPos(newPos);
            }
        }

        private void SetPos(double newPos)
        {
            cmdFader.Margin = new Thickness(newPos - m_FaderOfsetMin, 0, 0, 0);
            pnlBlue.Width = newPos;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The track is sized to the control before the fader is placed, because getMaxMove
            // reads pnlCont.Width.
            pnlCont.Width = this.Width;
            SetPosByVal(m_Value);
        }
    }
}
