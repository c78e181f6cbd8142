/*
 * Shows the microphone volume as a slider with a clickable mic icon and keeps both in step with
 * the audio engine through APIConnector. Engine values arrive through SetAPIValue and set Value,
 * Enable and Mute. User moves of the slider and clicks on the icon go back through
 * SetAPIValueAndUpdateGUIControl. Enable and Mute both drive the slider's Enable and the icon
 * image, and UI updates made from another thread are re-run on the control's dispatcher.
 */
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for MicVolumeControl.xaml
    /// </summary>
    public partial class MicVolumeControl : UserControl, IWavesControlAPIValue
    {
        private bool m_IsMute;

        public MicVolumeControl()
        {
            try
            {
                InitializeComponent();

                // Caches both icon images from the XAML so the icon can switch between them. If
                // InitializeComponent throws, the error is reported and these fields stay null.
                m_LeftImageNormal = iconLeft.Source;
                m_LeftImageDisabled = iconLeftDisabled.Source;
            }
            catch(Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        
        /// <summary>
        /// The slider's Enable is set on the calling thread. The icon can only be set on the UI
        /// thread, so off that thread the whole method is re-run there synchronously, which sets
        /// the slider a second time.
        /// </summary>
        private void SetEnable(bool enable)
        {
            sliderControl.Enable = enable;
            Dispatcher dispatcher = this.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                iconLeft.Source = enable ? m_LeftImageNormal : m_LeftImageDisabled;
            }
            else
            {
                dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    SetEnable(enable);
                }));
            }
        }

        /// <summary>
        /// Has no effect while the control is disabled: the stored Mute flag changes, but the
        /// slider and icon keep the look set by SetEnable. Muting greys the icon and disables the
        /// slider.
        /// </summary>
        private void SetMute(bool mute)
        {
            if (Enable)
            {
                sliderControl.Enable = !mute;
                Dispatcher dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    iconLeft.Source = (!mute) ? m_LeftImageNormal : m_LeftImageDisabled;
                }
                else
                {
                    dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        SetMute(mute);
                    }));
                }
            }
        }

        /// <summary>
        /// Values that arrive while disabled are dropped, so the slider keeps its old position and
        /// Value still reports it. For example, with Enable false, a VoiceMicVolume of 40 leaves
        /// the slider unchanged.
        /// </summary>
        private void SetValue(int value)
        {
            if (Enable)
            {
                Dispatcher dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    sliderControl.Value = value;
                }
                else
                {
                    dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        SetValue(value);
                    }));
                }
            }
        }      

        public double Resolution
        {
            get
            {
                return m_Resolution;
            }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }
        public int Value
        {
            get
            {
                return sliderControl.Value;
            }
            set
            {
                SetValue(value);
            }
        }
        public bool Enable
        {
            get
            {
                return m_IsEnable;
            }
            set
            {
                m_IsEnable = value;
                SetEnable(value);
            }
        }
        public bool Mute
        {
            get
            {
                return m_IsMute;
            }
            set
            {
                m_IsMute = value;
                SetMute(value);
            }
        }

        private void Control_ValueChanged(IWavesControlInt sender, int value)
        {
            // Value is changed by user - update audio engine
            APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.VoiceMicVolume, value);
        }
        /// <summary>
        /// Keeps the slider filling the width minus its own horizontal margins: ActualWidth 300
        /// with margins 10 and 20 gives a slider 270 wide. A negative result is rejected by WPF and
        /// goes to ErrorHandler.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                pnlCont.Width = ActualWidth;
                sliderControl.Width = pnlCont.Width - sliderControl.Margin.Left - sliderControl.Margin.Right;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // SetAPIValue handles these same three types.
                APIConnector.LoadControlValueType(this, APIValueType.VoiceMicVolume);
                APIConnector.LoadControlValueType(this, APIValueType.CaptureDeviceState);
                APIConnector.LoadControlValueType(this, APIValueType.CaptureMuteState);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        public void SetAPIValue(APIValueType type, object value)
        {
            switch (type)
            {
                case APIValueType.VoiceMicVolume:
                    // Init slider value
                    Value = APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.CaptureDeviceState:
                    // Disable slider
                    Enable = AppHelper.IsCaptureDeviceAvailable(value, false);
                    break;
                case APIValueType.CaptureMuteState:
                    // Mute slider
                    Mute = APIConnector.ObjectToBool(value);
                    break;
            }
        }
        /// <summary>
        /// Reports only volume and mute. Any other type, including CaptureDeviceState, gives a
        /// boxed int 0.
        /// </summary>
        public object GetAPIValue(APIValueType type)
        {
            object value = 0;
            switch (type)
            {
                case APIValueType.VoiceMicVolume:
                    // Get slider value
                    value = Value;
                    break;
                case APIValueType.CaptureMuteState:
                    value = Mute;
                    break;
            }
            return value;
        }

        System.Windows.Media.ImageSource m_LeftImageNormal;
        System.Windows.Media.ImageSource m_LeftImageDisabled;

        /// <summary>
        /// Starts true so Value and Mute apply before any CaptureDeviceState has been received.
        /// </summary>
        private bool m_IsEnable = true;
        private double m_Resolution = 1;
                   
        /// <summary>
        /// Asks APIConnector to set the inverted mute state rather than changing Mute directly.
        /// Clicks are ignored while the control is disabled.
        /// </summary>
        private void iconLeft_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Enable)
            {
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.CaptureMuteState, !Mute);
            }
        }        
    }
}
