/*
 * Vertical level bar for an integer value in 0..100: the blue panel's height is the value's share
 * of the control's height, set on the UI thread. Out-of-range values are ignored, and Loaded
 * applies the stored value once the control has its size.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for EqualizerBar.xaml
    /// </summary>
    public partial class EqualizerBar : UserControl, IWavesControlInt
    {
        public event IntValueChangedDelegate ValueChanged;

        private int m_Value = 50;
        private int m_MinValue = 0;
        private int m_MaxValue = 100;
        private double m_Resolution = 1.0;

        #region IWavesControlInt

        /// <summary>
        /// Values outside m_MinValue..m_MaxValue are dropped without any change, e.g. 150 keeps the
        /// previous value.
        /// </summary>
        public int Value
        {
            get { return m_Value; }
            set
            {
                if (value >= m_MinValue && value <= m_MaxValue)
                {
                    m_Value = value;
                    SetPosByVal(value);
                }
            }
        }

        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        #endregion


        public EqualizerBar()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Example: min 0, max 100, value 25 and Height 200 give posPerc 0.25 and a blue panel 50
        /// high. Calls from other threads are passed synchronously through the Dispatcher.
        /// </summary>
        private void SetPosByVal(int value)
        {
            Dispatcher dispatcher = Dispatcher;
            if (dispatcher.CheckAccess())
            {
                int range = m_MaxValue - m_MinValue;

                double posPerc = ((double)(value - m_MinValue) / (double)range);
                double newPos = Height * posPerc;

                pnlBlue.Height = newPos;
            }
            else
            {
                dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    SetPosByVal(value);
                }));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            pnlCont.Height = Height;
            SetPosByVal(m_Value);
        }
    }
}
