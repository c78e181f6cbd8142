/*
 * A line meter forwards meter arrays to a VoiceEQLine that draws into pnlCont. It keeps the latest
 * array even while disabled, so enabling it again redraws the most recent values. Disabling it
 * draws an empty array.
 */
namespace AlriNo.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public partial class VoiceEqualizerLine : UserControl, IWavesMeter, IWavesControl
    {
        //==========================================================================================
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    // Resolution is forwarded once, under the same guard of 1 that the other
                    // controls use.
                    m_EQLine.Resolution = value;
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
                SetEnable();
            }
        }

        //==========================================================================================
        private VoiceEQLine m_EQLine;
        private bool m_IsEnable = true;
        private float[] m_EQLineValues;
        private double m_Resolution = 1;

        //==========================================================================================
        public VoiceEqualizerLine()
        {
            InitializeComponent();
            m_EQLine = new VoiceEQLine(pnlCont, "");
        }

        //==========================================================================================
        public void SetMeterValus(float[] values)
        {
            try
            {
                // Null and empty arrays are not drawn, but they still replace the stored array
                // below.
                if (m_IsEnable && values != null && values.Length > 0)
                {
                    m_EQLine.PrintEQLine(values);
                }

                // The array is stored even while disabled. SetEnable replays it when the meter is
                // turned back on.
                m_EQLineValues = values;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //==========================================================================================
        private void SetEnable()
        {
            if (m_IsEnable)
            {
                SetMeterValus(m_EQLineValues);
            }
            else
            {
                // An empty array is passed to clear the drawn line while the meter is disabled.
                m_EQLine.PrintEQLine(new float[] { });
            }
        }
        //==========================================================================================
    }
}
