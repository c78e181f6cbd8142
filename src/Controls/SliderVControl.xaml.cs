/*
 * Vertical slider for integer values 0..100, counted upward from the bottom; the fader's bottom
 * margin and the blue fill's height follow the position. Drag handling matches the horizontal
 * slider, with pointer Y flipped so moving up raises the value. Setting Value raises ValueChanged,
 * but only when the value actually changes. While the slider is disabled, Value does not move the
 * fader and the fill is empty.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for SliderVControl.xaml
    /// </summary>
    public partial class SliderVControl : UserControl, IWavesControlInt, IWavesControl
    {
        public event IntValueChangedDelegate ValueChanged;

        private int m_Value = 0;
        public int Value
        {
            get { return m_Value; }
            set
            {
                // Out-of-range and repeated values are ignored, so listeners never hear an
                // unchanged value; while disabled, the value is only stored and is drawn again on
                // re-enable.
                if (value >= m_MinValue && value <= m_MaxValue && m_Value != value)
                {
                    m_Value = value;

                    if (m_IsEnable)
                        SetPosByVal(value);

                    if (ValueChanged != null)
                        ValueChanged(this, value);
                }
            }
        }

        /// <summary>
        /// Subtracted from the fader's bottom margin and added to the fill height in SetPos; scaled
        /// by Resolution.
        /// </summary>
        private double m_FaderOfset = 0;

        private Cursor m_LastCursor = null;
        private Point m_MousStart;

        private int m_MaxValue = 100;
        private int m_MinValue = 0;

        private ImageSource m_ImageNormal;
        private ImageSource m_ImageDisabled;

        private bool m_IsEnable = true;

        private double m_Resolution = 1;
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // Only the first change away from 1 is applied, so the offset is scaled once.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    m_FaderOfset *= value;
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

        public SliderVControl()
        {
            InitializeComponent();

            this.MouseLeftButtonDown += new MouseButtonEventHandler(OnMouseLeftButtonDown);
            this.MouseUp += new MouseButtonEventHandler(OnMouseUp);
            this.MouseMove += new MouseEventHandler(OnMouseMove);

            cmdFader.MouseLeftButtonDown += new MouseButtonEventHandler(OnFaderMouseLeftButtonDown);
            cmdFader.MouseMove += new MouseEventHandler(OnFaderMouseMove);

            m_ImageNormal = cmdFader.Source;
            m_ImageDisabled = cmdFaderDisabled.Source;
        }

        private void SetEnable(bool enable)
        {
            // Enabling redraws from the stored value; disabling empties the fill but leaves the
            // fader where it was.
            if (enable)
            {
                SetPosByVal(m_Value);
                cmdFader.Source = m_ImageNormal;
            }
            else
            {
                pnlBlue.Height = 0;
                cmdFader.Source = m_ImageDisabled;
            }
        }

        private void OnFaderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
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
                // Turns the press into a distance from the bottom with the fader centered on it:
                // Height 200, pointer Y 150 and fader height 20 give 200 - 150 - 10 = 40.
                SetNewMousePos(this.Height - m_MousStart.Y - cmdFader.Height / 2);
                Mouse.Capture(this);
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            Mouse.Capture(null);

            Mouse.OverrideCursor = m_LastCursor;
        }

        private void OnFaderMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == cmdFader)
            {
                Point p = Mouse.GetPosition(cmdFader);
                // Moving up makes m_MousStart.Y - p.Y positive; m_FaderOfset is added back because
                // SetPos stored the margin as position minus that offset, so a pointer that has
                // not moved keeps the same position.
                double offset = m_MousStart.Y - p.Y + m_FaderOfset;
                double newPos = cmdFader.Margin.Bottom + offset;
                SetNewMousePos(newPos);
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (Mouse.Captured == this)
            {
                Point p = Mouse.GetPosition(this);
                double newPos = this.Height - p.Y - cmdFader.Height / 2;
                SetNewMousePos(newPos);
            }
        }

        private void SetNewMousePos(double newPos)
        {
            double maxPos = getMaxMove();

            if (newPos < 0)
                newPos = 0;

            if (newPos > maxPos)
                newPos = maxPos;

            int deff = m_MaxValue - m_MinValue;
            // Example: travel 180 and position 45 give (int)(45/180*100) = 25, truncated.
            int val = (int)(newPos / maxPos * deff) + m_MinValue;

            if (val < m_MinValue)
                val = m_MinValue;

            if (val > m_MaxValue)
                val = m_MaxValue;

            m_Value = val;

            SetPos(newPos);

            if (ValueChanged != null)
                ValueChanged(this, m_Value);
        }

        private double getMaxMove()
        {
            // Travel limit: track height minus fader height plus the offset.
            return pnlCont.Height - cmdFader.Height + m_FaderOfset;
        }

        private double GetPosByVal(int val)
        {
            // Percentage of the travel; with the default 0..100 range this reverses the mapping in
            // SetNewMousePos.
            double per = (double)(val) / 100;
            double maxPos = getMaxMove();
            return maxPos * per;
        }

        private void SetPosByVal(int val)
        {
            Dispatcher dispatcher = this.Dispatcher;
            // Off the UI thread, the call re-runs there and Invoke waits for it to finish.
            if (!dispatcher.CheckAccess())
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    SetPosByVal(val);
                }));
            else
            {
                double newPos = GetPosByVal(val);
                SetPos(newPos);
            }
        }

        private void SetPos(double newPos)
        {
            cmdFader.Margin = new Thickness(0, 0, 0, newPos - m_FaderOfset);
            pnlBlue.Height = newPos + m_FaderOfset;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Applying the enabled state on load also places the fader for the current value, or
            // empties the fill if the slider is disabled.
            SetEnable(m_IsEnable);
        }
    }
}
