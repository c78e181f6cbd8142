/*
 * A menu button shows the active voice input as an image and, for the internal microphone, a
 * rotating beam meter. Clicks on the inner button are raised again through Click. The VoiceInput
 * and CaptureDeviceState properties, set directly or through SetAPIValue, both run SetVoiceInput.
 * That method moves to the UI thread, may override the requested input based on the capture-device
 * state, and calls the beam meter process with a flag. It then loads the idle and selected images
 * from pack resources. Selected picks which of the two images is shown.
 */
namespace AlriNo.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using System.Windows.Threading;
    using static VoiceBeam;

    public partial class VoiceMenuCmd : UserControl, IWavesMenuCmd, IWavesMeter, IWavesControl, IWavesControlAPIValue
    {
        //==========================================================================================
        public event RoutedEventHandler Click;

        //==========================================================================================
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // The scaling is applied once, while the stored value is still 1.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        //==========================================================================================
        public int Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                SetValue(value);
            }
        }

        //==========================================================================================
        public ImageSource ImageNormal
        {
            get { return m_ImageNormal; }
            set
            {
                m_ImageNormal = value;
                // A new image is shown at once only if it belongs to the current selection state.
                // Otherwise it is stored until Selected changes.
                if (!m_Selected)
                {
                    SetImage(m_ImageNormal);
                }
            }
        }

        //==========================================================================================
        public ImageSource ImageSelect
        {
            get { return m_ImageSelect; }
            set
            {
                m_ImageSelect = value;
                if (m_Selected)
                {
                    SetImage(value);
                }
            }
        }

        //==========================================================================================
        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                // The stored image for the new state is shown. If that image was never set, the
                // background becomes null.
                m_Selected = value;
                if (m_Selected)
                {
                    SetImage(m_ImageSelect);
                }
                else
                {
                    SetImage(m_ImageNormal);
                }
            }
        }

        //==========================================================================================
        public VoiceInputType VoiceInput
        {
            get { return m_VoiceInput; }
            set
            {
                // The comparison is against the stored type, which SetVoiceInput may have
                // overridden. For example, a request for InternalMicrophone while no default
                // device is available stores ExternalMicrophone. Repeating the same request
                // therefore runs SetVoiceInput again.
                if (value != m_VoiceInput)
                {
                    SetVoiceInput(value);
                }
            }
        }

        //==========================================================================================
        public CaptureDeviceStateType CaptureDeviceState
        {
            get { return m_CaptureDeviceState; }
            set
            {
                m_CaptureDeviceState = value;
                // SetVoiceInput runs even when the state is unchanged. It gets the new state
                // directly, so it doesn't read the state from the API.
                SetVoiceInput(m_VoiceInput, value);
            }
        }

        //==========================================================================================
        private BeemCreator m_BeemCreator;
        private ImageSource m_ImageNormal;
        private ImageSource m_ImageSelect;
        private bool m_Selected;
        private int m_Value;
        private CaptureDeviceStateType m_CaptureDeviceState;
        private VoiceInputType m_VoiceInput;

        //==========================================================================================
        public void SetMeterValus(float[] values)
        {
            try
            {
                // Arrays with fewer than two entries are ignored.
                if (m_BeemCreator != null && values != null && values.Length >= 2)
                {
                    if (m_VoiceInput == VoiceInputType.InternalMicrophone)
                    {
                        // values[0] sets the rotation of pnlMeterRotate. values[1] is drawn as the
                        // level of beam 0.
                        float angle = values[0];
                        float level = values[1];
                        pnlMeterRotate.Angle = angle;
                        m_BeemCreator.PrintBeam(0, level);
                    }
                    else
                    {
                        // For any input other than the internal microphone, the beam is cleared
                        // instead of drawn.
                        m_BeemCreator.ClearBeam();
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //==========================================================================================
        private double m_Resolution = 1;

        //==========================================================================================
        public VoiceMenuCmd()
        {
            InitializeComponent();

            // The inner button takes the control's Width and Height as they are when the
            // constructor runs.
            cmdButton.Width = this.Width;
            cmdButton.Height = this.Height;

            m_BeemCreator = new BeemCreator(pnlMeter, "", 0);
        }

        //==========================================================================================

        //==========================================================================================
        private void cmdButton_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised only when there are subscribers. The sender passed on is the
            // inner button, not this control.
            if(Click!= null)
            {
                Click(sender, e);
            }
        }

        //==========================================================================================
        private void cmdImg_Initialized(object sender, EventArgs e)
        {
            // At initialization the normal image is applied, which may still be null.
            SetImage(m_ImageNormal);
        }

        //==========================================================================================
        void SetValue(int value)
        {
            Dispatcher uiDispatcher = this.Dispatcher;

            if (!uiDispatcher.CheckAccess())
            {
                // marshal to ui thread
                uiDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => SetValue(value)));
            }
        }

        //==========================================================================================
        private void SetImage(ImageSource image)
        {
            cmdBackground.ImageSource = image;
        }

        //==========================================================================================
        private void SetVoiceInput(VoiceInputType type, CaptureDeviceStateType? captureState = null)
        {
            try
            {
                Dispatcher uiDispatcher = this.Dispatcher;

                if (uiDispatcher.CheckAccess())
                {
                    CaptureDeviceStateType capState;

                    // A given state is used as is. Otherwise the state is read from the API and
                    // cached, so the CaptureDeviceState getter returns what was read.
                    if (captureState.HasValue)
                    {
                        capState = captureState.Value;
                    }
                    else
                    {
                        capState = (CaptureDeviceStateType)APIConnector.GetValue(APIValueType.CaptureDeviceState);
                        m_CaptureDeviceState = capState;
                    }

                    // With no default device the input is forced to ExternalMicrophone. With an
                    // unsupported default device, any type other than line-in or external becomes
                    // HeadsetMicrophone, so InternalMicrophone turns into HeadsetMicrophone. Other
                    // states keep the requested type.
                    switch (capState)
                    {
                        case CaptureDeviceStateType.eDefaultDeviceNotAvailable:
                            type = VoiceInputType.ExternalMicrophone;
                            break;
                        case CaptureDeviceStateType.eDefaultDeviceNotSupported:
                            if (type != VoiceInputType.LineInMicrophone && type != VoiceInputType.ExternalMicrophone)
                            {
                                type = VoiceInputType.HeadsetMicrophone;
                            }
                            break;
                    }

                    // The field is set directly rather than through VoiceInput, so SetVoiceInput
                    // doesn't run again.
                    m_VoiceInput = type;

                    // For non-internal inputs the beam is cleared and PauseMeterProcess gets
                    // false. For the internal microphone, or if no beam creator exists, it gets
                    // true.
                    if (m_BeemCreator != null && type != VoiceInputType.InternalMicrophone)
                    {
                        m_BeemCreator.ClearBeam();
                        APIConnector.PauseMeterProcess(APIMeterValueType.Meter_Voice_Beam, false);
                    }
                    else
                    {
                        APIConnector.PauseMeterProcess(APIMeterValueType.Meter_Voice_Beam, true);
                    }

                    // A type with no case below leaves both strings null, so the previous images
                    // stay in place.
                    string imageStrNormal = null, imageStrSelect = null;
                    switch (type)
                    {
                        case VoiceInputType.InternalMicrophone:
                            imageStrNormal = @"/Images/Menu/sbvoice_idle.png";
                            imageStrSelect = @"/Images/Menu/sbvoice_selected.png";
                            break;
                        case VoiceInputType.ExternalMicrophone:
                            imageStrNormal = @"/Images/Menu/external_mic_idle.png";
                            imageStrSelect = @"/Images/Menu/external_mic_selected.png";
                            break;
                        case VoiceInputType.HeadsetMicrophone:
                            imageStrNormal = @"/Images/Menu/external_headset_idle.png";
                            imageStrSelect = @"/Images/Menu/external_headset_selected.png";
                            break;
                        case VoiceInputType.LineInMicrophone:
                            imageStrNormal = @"/Images/Menu/sbexternalplayer_idle.png";
                            imageStrSelect = @"/Images/Menu/sbexternalplayer_selected.png";
                            break;
                    }

                    if (!string.IsNullOrEmpty(imageStrNormal))
                    {
                        // The prefix turns the relative path into a pack URI for a resource in the
                        // AlriNo assembly. Setting it through the property updates the background
                        // if the control is not selected.
                        imageStrNormal = @"pack://application:,,,/AlriNo;component" + imageStrNormal;
                        ImageNormal = new BitmapImage(new Uri(imageStrNormal, UriKind.RelativeOrAbsolute));
                    }

                    if (!string.IsNullOrEmpty(imageStrSelect))
                    {
                        imageStrSelect = @"pack://application:,,,/AlriNo;component" + imageStrSelect;
                        // The selected image is assigned through its property too, so it shows at
                        // once only when Selected is true.
                        ImageSelect = new BitmapImage(new Uri(imageStrSelect, UriKind.RelativeOrAbsolute));
                    }
                }
                else
                {
                    // Invoke blocks the calling thread until the UI thread finishes. Only the type
                    // and the given capture state are passed, so the rerun reads the API only when
                    // no state was given.
                    uiDispatcher.Invoke(DispatcherPriority.Normal, new Action(() => SetVoiceInput(type, captureState)));
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        //==========================================================================================

        //==========================================================================================
        public void SetAPIValue(APIValueType type, object value)
        {
            switch (type)
            {
                case APIValueType.VoiceInput:
                    // The boxed value is turned into an int by APIConnector and cast to the enum.
                    // Setting VoiceInput runs SetVoiceInput only when the value differs from the
                    // stored one. API value types other than these two are ignored.
                    VoiceInput = (VoiceInputType)APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.CaptureDeviceState:
                    // Setting CaptureDeviceState always reapplies the stored voice input using the
                    // new state.
                    CaptureDeviceState = (CaptureDeviceStateType)APIConnector.ObjectToInt(value);
                    break;
            }
        }

        //==========================================================================================
        public object GetAPIValue(APIValueType type)
        {
            // API value types other than the two handled here return a boxed 0. The handled ones
            // return their enum value boxed.
            object ret = 0;

            switch (type)
            {
                case APIValueType.VoiceInput:
                    ret = VoiceInput;
                    break;
                case APIValueType.CaptureDeviceState:
                    ret = CaptureDeviceState;
                    break;
            }

            return ret;
        }

        //==========================================================================================
    }
}
