/*
 * Drives a voice-processing panel. It fills a profile combo box for the current voice input type
 * and sends the user's power and profile choices to the API. API pushes for input type, capture
 * device, MaxxSense state and world-facing camera arrive through SetAPIValue. Whether the panel is
 * enabled depends on shared state: the power button value, the recording flag, and a status-bar
 * disable mode computed from per-type flags. Each status change ends in VoiceDisable, which locks
 * or releases the power button and then calls SetEnable. Setters reachable off the UI thread move
 * onto it with Dispatcher.Invoke before touching controls.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlriNo.Controls
{
    public partial class VoicePanel : UserControl, IMovePanel, IWavesControl, IWavesControlAPIValue
    {
        /// <summary>
        /// Starts at 1 so that the Resolution setter accepts exactly one scale other than 1; after
        /// that, later values are ignored.
        /// </summary>
        private double m_Resolution = 1f;

        private bool m_IsShow = false;
        private bool m_IsEnable = false;

        /// <summary>
        /// False only between a programmatic list rebuild and the next SelectionChanged, so that
        /// event is not sent to the API as a user profile choice.
        /// </summary>
        private bool listProfiles_IsUserChanged = true;

        private bool m_IsRecording = false;

        private bool m_IsCaptureDevice = false;

        /// <summary>
        /// One visibility flag per status type, handed to StatusBar.SetStatusBar on every status
        /// change; at start only None is set, so no blocking status is shown.
        /// </summary>
        private System.Collections.Generic.Dictionary<StatusBar.StatusBarType, bool> m_StatusBarState = new System.Collections.Generic.Dictionary<StatusBar.StatusBarType, bool>()
        {
             {StatusBar.StatusBarType.None, true},
            {StatusBar.StatusBarType.RecordingIsActive, false},
            {StatusBar.StatusBarType.SkypeCallActive, false},
            {StatusBar.StatusBarType.WorldFacingCamera, false},
            {StatusBar.StatusBarType.DeviceNotProcessing, false},
            {StatusBar.StatusBarType.NoCaptureDevice, false}
        };

        /// <summary>
        /// True while the current status set blocks the panel; then SetEnable and VoiceDisable let
        /// only disable requests through, so the power button cannot turn the panel back on.
        /// </summary>
        private bool m_StatusBarDisableMode = false;

        private VoiceInputType m_VoiceInput = VoiceInputType.InternalMicrophone;

        private MaxxSenseState m_MaxxSenseState = MaxxSenseState.None;

        public event GotoHomeDelegate GotoHome;

        public VoicePanel()
        {
            InitializeComponent();
        }

        public bool IsShow
        {
            get { return m_IsShow; }
            set
            {
                m_IsShow = value;
                SetPanelShow(value);
            }
        }

        public double Resolution
        {
            // Applies only the first scale other than 1. For example, 1.5 followed by 2 leaves the
            // panel at 1.5; setting 1 keeps the setter open.
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(this.pnlCont, value, true);
                    AppHelper.SetResolution(this.listProfiles, value, true);
                }
            }
            get { return m_Resolution; }
        }

        public bool Enable
        {
            get { return m_IsEnable; }
            set
            {
                SetEnable(value);
            }
        }

        public bool IsRecording
        {
            get { return m_IsRecording; }
            set
            {
                // The profile list stays locked while recording. When recording stops, it unlocks
                // only if the panel is enabled, so a powered-off panel keeps its list disabled.
                m_IsRecording = value;

                if (m_IsRecording)
                {
                    this.listProfiles.IsEnabled = false;
                }
                else if (m_IsEnable)
                {
                    this.listProfiles.IsEnabled = true;
                }

                // Recording is also a status-bar entry, so this can switch on disable mode and
                // through VoiceDisable turn the whole panel off.
                SetStatusBar(StatusBar.StatusBarType.RecordingIsActive, m_IsRecording);
            }
        }

        #region APIValues
        public VoiceInputType VoiceInput
        {
            get { return m_VoiceInput; }
            set { SetVoiceInput(value); }
        }

        public MaxxSenseState MaxxSense
        {
            get { return m_MaxxSenseState; }
            // Stores the state first so GetAPIValue reports it, then maps it to the Skype-call
            // status entry.
            set
            {
                m_MaxxSenseState = value;
                SetMaxxSenseState(value);
            }
        }

        /// <summary>
        /// Unlisted types are ignored. Integer payloads are cast straight to the enum, so an
        /// out-of-range number becomes an enum value with no name.
        /// </summary>
        public void SetAPIValue(APIValueType type, object value)
        {
            switch (type)
            {
                case APIValueType.VoiceInput:
                    VoiceInput = (VoiceInputType)APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.CaptureDeviceState:
                    m_IsCaptureDevice = AppHelper.IsCaptureDeviceAvailable(value);
                    // The status entry is the inverse of availability: a missing capture device
                    // shows NoCaptureDevice.
                    SetStatusBar(StatusBar.StatusBarType.NoCaptureDevice, !m_IsCaptureDevice);
                    break;
                case APIValueType.MaxxSense:
                    MaxxSense = (MaxxSenseState)APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.VoiceWFC:
                    bool worldFacingCamera = APIConnector.ObjectToBool(value);
                    SetStatusBar(StatusBar.StatusBarType.WorldFacingCamera, worldFacingCamera);
                    break;
            }
        }

        public object GetAPIValue(APIValueType type)
        {
            // Types not handled below return a boxed integer 0, not null.
            object value = 0;
            switch (type)
            {
                case APIValueType.VoiceInput:
                    value = VoiceInput;
                    break;
                case APIValueType.MaxxSense:
                    value = MaxxSense;
                    break;
            }

            return value;
        }
        #endregion APIValues

        #region Init
        /// <summary>
        /// Initialize the page values
        /// </summary>
        private void InitVals()
        {
            try
            {
                LoadProfilesList();

                APIConnector.LoadControlValueType(this, APIValueType.CaptureDeviceState);

                APIConnector.LoadControlValueType(cmdPower, APIValueType.VoicePower);
                APIConnector.LoadControlValueType(listProfiles, APIValueType.VoiceProfile);

                APIConnector.LoadControlMeterType(voiceEqualizer, APIMeterValueType.Meter_Voice_Analyzer);

                APIConnector.LoadControlValueType(this, APIValueType.MaxxSense);
                APIConnector.LoadControlValueType(this, APIValueType.VoiceWFC);

                SetEnable(cmdPower.Value);

                APIConnector.PauseMeterProcess(APIMeterValueType.Meter_Voice_Aeq, true);
            }
            catch (Exception ex) { AppHelper.ErrorHandler(ex); }
        }

        #endregion Init
        private void SetPanelShow(bool isShow)
        {
            // The same flag drives the analyzer meter and the equalizer display, so the two stay
            // in step with panel visibility.
            APIConnector.PauseMeterProcess(APIMeterValueType.Meter_Voice_Analyzer, isShow);
            voiceEqualizer.IsShow = isShow;
        }

        private void SetVoiceInput(VoiceInputType voiceInput)
        {
            try
            {
                // The change is worked out before m_VoiceInput is overwritten, so setting the same
                // input again does not rebuild the list or reset the user's selection.
                bool reloadProfilesList = (m_VoiceInput != voiceInput);
                m_VoiceInput = voiceInput;

                System.Windows.Threading.Dispatcher dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    if (reloadProfilesList)
                    {
                        LoadProfilesList();
                    }
                }
                else
                {
                    // Invoke is synchronous, so the list is rebuilt before SetVoiceInput returns
                    // to the calling thread.
                    dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                    {
                        if (reloadProfilesList)
                        {
                            LoadProfilesList();
                        }
                    }));
                }
            }
            catch (Exception ex) { AppHelper.ErrorHandler(ex); }
        }

        /// <summary>
        /// Items.Clear and Add raise SelectionChanged. The flag suppresses the first of these, and
        /// listProfiles_SelectionChanged then sets it back to true. The list item index is the
        /// profile number, so the order here must match the API's profile numbering. Input types
        /// other than the internal, external and headset microphones leave the list empty.
        /// </summary>
        private void LoadProfilesList()
        {
            listProfiles_IsUserChanged = false;
            // The drop-down is closed before its items are replaced.
            this.listProfiles.IsDropDownOpen = false;
            this.listProfiles.Items.Clear();
            switch (m_VoiceInput)
            {
                case VoiceInputType.InternalMicrophone:
                    this.listProfiles.Items.Add(AppHelper.GetResource("VoicePanel_QuiteOffice"));
                    this.listProfiles.Items.Add(AppHelper.GetResource("VoicePanel_LoudOffice"));
                    this.listProfiles.Items.Add(AppHelper.GetResource("VoicePanel_PrivateCall"));
                    this.listProfiles.Items.Add(AppHelper.GetResource("VoicePanel_Outdoor"));
                    this.listProfiles.Items.Add(AppHelper.GetResource("VoicePanel_Home"));
                    break;
                case VoiceInputType.ExternalMicrophone:
                case VoiceInputType.HeadsetMicrophone:
                    this.listProfiles.Items.Add(AppHelper.GetResource("VoicePanel_LoudAndClear"));
                    this.listProfiles.Items.Add(AppHelper.GetResource("VoicePanel_PrivateCall"));
                    break;
            }
        }

        private void SetEnable(bool enable)
        {
            System.Windows.Threading.Dispatcher dispatcher = this.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                // An enable request is dropped while a blocking status is active; a disable
                // request always goes through.
                if (!m_StatusBarDisableMode || !enable)
                {
                    m_IsEnable = enable;
                    this.voiceEqualizer.Enable = enable;
                    // While recording, the IsRecording setter owns the list's enabled state, so it
                    // is left alone here.
                    if (!m_IsRecording)
                    {
                        this.listProfiles.IsEnabled = enable;
                    }
                }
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
        /// Integer controls forward their value to the API with no local side effects.
        /// </summary>
        private void Control_ValueChanged(IWavesControlInt sender, int value)
        {
            APIConnector.SetValueByControlAPI(sender, value);
        }

        private void Control_ValueChanged(IWavesControlBool sender, bool value)
        {
            try
            {
                // The value goes to the API first; only the power button also changes local
                // enablement.
                APIConnector.SetValueByControlAPI(sender, value);

                string name = (sender as System.Windows.Controls.Control).Name;

                switch (name)
                {
                    case "cmdPower":
                        SetEnable(value);
                        break;
                }
            }
            catch (Exception ex) { AppHelper.ErrorHandler(ex); }
        }

        #region Event Handler
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitVals();
        }

        private void ButtonControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string buttonName = "";
                // Matches exact types only, so a subclass of either button leaves the name empty
                // and matches no case.
                if (sender.GetType() == typeof(ButtonControl))
                {
                    buttonName = (sender as ButtonControl).Name;
                }
                else if (sender.GetType() == typeof(System.Windows.Controls.Button))
                {
                    buttonName = (sender as System.Windows.Controls.Button).Name;
                }

                switch (buttonName)
                {
                    case "cmdBack":
                        // With no subscriber, pressing back does nothing.
                        if (GotoHome != null)
                        {
                            GotoHome();
                        }
                        break;
                }
            }
            catch (Exception ex) { AppHelper.ErrorHandler(ex); }
        }

        private void listProfiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // For an internal microphone, picking the third entry sends index 2 as the profile
                // number; the change raised by a rebuild is skipped and only re-arms the flag.
                if (listProfiles_IsUserChanged)
                {
                    //This will just changed profile number on selection
                    ComboBox comboBox = (ComboBox)sender;

                    APIConnector.SetValueByControlAPI(sender, comboBox.SelectedIndex);
                }

                listProfiles_IsUserChanged = true;
            }
            catch (Exception ex) { AppHelper.ErrorHandler(ex); }
        }
        #endregion Event Handler

        /// <summary>
        /// Called with the current disable mode after every status change. When disable is true,
        /// the power button is locked and the panel is disabled. When false and not in disable
        /// mode, the power button is released and the panel follows its value: if power is off,
        /// disable becomes true, and SetEnable(false) keeps the panel off.
        /// </summary>
        private void VoiceDisable(bool disable)
        {
            System.Windows.Threading.Dispatcher dispatcher = this.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                if (!m_StatusBarDisableMode || disable)
                {
                    cmdPower.Disabled = disable;

                    if (!disable)
                    {
                        disable = !this.cmdPower.Value;
                    }

                    SetEnable(!disable);
                }
            }
            else
            {
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    VoiceDisable(disable);
                }));
            }
        }

        #region StatusBar

        private void SetMaxxSenseState(MaxxSenseState state)
        {
            // Only LyncSkypeCallActive shows the Skype-call status; every other state, None
            // included, hides it.
            bool enabled = false;

            switch (state)
            {
                case MaxxSenseState.LyncSkypeCallActive:
                    enabled = true;
                    break;
            }

            SetStatusBar(StatusBar.StatusBarType.SkypeCallActive, enabled);
        }

        private void SetStatusBar(StatusBar.StatusBarType type, bool show = false)
        {
            // The mode is cleared and set again on the UI thread only, so an off-thread call
            // never lets an enable through while a blocking status is active.
            System.Windows.Threading.Dispatcher dispatcher = this.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                // Cleared before the recalculation so the mode reflects only the flags returned
                // for this change, not a stale blocking state.
                m_StatusBarDisableMode = false;
                StatusBar.StatusBarValues status = StatusBar.SetStatusBar(m_StatusBarState, type, show);
                m_StatusBarDisableMode = status.DisableMode;
                this.lblStatusBar.Text = status.StatusText;
            }
            else
            {
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate ()
                {
                    SetStatusBar(type, show);
                }));
            }

            //Update Blur matrix when diable is changed from StatusBar
            VoiceDisable(m_StatusBarDisableMode);
        }
        #endregion StatusBar
    }
}
