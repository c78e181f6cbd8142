/*
 * Polls one API flag on a dispatcher timer and raises UpdateMeterValues with a fixed meter type
 * when the flag reads true, so handlers run on the UI dispatcher thread. Start, Pause, Resume and
 * Stop share m_Started. Pause halts the timer but keeps the started mark so Resume can restart it.
 * Stop clears the mark, so Resume does nothing until Start runs again.
 */
using System;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows;

namespace AlriNo
{
    class MetersProcess
    {
        public delegate void UpdateMeterValuesDelegate(APIMeterValueType type);
        public event UpdateMeterValuesDelegate UpdateMeterValues;

        private System.Windows.Threading.DispatcherTimer m_MeterValuesIsChangedTimer;
        private APIValueType m_CheckAPIValue;
        private APIMeterValueType m_MeterValue;
        private bool m_Started;
        private bool m_Resumed;

        public MetersProcess(APIValueType checkAPIValue, APIMeterValueType meterValue, int interval)
        {
            m_CheckAPIValue = checkAPIValue;
            m_MeterValue = meterValue;

            m_MeterValuesIsChangedTimer = new DispatcherTimer(DispatcherPriority.Render);
            m_MeterValuesIsChangedTimer.Tick += m_MeterValuesIsChangedTimer_Tick;
            // The interval argument is in milliseconds; for example, 50 gives roughly twenty ticks
            // a second.
            m_MeterValuesIsChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, interval);
        }

        public void Start()
        {
            if (!m_Started)
            {
                m_MeterValuesIsChangedTimer.Start();
                m_Started = true;
            }
        }

        /// <summary>
        /// Marks the process as started without running the timer, so a later Resume is what starts
        /// polling.
        /// </summary>
        public void StartPause()
        {
            m_Started = true;
        }

        public void Stop()
        {
            m_Started = false;
            m_MeterValuesIsChangedTimer.Stop();
        }

        public void Pause()
        {
            m_MeterValuesIsChangedTimer.Stop();
        }

        public void Resume()
        {
            if (m_Started)
            {
                // Forces one update on the next tick even if the polled flag is false, so the
                // meters refresh after a pause.
                m_Resumed = true;
                m_MeterValuesIsChangedTimer.Start();
            }
        }

        void OnUpdateMeterValues(APIMeterValueType type)
        {
            if (UpdateMeterValues != null)
            {
                UpdateMeterValues(type);
            }
        }

        void m_MeterValuesIsChangedTimer_Tick()
        {
            m_MeterValuesIsChangedTimer_Tick(null, null);
        }

        private void m_MeterValuesIsChangedTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // With no subscribers, the tick skips the API call entirely.
                if(UpdateMeterValues != null)
                { 
                    double value = APIConnector.GetValue(m_CheckAPIValue);

                    if (m_Resumed || APIConnector.ValueToBool(value))
                    { 
                        m_Resumed = false;
                        OnUpdateMeterValues(m_MeterValue);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
    }
}
