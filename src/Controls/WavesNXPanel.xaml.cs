/*
 * Drives a settings panel that mirrors engine-side NX values. APIConnector pushes values in
 * through SetAPIValue and meter arrays through SetMeterValus, and the panel turns them into a
 * background image, tracking labels, status bar text and an intro dialog. InitVals registers the
 * panel, its power button and the nested NxTracking meter with APIConnector, then sets m_IsLoaded.
 * That flag decides whether preset, channel, tracking and dimension values repaint at once or are
 * only stored. Setters chain: a status bar change can disable the power control, which re-runs
 * SetEnable, which repaints the background and tracking labels; methods touching controls
 * re-invoke themselves on the UI thread when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Diagnostics;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for WavesNXPanel.xaml
    /// </summary>
    public partial class WavesNXPanel : UserControl, IMovePanel, IWavesControl, IWavesMeter, IWavesControlAPIValue
    {
        /// <summary>
        /// Scale applied to pnlCont and TrackingStatus; 1.0 is the unscaled default that the
        /// Resolution setter uses as its gate.
        /// </summary>
        private double m_Resolution = 1.0;
        private bool m_IsShow = false;
        private bool m_IsEnable = false;
        private bool m_IsDimension = false;
        /// <summary>
        /// Set at the end of InitVals. Until then several API values are stored without being
        /// drawn, and the LowBatteryLevel and RenderDeviceState setters push to the status bar even
        /// when the value has not changed.
        /// </summary>
        private bool m_IsLoaded;
        /// <summary>
        /// Copy of the DisableMode returned by the last StatusBar.SetStatusBar call. While true,
        /// SetEnable ignores requests to enable and NXDisable ignores requests to re-enable, so
        /// only disabling gets through.
        /// </summary>
        private bool m_StatusBarDisableMode;
        private bool m_RenderDeviceState = false;
        private bool m_LowBatteryLevel = false;
        /// <summary>
        /// Starting value until the tracking meter or the API reports a state; SetTrackingState
        /// also writes this value back whenever the panel is disabled.
        /// </summary>
        private NxTrackingState m_TrackingState = NxTrackingState.eNxHeadTrackerNotRunning;
        /// <summary>
        /// Separate meter object registered for the tracking status in InitVals; its ValueChanged
        /// event is routed into TrackingState and TrackingStateChanged.
        /// </summary>
        private NxTracking m_NxTrackingAPIValue;

        private NXPresetType m_NXPresetType;
        private NXAudioChannelsType m_NXChannelsType;

        private NxDimensionState m_DimensionState = NxDimensionState.eNxNone;
        private AudioInputType m_AudioInputType = AudioInputType.NoDevice;
        /// <summary>
        /// One flag per status bar condition, handed to StatusBar.SetStatusBar to build the text
        /// and disable mode, and read by SetIntroDialogStatusMsg to decide whether the intro dialog
        /// must show a warning instead of enabling; only None starts as true.
        /// </summary>
        private Dictionary<StatusBar.StatusBarType, bool> m_StatusBarState = new Dictionary<StatusBar.StatusBarType, bool>()
        {
            {StatusBar.StatusBarType.None, true },
            {StatusBar.StatusBarType.TrackerNoCamera, false},
            {StatusBar.StatusBarType.BatterySaveMode, false },
            {StatusBar.StatusBarType.HeadphonesNotConnected, false},
            {StatusBar.StatusBarType.DimensionHeadphonesNotConnected, false},
            {StatusBar.StatusBarType.NoRenderDevice, false},
        };
        public event GotoHomeDelegate GotoHome;
        public delegate void TrackingStateChangedDelegate(NxTrackingState state);
        /// <summary>
        /// Raised for every report from the NxTracking meter, including repeats of the current
        /// state.
        /// </summary>
        public event TrackingStateChangedDelegate TrackingStateChanged;

        public bool IsShow
        {
            get
            {
                return m_IsShow;
            }
            set
            {
                m_IsShow = value;
                SetPanelShow(value);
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
                // The value is only taken while the resolution is still 1.0, so the first value
                // other than 1.0 sticks: setting 1.25 and then 1.5 leaves 1.25 applied, while
                // setting 1.0 first leaves the gate open.
                if (m_Resolution == 1.0)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value);
                    AppHelper.SetResolution(TrackingStatus, value, false);
                }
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
                // The field is stored before SetEnable runs, so it holds the new value even when
                // SetEnable's disable-mode guard skips the refresh.
                m_IsEnable = value;
                SetEnable(value);
            }
        }
        public bool Dimension
        {
            get
            {
                return m_IsDimension;
            }
            set
            {
                m_IsDimension = value;
                SetDimension(value);
            }
        }
        public bool LowBatteryLevel
        {
            get
            {
                return m_LowBatteryLevel;
            }
            set
            {
                // After load, unchanged values are skipped; before load every write reaches the
                // status bar so its first state is set.
                if (m_LowBatteryLevel != value || !m_IsLoaded)
                {
                    m_LowBatteryLevel = value;
                    SetStatusBar(StatusBar.StatusBarType.BatterySaveMode, value);
                }
            }
        }

        public NXPresetType PresetType
        {
            get
            {
                return m_NXPresetType;
            }
        }

        public NXAudioChannelsType ChannelsType
        {
            get
            {
                return m_NXChannelsType;
            }
        }
        public NxTrackingState TrackingState
        {
            get
            {
                return m_TrackingState;
            }
            set
            {
                // Repaints only on a change; SetAPIValue writes the field directly and repaints
                // regardless.
                if (m_TrackingState != value)
                {
                    m_TrackingState = value;
                    SetTrackingState(value);
                }
            }
        }
        public NxDimensionState DimensionState
        {
            get
            {
                return m_DimensionState;
            }
            set
            {
                // No change check: every write repaints the labels and recomputes Dimension from
                // the new state.
                m_DimensionState = value;
                SetDimensionState(value);
            }
        }
        public AudioInputType AudioInput
        {
            get
            {
                return m_AudioInputType;
            }
            set
            {
                // Not gated by m_IsLoaded; SetAudioInput moves itself to the UI thread when
                // needed.
                m_AudioInputType = value;
                SetAudioInput(value);
            }
        }
        public bool RenderDeviceState
        {
            get
            {
                return m_RenderDeviceState;
            }
            set
            {
                if (m_RenderDeviceState != value || !m_IsLoaded)
                {
                    m_RenderDeviceState = value;
                    // Inverted: a false state, meaning no render device, turns the NoRenderDevice
                    // bar on.
                    SetStatusBar(StatusBar.StatusBarType.NoRenderDevice, !value);
                }
            }
        }

        public WavesNXPanel()
        {
            // The meter handler is hooked here, before Loaded, so states it receives once
            // registered are forwarded; a failure in InitializeComponent goes to
            // AppHelper.ErrorHandler and leaves the control only partly built.
            try
            {
                InitializeComponent();
                m_NxTrackingAPIValue = new NxTracking();
                m_NxTrackingAPIValue.ValueChanged += M_NxTrackingAPIValue_ValueChanged;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Each incoming value is converted with APIConnector.ObjectToInt or ObjectToBool and
        /// stored. Preset, channels, tracking and dimension are only drawn once loaded, because
        /// before that InitVals draws the stored background and labels itself.
        /// </summary>
        public void SetAPIValue(APIValueType type, object value)
        {
            switch (type)
            {
                case APIValueType.NXPreset:
                    m_NXPresetType = (NXPresetType)APIConnector.ObjectToInt(value);
                    // A preset of eNone is stored as Multimedia so the background switch always
                    // finds a preset.
                    if (m_NXPresetType == NXPresetType.eNone)
                    {
                        m_NXPresetType = NXPresetType.Multimedia;
                    }
                    if (m_IsLoaded)
                    {
                        SetPresetType(m_NXPresetType);
                    }
                    break;
                case APIValueType.NXAudioChannels:
                    m_NXChannelsType = (NXAudioChannelsType)APIConnector.ObjectToInt(value);
                    if (m_IsLoaded)
                    {
                        SetChannelsType(m_NXChannelsType);
                    }
                    break;
                case APIValueType.NXTrackerStatus:
                    // Written straight to the field, skipping the TrackingState setter's change
                    // check, so the labels are redrawn even for an unchanged state.
                    m_TrackingState = (NxTrackingState)APIConnector.ObjectToInt(value);
                    if (m_IsLoaded)
                    {
                        SetTrackingState(m_TrackingState);
                    }
                    break;
                case APIValueType.NXDimensionState:
                    m_DimensionState = (NxDimensionState)APIConnector.ObjectToInt(value);
                    if(m_IsLoaded)
                    {
                        SetDimensionState(m_DimensionState);
                    }
                    break;
                case APIValueType.AudioInput:
                    m_AudioInputType = (AudioInputType)APIConnector.ObjectToInt(value);
                    // Drawn even before load, unlike the four cases above.
                    SetAudioInput(m_AudioInputType);
                    break;
                case APIValueType.LowBatteryLevel:
                    // Goes through the property so its change check and status bar update apply.
                    LowBatteryLevel = APIConnector.ObjectToBool(value);
                    break;
                case APIValueType.RenderDeviceState:
                    RenderDeviceState = APIConnector.ObjectToBool(value);
                    break;
                // These types are accepted and dropped without storing anything.
                case APIValueType.NXUpMix:
                    break;
                case APIValueType.NXEnableState:
                    break;
                case APIValueType.NXActiveState:
                    break;
            }
        }
        /// <summary>
        /// Returns the stored value boxed as its enum or bool type; any type without a case, such
        /// as NXUpMix, returns a boxed int 0.
        /// </summary>
        public object GetAPIValue(APIValueType type)
        {
            object ret = 0;
            switch (type)
            {
                case APIValueType.NXPreset:
                    ret = m_NXPresetType;
                    break;
                case APIValueType.NXAudioChannels:
                    ret = m_NXChannelsType;
                    break;
                case APIValueType.NXTrackerStatus:
                    ret = TrackingState;
                    break;
                case APIValueType.NXDimensionState:
                    ret = DimensionState;
                    break;
                case APIValueType.AudioInput:
                    ret = m_AudioInputType;
                    break;
                case APIValueType.LowBatteryLevel:
                    ret = LowBatteryLevel;
                    break;
                case APIValueType.RenderDeviceState:
                    ret = RenderDeviceState;
                    break;
            }

            return ret;
        }


        /// <summary>
        /// Head position meter input. Arrays of four or more values are taken as a quaternion for
        /// wavesNXHead.QuaternionRotat; an array of exactly three sets the Y, X and Z angles in
        /// that order; one or two values change nothing; null puts the head back in its rest pose.
        /// </summary>
        public void SetMeterValus(float[] values)
        {
            try
            {
                if (values != null)
                {
                    if (values.Length >= 4)
                    {
                        // A Y angle left over from a three-value update is reset to 0 before the
                        // quaternion is applied.
                        if (wavesNXHead.YAngle != 0)
                        {
                            wavesNXHead.YAngle = 0;
                        }
                        wavesNXHead.QuaternionRotat(values[0], values[1], values[2], values[3]);
                    }
                    else if (values.Length >= 3)
                    {
                        wavesNXHead.YAngle = values[0];
                        wavesNXHead.XAngle = values[1];
                        wavesNXHead.ZAngle = values[2];
                    }
                }
                else
                {
                    GotoHeadZeroPosition();
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Rest pose for the head graphic: Y at 180, X and Z at 0. Used on load and for null meter
        /// data.
        /// </summary>
        private void GotoHeadZeroPosition()
        {
            wavesNXHead.YAngle = 180;
            wavesNXHead.XAngle = 0;
            wavesNXHead.ZAngle = 0;
        }


        /// <summary>
        /// The setter only repaints when the state differs, but TrackingStateChanged is raised for
        /// every report the meter delivers.
        /// </summary>
        private void M_NxTrackingAPIValue_ValueChanged(IWavesMeter sender, NxTrackingState state)
        {
            TrackingState = state;
            if (TrackingStateChanged != null)
            {
                TrackingStateChanged(state);
            }
        }

        private void SetEnable(bool enable)
        {
            try
            {
                // Disabling always passes; enabling is skipped while the status bar is in disable
                // mode. With Enable true and m_StatusBarDisableMode true, nothing is repainted.
                if (!m_StatusBarDisableMode || !enable)
                {
                    m_IsEnable = enable;
                    if (Dimension)
                    {
                        enable = false;
                    }
                    // Repaints the background so the "_off" image variant follows m_IsEnable.
                    SetBackgroundImage();
                    // Before load the tracking labels are left to InitVals and SetDimensionState.
                    if (m_IsLoaded)
                    {
                        SetTrackingState(m_TrackingState);
                    }
                }

            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        /// <summary>
        /// Switches between the dimension layout (dimension title, logo hidden) and the normal
        /// layout (panel title, logo shown). The demo movie button and tracking status copy the
        /// logo's visibility, and the head meters are paused or resumed to match.
        /// </summary>
        private void SetDimension(bool dimension)
        {
            try
            {
                if (dimension)
                {
                    // Runs after the Dimension setter has stored m_IsDimension, so
                    // SetBackgroundImage already picks the dimension image and hides the head.
                    this.SetPresetType(NXPresetType.Dimension);
                    lblTitle.Content = AppHelper.GetResource("WavesNXPanel_Dimension");
                    imgNxLogo.Visibility = Visibility.Hidden;
                }
                else
                {                    
                    lblTitle.Content = AppHelper.GetResource("WavesNXPanel_Title");
                    imgNxLogo.Visibility = Visibility.Visible;
                }
                cmdDemoMovieCont.Visibility = imgNxLogo.Visibility;
                TrackingStatus.Visibility = imgNxLogo.Visibility;
                SetAllNXHeadMetersProcess();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Maps the input type to headphones present or not: speakers, external mic and any type
        /// not listed count as no headphones. Only the warning matching the current Dimension mode
        /// can be shown; the other is cleared first.
        /// </summary>
        private void SetAudioInput(AudioInputType audioInput)
        {
            Dispatcher disp = this.Dispatcher;
            if (disp.CheckAccess())
            {
                bool hp = false;
                switch (audioInput)
                {
                    case AudioInputType.InternalSpeakers:
                    case AudioInputType.ExternalMic:
                        hp = false;
                        break;
                    case AudioInputType.HeadphonesSmall:
                    case AudioInputType.HeadphonesMedium:
                    case AudioInputType.HeadphonesLarge:
                    case AudioInputType.HeadsetSmall:
                    case AudioInputType.HeadsetMedium:
                    case AudioInputType.HeadsetLarge:
                        hp = true;
                        break;
                }
                if (Dimension)
                {
                    SetStatusBar(StatusBar.StatusBarType.HeadphonesNotConnected, false);
                    SetStatusBar(StatusBar.StatusBarType.DimensionHeadphonesNotConnected, !hp);
                }
                else
                {
                    SetStatusBar(StatusBar.StatusBarType.DimensionHeadphonesNotConnected, false);
                    SetStatusBar(StatusBar.StatusBarType.HeadphonesNotConnected, !hp);
                }
            }
            else
            {
                // Invoke blocks the calling thread until the UI thread has run the call.
                disp.Invoke(DispatcherPriority.Normal, new Action(() => { SetAudioInput(audioInput); }));
            }
        }

        private void SetPanelShow(bool isShow)
        {

        }
        private void SetAllNXHeadMetersProcess()
        {
            // Passes true, meaning pause, when Dimension is off, and false when it is on.
            bool pause = true;
            if (m_IsDimension)
            {
                pause = false;
            }
            APIConnector.NXHeadPositionMetersProcess(pause);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // All value registration and the first paint wait for Loaded, when the named child
            // controls exist.
            InitVals();
        }

        /// <summary>
        /// Order matters: registrations with APIConnector come first, then the head is reset, the
        /// power button's value is applied through SetEnable and the stored dimension state is
        /// drawn. m_IsLoaded is set only after that, so SetEnable does not yet redraw tracking, and
        /// both meters are paused last.
        /// </summary>
        private void InitVals()
        {
            try
            {
                APIConnector.LoadControlValueType(cmdPower, APIValueType.NXPower);
                APIConnector.LoadControlMeterType(this, APIMeterValueType.Meter_NX_MainHeadPosition);
                APIConnector.LoadControlMeterType(m_NxTrackingAPIValue, APIMeterValueType.Meter_NX_TrackingStatus);
                APIConnector.LoadControlValueType(this, APIValueType.NXPreset);
                APIConnector.LoadControlValueType(this, APIValueType.NXAudioChannels);
                APIConnector.LoadControlValueType(this, APIValueType.NXDimensionState);
                APIConnector.LoadControlValueType(this, APIValueType.AudioInput);
                APIConnector.LoadControlValueType(this, APIValueType.RenderDeviceState);
                APIConnector.LoadControlValueType(this, APIValueType.LowBatteryLevel);
                GotoHeadZeroPosition();
                SetEnable(cmdPower.Value);
                SetDimensionState(DimensionState);
                m_IsLoaded = true;
                APIConnector.PauseMeterProcess(APIMeterValueType.Meter_NX_MainHeadPosition, true);
                APIConnector.PauseMeterProcess(APIMeterValueType.Meter_NX_TrackingStatus, true);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Raises the whole panel to ZIndex 4 while the intro dialog is shown so it sits above
        /// sibling panels at 2.
        /// </summary>
        private void ShowIntroDialog(bool show)
        {
            if(show)
            {
                introDialog.Visibility = Visibility.Visible;
                this.SetValue(Panel.ZIndexProperty, 4);
            }
            else
            {
                introDialog.Visibility = Visibility.Hidden;
                this.SetValue(Panel.ZIndexProperty, 2);
            }
        }

        #region Controls

        private void Control_ValueChanged(IWavesControlInt sender, int value)
        {
            APIConnector.SetValueByControlAPI(sender, value);
        }
        /// <summary>
        /// After forwarding to the API, the sender is told apart by its XAML Name: cmdPower drives
        /// Enable, and cmdUpmix only repaints the background. A renamed control falls through
        /// without effect.
        /// </summary>
        private void Control_ValueChanged(IWavesControlBool sender, bool value)
        {
            try
            {
                APIConnector.SetValueByControlAPI(sender, value);
                string sender_name = (sender as Control).Name;
                switch (sender_name)
                {
                    case "cmdPower":
                        Enable = value;
                        break;
                    case "cmdUpmix":
                        SetBackgroundImage();
                        break;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        /// <summary>
        /// Only cmdBack is handled; GotoHome is raised only when something subscribed.
        /// </summary>
        private void ButtonControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string sender_name = AppHelper.GetControlName(sender);
                switch (sender_name)
                {
                    case "cmdBack":
                        if (GotoHome != null)
                        { GotoHome(); }                        
                        break;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        #endregion

        /// <summary>
        /// Pairs the new channel type with the stored preset, so a channel change keeps the current
        /// preset image family.
        /// </summary>
        private void SetChannelsType(NXAudioChannelsType channelsType)
        {
            try
            {
                Dispatcher disp = this.Dispatcher;
                if (disp.CheckAccess())
                {
                    SetBackgroundImage(PresetType, channelsType);
                }
                else
                {
                    disp.Invoke(DispatcherPriority.Normal, new Action(() => { SetChannelsType(channelsType); }));
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        /// <summary>
        /// Pairs the new preset with the stored channel type; in dimension mode SetBackgroundImage
        /// overrides the preset anyway.
        /// </summary>
        private void SetPresetType(NXPresetType presetType)
        {
            try
            {
                Dispatcher disp = this.Dispatcher;
                if (disp.CheckAccess())
                {

                    SetBackgroundImage(presetType, ChannelsType);
                }
                else
                {
                    disp.Invoke(DispatcherPriority.Normal, new Action(() => { SetPresetType(presetType); }));
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Draws the tracking labels for the given state together with the stored dimension state.
        /// </summary>
        private void SetTrackingState(NxTrackingState trackingState)
        {
            try
            {
                var dimState = DimensionState;
                // While disabled, any incoming state is replaced and stored as
                // eNxHeadTrackerNotRunning, so the labels stay hidden and later reads report
                // NotRunning until a state arrives while enabled.
                if (!m_IsEnable)
                {
                    trackingState = NxTrackingState.eNxHeadTrackerNotRunning;
                    m_TrackingState = trackingState;
                }
                SetTrackingLableVisibility(trackingState, dimState);
                Dispatcher disp = this.Dispatcher;
                if (!disp.CheckAccess())
                {
                    disp.Invoke(DispatcherPriority.Normal, new Action(() => { SetTrackingState(trackingState); }));
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Draws the labels first, then on the UI thread recomputes Dimension. A stored preset of
        /// eNone forces dimension mode; otherwise IsDimensionByState decides. For example
        /// eNxDisabled with a Multimedia preset gives Dimension true, so the intro dialog is
        /// hidden.
        /// </summary>
        private void SetDimensionState(NxDimensionState dimensionState)
        {
            try
            {
                var trackingState = TrackingState;
                SetTrackingLableVisibility(trackingState, dimensionState);
                Dispatcher disp = this.Dispatcher;
                if (disp.CheckAccess())
                {
                    bool noCamera = dimensionState == NxDimensionState.eNxNoCamera;
                    if (m_NXPresetType == NXPresetType.eNone)
                    {
                        Dimension = true;
                    }
                    else
                    {
                        Dimension = IsDimensionByState(dimensionState);
                    }
                    // The camera warning is shown only when the state is eNxNoCamera and the panel
                    // is not in dimension mode.
                    SetStatusBar(StatusBar.StatusBarType.TrackerNoCamera, noCamera && !Dimension);
                    // The intro dialog appears only while the AppNXEnabled setting is 0 and the
                    // panel is not in dimension mode.
                    ShowIntroDialog(RegProperties.AppNXEnabled == 0 && !Dimension);
                }
                else
                {
                    disp.Invoke(DispatcherPriority.Normal, new Action(() => { SetDimensionState(dimensionState); }));
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// eNxDisabled and eNxNoCamera mean dimension mode; eNxNone and any value without a case
        /// return false.
        /// </summary>
        private bool IsDimensionByState(NxDimensionState dimensionState)
        {
            bool ret = false;
            switch (dimensionState)
            {
                case NxDimensionState.eNxNone:
                    ret = false;
                    break;
                case NxDimensionState.eNxDisabled:
                    ret = true;
                    break;
                case NxDimensionState.eNxNoCamera:
                    ret = true;
                    break;
            }

            return ret;
        }
        /// <summary>
        /// All three labels are hidden first, then at most one is shown. Searching or Tracking
        /// appear only when the dimension state is eNxNone; NoTracking appears for eNxNoCamera;
        /// eNxDisabled and other states show nothing.
        /// </summary>
        private void SetTrackingLableVisibility(NxTrackingState trackingState, NxDimensionState dimensionState)
        {
            Dispatcher disp = this.Dispatcher;
            if (disp.CheckAccess())
            {
                lblNoTracking.Visibility = Visibility.Hidden;
                lblSearching.Visibility = Visibility.Hidden;
                lblTracking.Visibility = Visibility.Hidden;
                switch (dimensionState)
                {
                    case NxDimensionState.eNxNone:
                        switch (trackingState)
                        {
                            case NxTrackingState.eNxSearching:
                                lblSearching.Visibility = Visibility.Visible;
                                break;
                            case NxTrackingState.eNxTracking:
                                lblTracking.Visibility = Visibility.Visible;
                                break;
                        }
                        break;
                    case NxDimensionState.eNxDisabled:
                        break;
                    case NxDimensionState.eNxNoCamera:
                        lblNoTracking.Visibility = Visibility.Visible;
                        break;
                }
            }
            else
            {
                disp.Invoke(DispatcherPriority.Normal, new Action(() => { SetTrackingLableVisibility(trackingState, dimensionState); }));
            }
        }

        private void SetBackgroundImage()
        {
            SetBackgroundImage(PresetType, ChannelsType);
        }
        /// <summary>
        /// Builds a resource path from preset and channel type and fills {0} with "_off" when
        /// disabled. For example Multimedia, stereo, disabled gives
        /// "nx_settingspage_multimedia_stereo_off.png" under /AlriNo;component\Images\WavesNX\.
        /// Voice ignores the channel type. A preset without a case leaves both the image and head
        /// visibility unchanged.
        /// </summary>
        private void SetBackgroundImage(NXPresetType presetType, NXAudioChannelsType channelType)
        {
            try
            {
                string bkgFullname = null;
                string state = "";
                if (m_IsDimension)
                {
                    // Dimension mode overrides the preset and hides the head graphic below.
                    presetType = NXPresetType.Dimension;
                }
                if(!m_IsEnable)
                {
                    state = "_off";
                }
                // An unset channel type is drawn as 5.1.
                if (channelType == NXAudioChannelsType.eNone)
                {
                    channelType = NXAudioChannelsType.AudioChannel_Surround51;
                }
                switch (presetType)
                {
                    case NXPresetType.Dimension:
                        switch (channelType)
                        {
                            case NXAudioChannelsType.AudioChannel_Stereo:
                                bkgFullname = "nx_settingspage_dimension_stereo{0}.png";
                                break;
                            case NXAudioChannelsType.AudioChannel_Surround51:
                                bkgFullname = "nx_settingspage_dimension_51{0}.png";
                                break;
                            case NXAudioChannelsType.AudioChannel_Surround71:
                                bkgFullname = "nx_settingspage_dimension_71{0}.png";
                                break;
                        }
                        wavesNXHead.Visibility = Visibility.Hidden;
                        break;
                    case NXPresetType.MovieTheater:
                        switch (channelType)
                        {
                            case NXAudioChannelsType.AudioChannel_Stereo:
                                bkgFullname = "nx_settingspage_movie_theater_stereo{0}.png";
                                break;
                            case NXAudioChannelsType.AudioChannel_Surround51:
                                bkgFullname = "nx_settingspage_movie_theater_51{0}.png";
                                break;
                            case NXAudioChannelsType.AudioChannel_Surround71:
                                bkgFullname = "nx_settingspage_movie_theater_71{0}.png";
                                break;
                        }
                        wavesNXHead.Visibility = Visibility.Visible;
                        break;
                    case NXPresetType.Multimedia:
                        switch (channelType)
                        {
                            case NXAudioChannelsType.AudioChannel_Stereo:
                                bkgFullname = "nx_settingspage_multimedia_stereo{0}.png";
                                break;
                            case NXAudioChannelsType.AudioChannel_Surround51:
                                bkgFullname = "nx_settingspage_multimedia_51{0}.png";
                                break;
                            case NXAudioChannelsType.AudioChannel_Surround71:
                                bkgFullname = "nx_settingspage_multimedia_71{0}.png";
                                break;
                        }
                        wavesNXHead.Visibility = Visibility.Visible;
                        break;
                    case NXPresetType.Voice:
                        bkgFullname = "nx_settingspage_voice{0}.png";
                        wavesNXHead.Visibility = Visibility.Visible;
                        break;
                }

                // When no template matched, the previous image stays in place.
                if (!string.IsNullOrEmpty(bkgFullname))
                {
                    bkgFullname = string.Format(bkgFullname, state);
                    bkgFullname = string.Format("/AlriNo;component\\Images\\WavesNX\\{0}", bkgFullname);
                    BitmapImage pic = new BitmapImage(new Uri(bkgFullname, UriKind.Relative));
                    backgroundImage.Source = pic;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }


        /// <summary>
        /// true greys out the power button and disables the panel. false re-enables the button and
        /// restores the enabled state from cmdPower.Value, so a switched-off button stays off.
        /// While the status bar is in disable mode, calls with false are ignored.
        /// </summary>
        private void NXDisable(bool disable)
        {
            Dispatcher disp = this.Dispatcher;
            if (disp.CheckAccess())
            {
                if (!m_StatusBarDisableMode || disable)
                {
                    cmdPower.Disabled = disable;
                    if(!disable)
                    {
                        disable = !cmdPower.Value;
                    }
                    SetEnable(!disable);
                }
            }
            else
            {
                disp.Invoke(DispatcherPriority.Normal, new Action(() => { NXDisable(disable); }));
            }
        }

        /// <summary>
        /// Updates one flag in m_StatusBarState through StatusBar.SetStatusBar, which returns the
        /// combined text and whether the panel must be disabled; the result then drives NXDisable
        /// and the intro dialog message.
        /// </summary>
        private void SetStatusBar(StatusBar.StatusBarType type, bool show = false)
        {
            try
            {
                Dispatcher disp = this.Dispatcher;
                if (disp.CheckAccess())
                {
                    // Cleared before the call, so if StatusBar.SetStatusBar throws, the disable
                    // mode stays off.
                    m_StatusBarDisableMode = false;
                    StatusBar.StatusBarValues values = StatusBar.SetStatusBar(m_StatusBarState, type, show);
                    m_StatusBarDisableMode = values.DisableMode;
                    lblStatusBar.Text = values.StatusText;
                }
                else
                {
                    disp.Invoke(DispatcherPriority.Normal, new Action(() => { SetStatusBar(type, show); }));
                }
                // Runs after either branch, including after the marshalled call returns; NXDisable
                // moves itself to the UI thread when needed.
                NXDisable(m_StatusBarDisableMode);
                SetIntroDialogMsg(type, show);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Starts wmplayer with the URL from RegProperties; an empty URL does nothing and leaves
        /// the click unhandled.
        /// </summary>
        private void cmdDemoMovie_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string movieUrl = RegProperties.AppNXMovieUrl;
                if (!string.IsNullOrEmpty(movieUrl))
                {
                    Process.Start(new ProcessStartInfo("wmplayer", movieUrl));
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        /// <summary>
        /// Passes the URL from RegProperties to Process.Start as the file name; an empty URL does
        /// nothing.
        /// </summary>
        private void cmdWebsite_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string websiteUrl = RegProperties.AppNXWebsiteUrl;
                if (!string.IsNullOrEmpty(websiteUrl))
                {
                    Process.Start(new ProcessStartInfo(websiteUrl));
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        /// <summary>
        /// Pairs a display name with a preset type; ToString returns the name so a list control
        /// shows it as the item text.
        /// </summary>
        class NXPreset
        {
            public NXPreset(string name, NXPresetType type)
            {
                Name = name;
                Type = type;
            }
            public string Name;
            public NXPresetType Type;
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Meter object for the tracking status. SetMeterValus truncates the first value to int
        /// before casting to the enum, so 2.7f becomes state 2, and raises ValueChanged for every
        /// non-empty array. Resolution is only stored.
        /// </summary>
        public class NxTracking : IWavesMeter, IWavesControl
        {
            public delegate void NxTrackingStatusChangedDelegate(IWavesMeter sender, NxTrackingState state);
            public event NxTrackingStatusChangedDelegate ValueChanged;
            public NxTrackingState TrackingState;

            public double Resolution { get; set; }

            public void SetMeterValus(float[] values)
            {
                if (values != null && values.Length >= 1)
                {
                    int state = (int)values[0];
                    TrackingState = (NxTrackingState)state;
                    if(ValueChanged!=null)
                    {
                        ValueChanged(this, TrackingState);
                    }
                }
            }
        }
        /// <summary>
        /// Clearing the headphones or camera warning hides the dialog's temporary message; showing
        /// a warning or changing any other type does nothing here.
        /// </summary>
        private void SetIntroDialogMsg(StatusBar.StatusBarType type, bool show = false)
        {
            if (!show)
            {
                if (type == StatusBar.StatusBarType.HeadphonesNotConnected ||
                    type == StatusBar.StatusBarType.TrackerNoCamera)
                {
                    introDialog.TempMsgHid();
                }
            }
        }

        /// <summary>
        /// Headphones are checked before the camera, and the first active warning is shown in the
        /// dialog instead of enabling. With neither active, the setting AppNXEnabled is saved as 1,
        /// the demo movie opens, the dialog closes and NXPower is set to 2d through APIConnector.
        /// </summary>
        private void introDialog_EnableClick()
        {            
            try
            {
                if(!SetIntroDialogStatusMsg(StatusBar.StatusBarType.HeadphonesNotConnected))
                {
                    if (!SetIntroDialogStatusMsg(StatusBar.StatusBarType.TrackerNoCamera))
                    {
                        RegProperties.AppNXEnabled = 1;
                        introDialog.OpenDemoMovie();
                        ShowIntroDialog(false);
                        APIConnector.SetValue(APIValueType.NXPower, 2d);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        private bool SetIntroDialogStatusMsg(StatusBar.StatusBarType type)
        {
            bool ret = false;
            // LastOrDefault returns a default pair with Value false when the type is missing, so
            // an unknown type reads as not shown.
            if (m_StatusBarState.LastOrDefault(p => p.Key == type).Value)
            {
                introDialog.TempMsgShow(StatusBar.GetStatusBarText(type));
                ret = true;
            }
            return ret;
        }




    }
}
