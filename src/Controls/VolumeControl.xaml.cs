/*
 * Wraps a slider and a speaker icon as the system volume control. API pushes for volume and mute
 * come in through SetAPIValue, and user actions go back through APIConnector. Enable and Mute each
 * store their own flag, and either setter combines it with the other, so the slider is active and
 * the icon normal only when enabled and unmuted. Changes that touch the icon move onto the UI
 * thread first.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace AlriNo.Controls
{
    public partial class VolumeControl : System.Windows.Controls.UserControl, IWavesControlAPIValue, IWavesControl
    {
        private bool m_IsEnable = true;
        private bool m_IsMute = false;

        private double m_Resolution = 1f;
        private System.Windows.Media.ImageSource m_LeftImageNormal;
        private System.Windows.Media.ImageSource m_LeftImageDisabled;

        public VolumeControl()
        {
            try
            {
                InitializeComponent();

                // Both icon sources are taken from the XAML once, so SetEnable and SetMute can
                // swap iconLeft between them without reloading.
                m_LeftImageNormal = this.iconLeft.Source;
                m_LeftImageDisabled = this.iconLeftDisabled.Source;
            }
            catch(Exception ex) { AppHelper.ErrorHandler(ex); }
        }

        public double Resolution
        {
            set
            {
                if(m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(this.pnlCont, value, true);
                }
            }
            get { return m_Resolution; }
        }

        public int Value
        {
            // Reads the slider directly, so it reflects the last value applied on the UI thread.
            get { return this.sliderControl.Value; }
            set { SetValue(value); }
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

        public bool Mute
        {
            get { return m_IsMute; }
            set
            {
                m_IsMute = value;
                SetMute(value);
            }
        }

        #region APIValues
        public void SetAPIValue(APIValueType type, object value)
        {
            switch(type)
            {
                case APIValueType.SystemVolume:
                    // Types other than these two are ignored; GetAPIValue returns a boxed 0 for
                    // them.
                    Value = APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.RenderMuteState:
                    Mute = APIConnector.ObjectToBool(value);
                    break;
             }
        }

        public object GetAPIValue(APIValueType type)
        {
            object value = 0;
            switch(type)
            {
                case APIValueType.SystemVolume:
                    value = Value;
                    break;
                case APIValueType.RenderMuteState:
                    value = Mute;
                    break;
            }

            return value;
        }
        #endregion APIValues

        private void SetEnable(bool enable)
        {
            // A muted control stays off.
            enable = enable && !m_IsMute;
            this.sliderControl.Enable = enable;

            System.Windows.Threading.Dispatcher dispatcher = this.Dispatcher;
            if(dispatcher.CheckAccess())
            {
                this.iconLeft.Source = (enable) ? m_LeftImageNormal: m_LeftImageDisabled;
            }
            else
            {
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    SetEnable(enable);
                }));
            }

        }

        /// <summary>
        /// Muting disables the slider and shows the disabled icon, the same way disabling the
        /// control does. An unmute re-enables the slider only while Enable is true.
        /// </summary>
        private void SetMute(bool mute)
        {
            // Example: unmuting while Enable is false still leaves mute true, so the slider stays
            // off.
            mute = mute || !m_IsEnable;
            this.sliderControl.Enable = !mute;

            System.Windows.Threading.Dispatcher dispatcher = this.Dispatcher;
            if(dispatcher.CheckAccess())
            {
                this.iconLeft.Source = (!mute) ? m_LeftImageNormal : m_LeftImageDisabled;
            }
            else
            {
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    SetMute(mute);
                }));
            }

        }

        private void SetValue(int value)
        {
            System.Windows.Threading.Dispatcher dispatcher = this.Dispatcher;
            if(dispatcher.CheckAccess())
            {
                this.sliderControl.Value = value;
            }
            else
            {
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    SetValue(value);
                }));
            }

        }

        private void Control_ValueChanged(IWavesControlInt sender, int value)
        {
            // Slider moves go to the API as the new system volume, which also updates any GUI
            // controls bound to that value.
            APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.SystemVolume, value);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Both values are loaded first. The mute value is then read again and applied only
                // when it is true; a false reading leaves Mute unchanged.
                APIConnector.LoadControlValueType(this, APIValueType.SystemVolume);
                APIConnector.LoadControlValueType(this, APIValueType.RenderMuteState);

                if (APIConnector.ValueToBool(APIConnector.GetValue(APIValueType.RenderMuteState)))
                {
                    this.Mute = true;
                }
            }
            catch (Exception ex) { AppHelper.ErrorHandler(ex); }
        }

        private void iconLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the icon toggles mute only while the control is enabled, and the new state
            // goes through the API rather than being set locally.
            if (this.Enable)
            {
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.RenderMuteState, !this.Mute);
            }
        }

        private void sliderControl_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            // No beep while the main window reports a sound test, or when there is no main window.
            if (mainWindow != null && !mainWindow.SoundTest)
            {
                // Trigger System SFX "beep" when user moves the slider
                APIConnector.SetValue(APIValueType.SystemVolumeNotification, 1d);
            }
        }
    }
}
