/*
 * A bar-graph meter lays out up to 41 EqualizerBar controls side by side in pnlEQ on the first
 * Loaded event, and also drives a child line meter. SetMeterValus truncates each incoming float to
 * an int and writes it to the bar with the same index through SetEqualizerValue. That method drops
 * values unless IsShow and Enable are both true. Turning Enable off swaps in the disabled
 * background, zeroes every bar and passes the flag on to the line child. Resolution scales the bar
 * geometry once. Bars are sized when they are built, so scaling reaches them only if it is set
 * before the first Loaded.
 */
namespace AlriNo.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public partial class VoiceEqualizer : UserControl, IWavesMeter, IWavesControl
    {
        //==========================================================================================
        public bool IsShow
        {
            get { return m_IsShow; }
            set { m_IsShow = value; }
        }

        //==========================================================================================
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // This is the same one-time guard as the other controls use. A value of 1.5 gives
                // bars 438 high and 30 wide, with a 2.85 gap and a 4.5 bottom margin.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    m_BarHeight *= value;
                    m_BarWidth *= value;
                    m_BarOffset *= value;
                    m_BarStart *= value;
                    voiceEqualizerLine.Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        //==========================================================================================
        public bool Enable
        {
            get { return m_IsEnable; }
            set
            {
                m_IsEnable = value;
                SetEnable(value);
            }
        }

        //==========================================================================================
        private ImageSource m_ImageEnable;
        /// <summary>
        /// The list is filled by LoadEqualizerBars. A bar's position in the list is the index of
        /// the meter value it shows.
        /// </summary>
        private List<EqualizerBar> EqualizerBarList;

        private double m_BarHeight = 292;
        private double m_BarWidth = 20;
        private double m_BarOffset = 1.9;
        private double m_BarStart = 3;
        private bool m_IsEnable = true;
        private bool m_IsShow = false;
        /// <summary>
        /// An upper limit on the bar count that applies even when pnlEQ is wide enough for more
        /// bars.
        /// </summary>
        private int m_MaxEqualizerBars = 41;
        private double m_Resolution = 1;

        //==========================================================================================
        public VoiceEqualizer()
        {
            InitializeComponent();
            EqualizerBarList = new List<EqualizerBar>();
            // The background set in XAML is saved here so SetEnable(true) can put it back after
            // the disabled image has been shown.
            m_ImageEnable = backgroundImage.ImageSource;
        }

        //==========================================================================================
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitVals();
        }

        //==========================================================================================
        private void InitVals()
        {
            try
            {
                // The child line meter and the Meter_Voice_Aeq type are handed to APIConnector on
                // every Loaded, even when the bars already exist.
                APIConnector.LoadControlMeterType(voiceEqualizerLine, APIMeterValueType.Meter_Voice_Aeq);
                // A later Loaded keeps the bars built on the first one.
                if (EqualizerBarList.Count == 0)
                    LoadEqualizerBars();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //==========================================================================================
        private void SetEnable(bool enable)
        {
            try
            {
                if (enable)
                {
                    backgroundImage.ImageSource = m_ImageEnable;
                }
                else
                {
                    backgroundImage.ImageSource = backgroundImageDisable.Source; ;

                    // Bars are zeroed here because SetEqualizerValue rejects values while the
                    // control is disabled. Without this step they would stay frozen at their last
                    // levels.
                    for (int i = 0; i < EqualizerValuesCount; i++)
                    {
                        EqualizerBarList[i].Value = 0;
                    }
                }

                voiceEqualizerLine.Enable = enable;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //==========================================================================================
        public int EqualizerValuesCount
        {
            get
            {
                return EqualizerBarList.Count;
            }
        }

        //==========================================================================================
        public void SetEqualizerValue(int index, int value)
        {
            // A value that arrives while the control is hidden, while it is disabled, or with an
            // index outside the list is dropped without any error.
            if (m_IsShow)
            {
                if (m_IsEnable && index >= 0 && index < EqualizerBarList.Count)
                {
                    EqualizerBarList[index].Value = value;
                }
            }
        }

        //==========================================================================================
        public EqualizerBar GetEqualizerBar(int index)
        {
            EqualizerBar ret = null;

            // An index out of range returns null rather than throwing.
            if (index >= 0 && index < EqualizerBarList.Count)
            {
                ret = EqualizerBarList[index];
            }

            return ret;
        }

        //==========================================================================================
        public void SetMeterValus(float[] values)
        {
            try
            {
                if (m_IsEnable)
                {
                    int maxIndex = EqualizerValuesCount;
                    // An array shorter than the bar count is ignored as a whole. Entries past the
                    // bar count are never read.
                    if (values != null && values.Length >= maxIndex)
                    {
                        for (int i = 0; i < maxIndex; i++)
                        {
                            // The cast truncates toward zero, so 37.9 becomes 37 and -0.5 becomes
                            // 0.
                            int val = (int)values[i];
                            SetEqualizerValue(i, val);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //==========================================================================================
        private void LoadEqualizerBars()
        {
            try
            {
                double left = 0;
                int cnt = 0;

                // A do-while always builds at least one bar. Each bar takes 21.9 units (20 wide
                // plus a 1.9 gap). With pnlEQ 500 wide, the 23rd bar brings left to 503.7 and the
                // loop stops. 41 bars would need 897.9.
                do
                {
                    EqualizerBar bar = new EqualizerBar();
                    bar.Value = 0;
                    // The bottom margin lifts each bar m_BarStart above the panel's lower edge.
                    // The left margin places it at the running offset.
                    bar.Margin = new Thickness(left, 0, 0, m_BarStart);
                    bar.HorizontalAlignment = HorizontalAlignment.Left;
                    bar.VerticalAlignment = VerticalAlignment.Bottom;
                    bar.Height = m_BarHeight;
                    bar.Width = m_BarWidth;
                    EqualizerBarList.Add(bar);
                    pnlEQ.Children.Add(bar);

                    left += bar.Width + m_BarOffset;
                    cnt++;
                }
                while (left < pnlEQ.Width && cnt < m_MaxEqualizerBars);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //==========================================================================================
        private void LoadTestVals()
        {
            Random rnd = new Random();

            foreach (EqualizerBar bar in EqualizerBarList)
            {
                int value = rnd.Next(0, 100);
                bar.Value = value;
            }
        }
        //==========================================================================================
    }
}
