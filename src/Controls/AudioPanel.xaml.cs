/*
 * Hosts the audio settings view: it mirrors device and status values pushed in through
 * SetAPIValue, and lets the user switch output devices, pick, save, reset and delete presets, and
 * choose EQ genres. When the control loads, InitVals pairs every button, slider and status value
 * type with APIConnector, then SetAudioInput rebuilds panel visibility, the output device list and
 * the preset list for the current audio input. Status changes go through SetStatusBar, which calls
 * AudioDisable, which calls DisableEffects, which in turn refreshes the delete button, surround
 * image and panel visibility, so a single status flag can reshape the whole view. The
 * listOutputDevice_IsUserChanged and listLoadPreset_IsUserChanged flags let selection handlers
 * tell code-driven selections apart from user selections. Methods that may run off the UI thread
 * re-run themselves through Dispatcher.Invoke before touching controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for AudioPanel.xaml
    /// </summary>
    public partial class AudioPanel : UserControl, IMovePanel, IWavesControl, IWavesControlAPIValue
    {
        /// <summary>
        /// Layout reported by PanelType. The DSP variants replace the others whenever
        /// m_ExternalModuleState is above zero.
        /// </summary>
        public enum ShowPanelType
        {
            Intspeakers,
            Headphones,
            Surround,
            DSPIntspeakers,
            DSPHeadphones,
        }

        /// <summary>
        /// list of connected audio Devices
        /// </summary>
        private class AudioDevice
        {
            public string Name;
            /// <summary>
            /// Read back in listOutputDevice_SelectionChanged to choose which preset list to load,
            /// and in PresetSelectionChanged to adjust the input type for the chosen device.
            /// </summary>
            public MaxxAudioDeviceType Type;

            public AudioDevice(string name, MaxxAudioDeviceType type)
            {
                Name = name;
                Type = type;
            }

            /// <summary>
            /// The combo box shows items by ToString, so the localized or custom name is what
            /// appears in the output device list.
            /// </summary>
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Created on the first LoadPresets call and reloaded from storage on each call. SavePreset
        /// does nothing while it is still null.
        /// </summary>
        private AudioPresets m_AudioPresets = null;
        /// <summary>
        /// Created once by EnableDisableFeature, and only when MAConfig.IsMA75OrLater is set. Every
        /// genre code path checks the same flag before using it.
        /// </summary>
        private EQProfilePresets m_EQProfilePresets = null;

        /// <summary>
        /// Current audio input. It is written by the AudioInput setter and by SetAPIAudioInput, and
        /// it determines both the device type used for the lists and the saved-preset device type
        /// used for visibility.
        /// </summary>
        private AudioInputType m_AudioInput;
        private SurroundAudioChannelsType m_SurroundChannels;
        private MaxxSenseState m_MaxxSenseState;

        /// <summary>
        /// Whether the effect controls are enabled; only DisableEffects writes it.
        /// SetDeleteDisabled, SetSurroundImage and LoadPresetsDropList read it to decide the state
        /// of the delete button, the image variant and the preset combo.
        /// </summary>
        private bool m_IsShow = false;
        private bool m_IsEnable = false;
        /// <summary>
        /// Set at the end of InitVals. Until then the AudioInput setter stores the value without
        /// rebuilding the UI, and the status setters push their value even if it has not changed.
        /// </summary>
        private bool m_IsPanelLoaded = false;

        private bool m_ValuesChanged = false;

        /// <summary>
        /// Localized display names for the output device entries, resolved once per instance when
        /// the field initializer runs. The custom device has no entry; its name comes from
        /// APIConnector.GetCustomDeviceName in LoadOutputDeviceList.
        /// </summary>
        private Dictionary<MaxxAudioDeviceType, string> m_DeviceTypeNames = new Dictionary<MaxxAudioDeviceType, string>
        {
            { MaxxAudioDeviceType.AudioDevice_Speakers, AppHelper.GetResource("AudioPanel_InternalSpeakers") },
            { MaxxAudioDeviceType.AudioDevice_Headphones, AppHelper.GetResource("AudioPanel_Headphones") },
            { MaxxAudioDeviceType.AudioDevice_ExternalSpkrs, AppHelper.GetResource("AudioPanel_ExternalSpeakers") },
            { MaxxAudioDeviceType.AudioDevice_Headset, AppHelper.GetResource("AudioPanel_Headset") },
            { MaxxAudioDeviceType.AudioDevice_TorritixSpkrs, AppHelper.GetResource("AudioPanel_TorritixDevices") },
            { MaxxAudioDeviceType.AudioDevice_SurroundSpeakers, AppHelper.GetResource("AudioPanel_SurroundSpeakers") },
        };

        private bool m_LowBatteryLevel = false;
        /// <summary>
        /// Result of the last StatusBar.SetStatusBar call. While it is true, DisableEffects and
        /// AudioDisable still accept requests to disable controls but ignore requests to enable
        /// them.
        /// </summary>
        private bool m_StatusBarDisableMode = false;
        private bool m_RenderDeviceState = false;
        private bool m_MaxxVoiceActive = false;
        /// <summary>
        /// When true, cmdRNoise and cmdRevive stay disabled in DisableEffects even when the effects
        /// are otherwise enabled.
        /// </summary>
        private bool m_NxActive = false;
        /// <summary>
        /// Compared with NxDimensionState.eNxDisabled in the NXPower branch of SetAPIValue to
        /// choose which status message is shown.
        /// </summary>
        private int m_NXDimensionState = 0;
        /// <summary>
        /// Forwarded to the advanced view by ShowAdvanced.
        /// </summary>
        private bool m_MaxxSenseDisabled = false;
        /// <summary>
        /// Any non-zero value hides the headphones, surround and streaming panels in
        /// SetVisibilityByPresetType. A value above zero also switches PanelType to a DSP variant.
        /// </summary>
        private int m_ExternalModuleState = 0;

        /// <summary>
        /// One flag per status message. StatusBar.SetStatusBar and StatusBar.ShowTempStatusBar
        /// receive this same dictionary, and IsBatterySaveModeActive reads the battery and call
        /// flags from it. None starts as true and every other entry starts as false.
        /// </summary>
        private Dictionary<StatusBar.StatusBarType, bool> m_StatusBarState = new Dictionary<StatusBar.StatusBarType, bool>
        {
            { StatusBar.StatusBarType.None, true },
            { StatusBar.StatusBarType.UGCPresetLoaded, false },
            { StatusBar.StatusBarType.VoIPPresetLoaded, false },
            { StatusBar.StatusBarType.ReduceNoiseReviveDisableByNx, false },
            { StatusBar.StatusBarType.ReduceNoiseReviveDisableByDimension, false },
            { StatusBar.StatusBarType.OffloadStateActive, false },
            { StatusBar.StatusBarType.SkypeCallActive, false },
            { StatusBar.StatusBarType.BatterySaveMode, false },
            { StatusBar.StatusBarType.NoRenderDevice, false },
        };

        /// <summary>
        /// Starts at 1.0, which is the value the Resolution setter checks before scaling.
        /// </summary>
        private double m_Resolution = 1.0;

        /// <summary>
        /// Set by SetVisibilityByPresetType for headphone and headset presets. It gives Headphones
        /// priority over Surround in PanelType.
        /// </summary>
        private bool m_bIsHeadphones = false;
        private bool m_bIsBatterySupported = false;
        private bool m_bIsJackSenseSupported = false;
        private bool m_bOffloadState = false;

        public delegate void AudioInputChangedDelegate(AudioInputType type);
        public event GotoHomeDelegate GotoHome;
        public event AudioInputChangedDelegate AudioInputChanged;

        /// <summary>
        /// Scaling is applied only while the stored value is still 1.0. For example, setting 1.25
        /// scales the listed containers and stores 1.25, and a later set of 1.5 is then ignored.
        /// Setting 1.0 leaves the gate open for the next value.
        /// </summary>
        public double Resolution
        {
            get
            {
                return m_Resolution;
            }
            set
            {
                if (m_Resolution == 1.0)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                    AppHelper.SetResolution(pnlSpeakers, value, true);
                    AppHelper.SetResolution(pnlSurround, value, true);
                    AppHelper.SetResolution(pnlStreeming, value, true);
                    AppHelper.SetResolution(pnlAdvanced, value, true);
                    AppHelper.SetResolution(listOutputDevice, value, true);
                    AppHelper.SetResolution(listLoadPreset, value, true);
                    AppHelper.SetResolution(comboBoxGenresEQ, value, true);
                }
            }
        }

        public bool IsShow
        {
            get { return m_IsShow; }
            set { m_IsShow = value; }
        }

        /// <summary>
        /// Relies on the numeric enum value: any channel type above zero counts as surround.
        /// LoadOutputDeviceList uses this to decide whether to add a surround entry.
        /// </summary>
        public bool IsSurround
        {
            get
            {
                return m_SurroundChannels > 0;
            }
        }

        public AudioInputType AudioInput
        {
            get { return m_AudioInput; }
            // A set counts as a change when either the input differs or the remembered preset
            // index for its device type differs from the current combo selection (see
            // IsAudioInputChanged). Before the panel has loaded the value is only stored, because
            // InitVals calls SetAudioInput itself.
            set
            {
                if (IsAudioInputChanged(value))
                {
                    m_AudioInput = value;
                    if (m_IsPanelLoaded)
                    {
                        SetAudioInput();
                    }
                }
            }
        }

        public SurroundAudioChannelsType SurroundChannels
        {
            get { return m_SurroundChannels; }
            // The surround image is refreshed only on an actual change, because SetSurroundImage
            // builds a new bitmap each time.
            set
            {
                if (m_SurroundChannels != value)
                {
                    m_SurroundChannels = value;
                    SetSurroundImage();
                }
            }
        }

        /// <summary>
        /// Forwarded to the advanced view by ShowAdvanced.
        /// </summary>
        public bool BatterySupported
        {
            get { return m_bIsBatterySupported; }
            set { m_bIsBatterySupported = value; }
        }

        /// <summary>
        /// Holds the inverse of the JackSenseNotSupported API value, which SetAPIValue and
        /// GetAPIValue flip in both directions.
        /// </summary>
        public bool JackSenseSupported
        {
            get { return m_bIsJackSenseSupported; }
            set { m_bIsJackSenseSupported = value; }
        }


        /// <summary>
        /// true if there is an offload disable event from the Driver
        /// </summary>
        public bool OffloadState
        {
            get { return m_bOffloadState; }
            set {
                // The !m_IsPanelLoaded clause lets the value pushed during InitVals reach the
                // status bar even when it equals the default false.
                if (m_bOffloadState != value || !m_IsPanelLoaded)
                {
                    m_bOffloadState = value;
                    SetStatusBar(StatusBar.StatusBarType.OffloadStateActive, value);
                }
            }
        }

        public MaxxSenseState MaxxSense
        {
            get { return m_MaxxSenseState; }
            // Unlike the other status setters there is no change check, so every set rebuilds the
            // three MaxxSense status messages.
            set
            {
                m_MaxxSenseState = value;
                SetMaxxSenseState(value);
            }
        }

        public bool ValuesChanged
        {
            get { return m_ValuesChanged; }
            // The Save button is enabled exactly when there are unsaved values. DisableEffects can
            // still override this while effects are off.
            set
            {
                m_ValuesChanged = value;
                cmdSave.Disabled = !value;
            }
        }

        public bool LowBatteryLevel
        {
            get { return m_LowBatteryLevel; }
            set
            {
                if (m_LowBatteryLevel != value || !m_IsPanelLoaded)
                {
                    m_LowBatteryLevel = value;
                    SetStatusBar(StatusBar.StatusBarType.BatterySaveMode, value);
                }
            }
        }

        public bool RenderDeviceState
        {
            get { return m_RenderDeviceState; }
            // The flag is inverted: the NoRenderDevice message is shown when the state is false.
            set
            {
                if (m_RenderDeviceState != value || !m_IsPanelLoaded)
                {
                    m_RenderDeviceState = value;
                    SetStatusBar(StatusBar.StatusBarType.NoRenderDevice, !value);
                }
            }
        }

        public ShowPanelType PanelType
        {
            // Headphones takes priority over a visible surround panel, and the default is internal
            // speakers. With an external module state above zero, the speakers panel decides
            // between the two DSP variants. For example, a headphone preset collapses pnlSpeakers,
            // so with module state 1 the result is DSPHeadphones.
            get
            {
                ShowPanelType panelType = ShowPanelType.Intspeakers;
                if (m_bIsHeadphones)
                {
                    panelType = ShowPanelType.Headphones;
                }
                else if (pnlSurround.Visibility == Visibility.Visible)
                {
                    panelType = ShowPanelType.Surround;
                }
                if (m_ExternalModuleState > 0)
                {
                    if (pnlSpeakers.Visibility == Visibility.Visible)
                    {
                        panelType = ShowPanelType.DSPIntspeakers;
                    }
                    else
                    {
                        panelType = ShowPanelType.DSPHeadphones;
                    }
                }
                return panelType;
            }
        }

        /// <summary>
        /// Cleared only while a Save click is processed and restored in the finally block of
        /// ButtonControl_Click. While it is false, PresetSelectionChanged records the selection but
        /// does not send the input type or preset values to the API, so the selection made after
        /// saving does not reapply the preset.
        /// </summary>
        private bool m_bIsPresetChanged = true;
        /// <summary>
        /// Cleared just before code sets the selection so that the following SelectionChanged is
        /// treated as programmatic. The handler sets it back to true after each event.
        /// </summary>
        private bool listOutputDevice_IsUserChanged = true;
        private bool listLoadPreset_IsUserChanged = true;


        public AudioPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The genre combo and its label are hidden unless the configuration flag is set. The EQ
        /// profile list is built and filled only the first time this runs with the flag on.
        /// </summary>
        public void EnableDisableFeature()
        {
            comboBoxGenresEQ.Visibility = Visibility.Collapsed;
            lblEQPreset.Visibility = Visibility.Collapsed;
            if (AppHelper.MAConfig.IsMA75OrLater)
            {
                if (m_EQProfilePresets == null)
                {
                    m_EQProfilePresets = new EQProfilePresets();
                    LoadEQProfilePresetsDropList();
                }
                comboBoxGenresEQ.Visibility = Visibility.Visible;
                lblEQPreset.Visibility = Visibility.Visible;
            }
        }

        public void SetEqualizerValue(AudioEqualizer.EQValue type, int value)
        {
            audioEqualizer.SetEQValue(type, value);
        }

        public int GetEqualizerValue(AudioEqualizer.EQValue type)
        {
            return audioEqualizer.GetEQValue(type);
        }

        /// <summary>
        /// Converts each raw API value to its typed form and routes it through the matching
        /// property setter, so that setter's status and UI side effects run. Types not listed here
        /// are ignored.
        /// </summary>
        public void SetAPIValue(APIValueType type, object value)
        {
            switch (type)
            {
                case APIValueType.AudioInput:
                    AudioInput = (AudioInputType)APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.SurroundAudioChannels:
                    SurroundChannels = (SurroundAudioChannelsType)APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.MaxxSense:
                    MaxxSense = (MaxxSenseState)APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.BatterySupported:
                    BatterySupported = APIConnector.ObjectToBool(value);
                    break;
                case APIValueType.JackSenseNotSupported:
                    // The API reports the negative ("not supported"), so it is flipped before it
                    // is stored.
                    JackSenseSupported = !APIConnector.ObjectToBool(value);
                    break;
                case APIValueType.OffloadState:
                    OffloadState = APIConnector.ObjectToBool(value);
                    break;
                case APIValueType.LowBatteryLevel:
                    LowBatteryLevel = APIConnector.ObjectToBool(value);
                    break;
                case APIValueType.RenderDeviceState:
                    RenderDeviceState = APIConnector.ObjectToBool(value);
                    break;
                case APIValueType.VoicePower:
                    bool isPowerOn = APIConnector.ObjectToBool(value);
                    // VoicePower and CaptureDeviceState each read the other's current value from
                    // APIConnector, so m_MaxxVoiceActive reflects both no matter which one
                    // arrives.
                    bool isCaptureDeviceAvailable = AppHelper.IsCaptureDeviceAvailable(APIConnector.GetValue(APIValueType.CaptureDeviceState));
                    m_MaxxVoiceActive = (isPowerOn && isCaptureDeviceAvailable);
                    break;
                case APIValueType.CaptureDeviceState:
                    bool vpower = APIConnector.ObjectToBool(APIConnector.GetValue(APIValueType.VoicePower));
                    bool isCaptureAvailable =  AppHelper.IsCaptureDeviceAvailable(value, true);
                    m_MaxxVoiceActive = (vpower && isCaptureAvailable);
                    break;
                case APIValueType.NXPower:
                    m_NxActive = APIConnector.ObjectToBool(value);
                    // The tip is shown only when NX is on and the streaming panel is visible. The
                    // stored dimension state chooses which of the two message types is set.
                    bool bShowNxReduceNoiseReviveTip = m_NxActive && (pnlStreeming.Visibility == Visibility.Visible);
                    if (m_NXDimensionState == (int)NxDimensionState.eNxDisabled)
                    {
                        SetStatusBar(StatusBar.StatusBarType.ReduceNoiseReviveDisableByDimension, bShowNxReduceNoiseReviveTip);
                    }
                    else
                    {
                        SetStatusBar(StatusBar.StatusBarType.ReduceNoiseReviveDisableByNx, bShowNxReduceNoiseReviveTip);
                    }
                    break;
                case APIValueType.NXDimensionState:
                    // Only stored here. It takes effect the next time NXPower arrives.
                    m_NXDimensionState = APIConnector.ObjectToInt(value);
                    break;
                case APIValueType.ExternalModuleState:
                    int oldState = m_ExternalModuleState;
                    m_ExternalModuleState = APIConnector.ObjectToInt(value);
                    // The panels are rebuilt only when the module state actually changes, because
                    // SetVisibilityByPresetType resets every panel.
                    if (oldState != m_ExternalModuleState)
                    {
                        SetVisibilityByPresetType();
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the value as a boxed object. Types not handled here return a boxed int 0.
        /// </summary>
        public object GetAPIValue(APIValueType type)
        {
            object value = 0;
            switch (type)
            {
                case APIValueType.AudioInput:
                    value = AudioInput;
                    break;
                case APIValueType.SurroundAudioChannels:
                    value = SurroundChannels;
                    break;
                case APIValueType.MaxxSense:
                    value = MaxxSense;
                    break;
                case APIValueType.BatterySupported:
                    value = BatterySupported;
                    break;
                case APIValueType.JackSenseNotSupported:
                    // Flips the stored value back to the API's "not supported" sense.
                    value = !JackSenseSupported;
                    break;
                case APIValueType.OffloadState:
                    value = OffloadState;
                    break;
            }
            return value;
        }

        private MaxxAudioDeviceType GetMaxxAudioDeviceType()
        {
            return AppHelper.GetMaxxAudioDeviceType(m_AudioInput);
        }

        /// <summary>
        /// Collapses the speaker, surround and streaming panels first, then shows the ones that fit
        /// the device type of the saved presets for the current input. A non-zero external module
        /// state then hides the headphone, surround and streaming parts again. pnlAdvanced is never
        /// collapsed here; it is only made visible when no module is active.
        /// </summary>
        private void SetVisibilityByPresetType()
        {
            try
            {
                pnlSpeakers.Visibility = Visibility.Collapsed;
                m_bIsHeadphones = false;
                pnlSurround.Visibility = Visibility.Collapsed;
                pnlStreeming.Visibility = Visibility.Collapsed;

                MaxxAudioDeviceType savePresetsDeviceType = AudioPresets.GetSavedPresetsDeviceType(m_AudioInput);
                switch (savePresetsDeviceType)
                {
                    case MaxxAudioDeviceType.AudioDevice_Headphones:
                    case MaxxAudioDeviceType.AudioDevice_Headset:
                        m_bIsHeadphones = true;
                        pnlStreeming.Visibility = Visibility.Visible;
                        break;
                    case MaxxAudioDeviceType.AudioDevice_Speakers:
                        pnlSpeakers.Visibility = Visibility.Visible;
                        pnlStreeming.Visibility = Visibility.Visible;
                        break;
                    case MaxxAudioDeviceType.AudioDevice_SurroundSpeakers:
                        pnlSurround.Visibility = Visibility.Visible;
                        pnlStreeming.Visibility = Visibility.Collapsed;
                        break;
                    // Any other device type, for example external speakers, uses the internal
                    // speakers layout.
                    default:
                        pnlSpeakers.Visibility = Visibility.Visible;
                        pnlStreeming.Visibility = Visibility.Visible;
                        break;
                }
                if (m_ExternalModuleState != 0)
                {
                    m_bIsHeadphones = false;
                    pnlSurround.Visibility = Visibility.Collapsed;
                    pnlStreeming.Visibility = Visibility.Collapsed;
                }
                else
                {
                    pnlAdvanced.Visibility = Visibility.Visible;
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Must touch controls on the UI thread, so calls from other threads re-enter through a
        /// synchronous Dispatcher.Invoke. The layout is rebuilt before presets are loaded, and the
        /// user preset selected after loading is reapplied with OnSelectionChanged(false) before
        /// listeners are told the input changed.
        /// </summary>
        private void SetAudioInput()
        {
            try
            {
                var dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    SetVisibilityByPresetType();

                    LoadPresets();
                    object obj = listLoadPreset.SelectedItem;
                    // The exact type check excludes default presets and any subclass, so only user
                    // presets are reapplied here.
                    if (obj != null && obj.GetType() == typeof(AudioPreset))
                    {
                        AudioPreset selectedPreset = obj as AudioPreset;
                        selectedPreset.OnSelectionChanged(false);
                    }
                    if (AudioInputChanged != null)
                    {
                        AudioInputChanged(m_AudioInput);
                    }
                }
                else
                {
                    dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            SetAudioInput();
                        }));
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitVals();
        }

        /// <summary>
        /// Pairs each control with its API value type, then pairs this panel with every status type
        /// that SetAPIValue handles. cmdMidnight and cmdMidnightSR share the AudioMidnight type.
        /// The EQ sliders also subscribe to Control_ValueChanged so that band changes are sent and
        /// the EQ genre is re-evaluated.
        /// </summary>
        private void InitVals()
        {
            try
            {
                APIConnector.LoadControlValueType(cmdPower, APIValueType.AudioPower);
                APIConnector.LoadControlValueType(cmdMaxxBass, APIValueType.AudioMaxxBass);
                APIConnector.LoadControlValueType(cmdDetails, APIValueType.AudioDetails);
                APIConnector.LoadControlValueType(cmdMidnight, APIValueType.AudioMidnight);
                APIConnector.LoadControlValueType(cmdWidth, APIValueType.AudioWidth);

                APIConnector.LoadControlValueType(cmdRNoise, APIValueType.AudioRNoise);
                APIConnector.LoadControlValueType(cmdRevive, APIValueType.AudioRevive);

                APIConnector.LoadControlValueType(cmdMidnightSR, APIValueType.AudioMidnight);
                APIConnector.LoadControlValueType(cmdUpmix, APIValueType.AudioUpMix);

                // The same variable is reused for each of the ten bands. Each one is paired with
                // its API type and subscribed before moving on to the next.
                SliderVControl sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ31);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ31);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ63);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ63);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ125);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ125);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ250);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ250);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ500);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ500);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ1K);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ1K);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ2K);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ2K);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ4K);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ4K);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ8K);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ8K);
                sliderControl.ValueChanged += Control_ValueChanged;
                sliderControl = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ16K);
                APIConnector.LoadControlValueType(sliderControl, APIValueType.AudioEQ16K);
                sliderControl.ValueChanged += Control_ValueChanged;

                APIConnector.LoadControlValueType(this, APIValueType.SurroundAudioChannels);
                APIConnector.LoadControlValueType(this, APIValueType.MaxxSense);
                APIConnector.LoadControlValueType(this, APIValueType.BatterySupported);
                APIConnector.LoadControlValueType(this, APIValueType.LowBatteryLevel);
                APIConnector.LoadControlValueType(this, APIValueType.RenderDeviceState);
                APIConnector.LoadControlValueType(this, APIValueType.JackSenseNotSupported);
                APIConnector.LoadControlValueType(this, APIValueType.VoicePower);
                APIConnector.LoadControlValueType(this, APIValueType.CaptureDeviceState);
                // NXDimensionState is listed before NXPower because the NXPower branch of
                // SetAPIValue reads the stored dimension state.
                APIConnector.LoadControlValueType(this, APIValueType.NXDimensionState);
                APIConnector.LoadControlValueType(this, APIValueType.NXPower);
                APIConnector.LoadControlValueType(this, APIValueType.ExternalModuleState);
                APIConnector.LoadControlValueType(this, APIValueType.OffloadState);

                // Effect controls start out enabled or disabled to match the power button.
                DisableEffects(!cmdPower.Value);

                // SetAudioInput runs before m_IsPanelLoaded is set, so AudioInput sets made during
                // loading do not rebuild the UI twice.
                SetAudioInput();
                m_IsPanelLoaded = true;

                // Clears any unsaved-values state raised while the values were being loaded, which
                // also disables Save.
                ValuesChanged = false;
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Both lists are rebuilt for the device type of the current input: first the output
        /// devices, then the presets.
        /// </summary>
        private void LoadPresets()
        {
            if (m_AudioPresets == null)
            {
                m_AudioPresets = new AudioPresets();
            }

            m_AudioPresets.Load();

            LoadOutputDeviceList(GetMaxxAudioDeviceType());
            LoadPresetsDropList(GetMaxxAudioDeviceType());
        }

        /// <summary>
        /// Lists every genre except the custom one, then SetActiveGenre decides whether a custom
        /// entry belongs at the top and which entry is selected.
        /// </summary>
        private void LoadEQProfilePresetsDropList()
        {
            try
            {
                if (AppHelper.MAConfig.IsMA75OrLater)
                {
                    comboBoxGenresEQ.IsDropDownOpen = false;
                    comboBoxGenresEQ.Items.Clear();

                    foreach (KeyValuePair<string, GenreEQ> kvPair in m_EQProfilePresets.AllGenresEQ)
                    {
                        if(kvPair.Key != EQProfilePresets.CustomPresetKey)
                        {
                            comboBoxGenresEQ.Items.Add(kvPair.Value);
                        }
                    }

                    // Get current setting from GUI and compare to list to check
                    // if there is match, if not check if Custom item in list,
                    // if not add it to the top, else do nothing.
                    // Save selection to COMBO BOX
                    SetActiveGenre();
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Snapshots the ten slider values into a temporary GenreEQ and asks
        /// EQProfilePresets.FindGenre for the matching genre. If the match is a named genre, any
        /// custom entry at the top is removed. If it is the custom genre, it is inserted at index 0
        /// unless the first entry already has the custom text. Entries are compared by their
        /// ToString text. The list must not be empty, because Items[0] is read.
        /// </summary>
        private void SetActiveGenre()
        {
            GenreEQ tempGenreEQ = new GenreEQ();
            tempGenreEQ.EQVals[APIValueType.AudioEQ31] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ31).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ63] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ63).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ125] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ125).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ250] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ250).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ500] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ500).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ1K] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ1K).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ2K] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ2K).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ4K] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ4K).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ8K] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ8K).Value;
            tempGenreEQ.EQVals[APIValueType.AudioEQ16K] = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ16K).Value;

            GenreEQ activeGenreEQ = m_EQProfilePresets.FindGenre( tempGenreEQ );
            if (activeGenreEQ.Name != EQProfilePresets.CustomPresetKey)
            {
                if (comboBoxGenresEQ.Items[0].ToString() == m_EQProfilePresets.AllGenresEQ[EQProfilePresets.CustomPresetKey].ToString())
                {
                    comboBoxGenresEQ.Items.Remove(comboBoxGenresEQ.Items[0]);
                }
            }
            else
            {
                if (comboBoxGenresEQ.Items[0].ToString() != m_EQProfilePresets.AllGenresEQ[EQProfilePresets.CustomPresetKey].ToString())
                {
                    comboBoxGenresEQ.Items.Insert(0, activeGenreEQ);
                }
            }

            // The handler is detached while the selection is set, so selecting the matching genre
            // does not push its band values back to the API.
            comboBoxGenresEQ.SelectionChanged -= listLoadEQPreset_SelectionChanged;
            comboBoxGenresEQ.SelectedItem = activeGenreEQ;
            comboBoxGenresEQ.SelectionChanged += listLoadEQPreset_SelectionChanged;
        }

        /// <summary>
        /// Speakers, surround speakers and the custom device each get a single entry. Every other
        /// type gets headphones, external speakers and headset entries, plus a surround entry when
        /// IsSurround is true. For example, Headset selects index 2, and with surround available
        /// the surround entry sits at index 3.
        /// </summary>
        private void LoadOutputDeviceList(MaxxAudioDeviceType deviceType)
        {
            int selectedIndex = -1;
            listOutputDevice.IsDropDownOpen = false;
            listOutputDevice.Items.Clear();
            if (deviceType == MaxxAudioDeviceType.AudioDevice_Speakers)
            {
                selectedIndex = listOutputDevice.Items.Add(new AudioDevice(m_DeviceTypeNames[MaxxAudioDeviceType.AudioDevice_Speakers], MaxxAudioDeviceType.AudioDevice_Speakers));
            }
            else if(deviceType == MaxxAudioDeviceType.AudioDevice_SurroundSpeakers)
            {
                selectedIndex = listOutputDevice.Items.Add(new AudioDevice(m_DeviceTypeNames[MaxxAudioDeviceType.AudioDevice_SurroundSpeakers], MaxxAudioDeviceType.AudioDevice_SurroundSpeakers));
            }
            else if(deviceType == MaxxAudioDeviceType.AudioDevice_CustomDevice)
            {
                selectedIndex = listOutputDevice.Items.Add(new AudioDevice(APIConnector.GetCustomDeviceName(), MaxxAudioDeviceType.AudioDevice_CustomDevice));
            }
            else
            {
                // The channel count is refreshed from the API first, so IsSurround below reflects
                // the current device.
                SurroundChannels = (SurroundAudioChannelsType)(int)APIConnector.GetValue(APIValueType.SurroundAudioChannels);
                int hIndex = listOutputDevice.Items.Add(new AudioDevice(m_DeviceTypeNames[MaxxAudioDeviceType.AudioDevice_Headphones], MaxxAudioDeviceType.AudioDevice_Headphones));
                int extIndex = listOutputDevice.Items.Add(new AudioDevice(m_DeviceTypeNames[MaxxAudioDeviceType.AudioDevice_ExternalSpkrs], MaxxAudioDeviceType.AudioDevice_ExternalSpkrs));
                int hsIndex = listOutputDevice.Items.Add(new AudioDevice(m_DeviceTypeNames[MaxxAudioDeviceType.AudioDevice_Headset], MaxxAudioDeviceType.AudioDevice_Headset));
                int surrndIndex = 0;
                if (IsSurround)
                {
                    surrndIndex = listOutputDevice.Items.Add(new AudioDevice(m_DeviceTypeNames[MaxxAudioDeviceType.AudioDevice_SurroundSpeakers], MaxxAudioDeviceType.AudioDevice_SurroundSpeakers));
                }
                switch (deviceType)
                {
                    case MaxxAudioDeviceType.AudioDevice_Headphones:
                        selectedIndex = hIndex;
                        break;
                    case MaxxAudioDeviceType.AudioDevice_ExternalSpkrs:
                    // Torritix speakers have no entry of their own and select the
                    // external-speakers entry.
                    case MaxxAudioDeviceType.AudioDevice_TorritixSpkrs:
                        selectedIndex = extIndex;
                        break;
                    case MaxxAudioDeviceType.AudioDevice_Headset:
                        selectedIndex = hsIndex;
                        break;
                    case MaxxAudioDeviceType.AudioDevice_SurroundSpeakers:
                        selectedIndex = surrndIndex;
                        break;
                }
            }

            // Tells listOutputDevice_SelectionChanged not to reload presets for this code-driven
            // selection. A type with no matching entry leaves the index at -1.
            listOutputDevice_IsUserChanged = false;
            listOutputDevice.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// Fills listLoadPreset for the device type and selects the remembered preset. If nothing
        /// is selected, it falls back to the default preset for the type and remembers that one.
        /// Finally the combo is enabled only when it has items and the effects are enabled.
        /// </summary>
        private void LoadPresetsDropList(MaxxAudioDeviceType deviceType)
        {
            try
            {
                ComboBox comboBox = listLoadPreset;
                int selectedIndex = -1;
                // External and Torritix speakers share one list. External presets are loaded first
                // (the combo box is cleared), then Torritix presets are appended to them.
                if (MaxxAudioDeviceType.AudioDevice_ExternalSpkrs == deviceType ||
                    MaxxAudioDeviceType.AudioDevice_TorritixSpkrs == deviceType)
                {
                    bool bIsTorritixAdded = false;
                    int selectedIndexExtSpkrs = -1;
                    selectedIndexExtSpkrs = m_AudioPresets.LoadComboBox(MaxxAudioDeviceType.AudioDevice_ExternalSpkrs, comboBox, true);
                    // A remembered external-speakers index past the first ExternalSpeakerCount
                    // entries points into the Torritix part, so the index from the Torritix load
                    // is kept. Example: with a count of 3, an index of 4 is greater than 2.
                    if (selectedIndexExtSpkrs > (AudioPresets.ExternalSpeakerCount - 1))
                    {
                        bIsTorritixAdded = true;
                    }
                    // The index from the Torritix load is the result for Torritix devices, and for
                    // external speakers when the remembered index lies past the factory entries.
                    selectedIndex = m_AudioPresets.LoadComboBox(MaxxAudioDeviceType.AudioDevice_TorritixSpkrs, comboBox, false);
                    if (MaxxAudioDeviceType.AudioDevice_ExternalSpkrs == deviceType)
                    {
                        if (!bIsTorritixAdded)
                        {
                            selectedIndex = selectedIndexExtSpkrs;
                        }
                    }
                }
                else
                {
                    // Every other device type has a list of its own, loaded with the clearing flag
                    // set.
                    selectedIndex = m_AudioPresets.LoadComboBox(deviceType, comboBox, true);
                }
                // Marks the coming selection as programmatic, so the selection handler does not
                // apply the preset again.
                listLoadPreset_IsUserChanged = false;
                SetComboBoxSelectedIndex(comboBox, selectedIndex);

                // No valid saved index was found. The device type is mapped to its default input
                // type, and the index of that input in the combo is found, stored as the last
                // preset and selected. The custom device keeps the current input, and any unlisted
                // type keeps InternalSpeakers.
                if (comboBox.SelectedIndex < 0)
                {
                    // there is no saved preset, let's choose the default one
                    AudioInputType audioInputType = AudioInputType.InternalSpeakers;
                    switch (deviceType)
                    {
                        case MaxxAudioDeviceType.AudioDevice_Speakers:
                            audioInputType = AudioInputType.InternalSpeakers;
                            break;
                        case MaxxAudioDeviceType.AudioDevice_Headphones:
                            audioInputType = AudioInputType.HeadphonesMedium;
                            break;
                        case MaxxAudioDeviceType.AudioDevice_ExternalSpkrs:
                            audioInputType = AudioInputType.ExternalSpkrsMedium;
                            break;
                        case MaxxAudioDeviceType.AudioDevice_TorritixSpkrs:
                            audioInputType = AudioInputType.TorritixSpeakers1;
                            break;
                        case MaxxAudioDeviceType.AudioDevice_Headset:
                            audioInputType = AudioInputType.HeadsetMedium;
                            break;
                        case MaxxAudioDeviceType.AudioDevice_SurroundSpeakers:
                            audioInputType = AudioInputType.SurroundFrontMedium;
                            break;
                        case MaxxAudioDeviceType.AudioDevice_CustomDevice:
                            audioInputType = m_AudioInput;
                            break;
                    }
                    int index = m_AudioPresets.GetAudioInputTypeIndex(comboBox, audioInputType);

                    AudioPreset.SaveLastPreset(deviceType, index);

                    listLoadPreset_IsUserChanged = false;
                    SetComboBoxSelectedIndex(comboBox, index);
                }

                // An empty list stays disabled even when the effects are enabled.
                if (comboBox.Items.Count > 0)
                {
                    comboBox.IsEnabled = m_IsEnable;
                }
                else
                {
                    // no presets, keep it disabled
                    comboBox.IsEnabled = false;
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Out-of-range indexes, including -1, are ignored, so the current selection is left as it
        /// is instead of being cleared.
        /// </summary>
        private void SetComboBoxSelectedIndex(ComboBox comboBox, int index)
        {
            if (index >= 0 && index < comboBox.Items.Count)
            {
                comboBox.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Sends a knob or EQ band change to the API. After a band change it re-evaluates which
        /// genre the sliders now match.
        /// Any change marks the panel as having unsaved values.
        /// </summary>
        private void Control_ValueChanged(IWavesControlInt sender, int value)
        {
            APIConnector.SetValueByControlAPI(sender, value);
            if (AppHelper.MAConfig.IsMA75OrLater)
            {
                SliderVControl sliderControl = sender as SliderVControl;
                if (sliderControl != null)
                {
                    EqTypeFromSlider(sliderControl);
                    SetActiveGenre();
                }
            }
            ValuesChanged = true;
        }

        /// <summary>
        /// Maps a slider's XAML Name to its EQ band type, so it depends on the sliders being named
        /// exactly as listed. Any other name returns NotSet.
        /// </summary>
        public APIValueType EqTypeFromSlider(SliderVControl slider)
        {
            APIValueType type = APIValueType.NotSet;
            switch (slider.Name)
            {
                case "EQ31":
                    type = APIValueType.AudioEQ31;
                    break;
                case "EQ63":
                    type = APIValueType.AudioEQ63;
                    break;
                case "EQ125":
                    type = APIValueType.AudioEQ125;
                    break;
                case "EQ250":
                    type = APIValueType.AudioEQ250;
                    break;
                case "EQ500":
                    type = APIValueType.AudioEQ500;
                    break;
                case "EQ1K":
                    type = APIValueType.AudioEQ1K;
                    break;
                case "EQ2K":
                    type = APIValueType.AudioEQ2K;
                    break;
                case "EQ4K":
                    type = APIValueType.AudioEQ4K;
                    break;
                case "EQ8K":
                    type = APIValueType.AudioEQ8K;
                    break;
                case "EQ16K":
                    type = APIValueType.AudioEQ16K;
                    break;
            }

            return type;
        }

        /// <summary>
        /// Battery save mode counts only while a render device is present, the battery flag is set
        /// and no call is active. For example, a device present with the battery flag set and a
        /// call active gives false.
        /// </summary>
        private bool IsBatterySaveModeActive()
        {
            bool bActive = false;
            if(RenderDeviceState)
            {
                bActive = m_StatusBarState[StatusBar.StatusBarType.BatterySaveMode] && !m_StatusBarState[StatusBar.StatusBarType.SkypeCallActive];
            }
            return bActive;
        }

        /// <summary>
        /// Handles the toggle buttons. In battery save mode the change is not sent to the API; a
        /// power toggle is flipped back and a message is shown. Toggles other than power mark the
        /// values as unsaved, while power only enables or disables the effects.
        /// </summary>
        private void Control_ValueChanged(IWavesControlBool sender, bool value)
        {
            try
            {
                Control control = sender as Control;
                bool bBatterySaveModeActive = IsBatterySaveModeActive();
                if(!bBatterySaveModeActive)
                {
                    APIConnector.SetValueByControlAPI(sender, value);
                }

                string strControlName = control.Name;
                switch (strControlName)
                {
                    case "cmdPower":
                        if (bBatterySaveModeActive)
                        {
                            cmdPower.Value = !cmdPower.Value;
                            AppHelper.ShowInfo(AppHelper.GetResource("BatterySaveMode_Message"));
                        }
                        DisableEffects(!value);
                        break;
                    default:
                        ValuesChanged = true;
                        break;
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// While the status bar disable mode is on, only disabling is applied. RNoise and Revive
        /// also stay disabled while NX is active. Save is always disabled when disabling, but when
        /// enabling it comes back only if there are unsaved values. For example, enabling with no
        /// unsaved values leaves Save disabled.
        /// </summary>
        private void DisableEffects(bool disable)
        {
            try
            {
                if (!m_StatusBarDisableMode || disable)
                {
                    // Stored before the calls below, because SetDeleteDisabled and
                    // SetSurroundImage read m_IsEnable.
                    m_IsEnable = !disable;

                    cmdMaxxBass.Disabled = disable;
                    cmdDetails.Disabled = disable;
                    cmdMidnight.Disabled = disable;
                    cmdWidth.Disabled = disable;

                    cmdRNoise.Disabled = disable || m_NxActive;
                    cmdRevive.Disabled = disable || m_NxActive;

                    cmdMidnightSR.Disabled = disable;
                    cmdUpmix.Disabled = disable;

                    cmdReset.Disabled = disable;

                    listOutputDevice.IsEnabled = !disable;
                    listLoadPreset.IsEnabled = !disable;

                    comboBoxGenresEQ.IsEnabled = !disable;

                    audioEqualizer.DisableAllSliders(disable);
                    if (disable || m_ValuesChanged)
                    {
                        cmdSave.Disabled = disable;
                    }
                    SetDeleteDisabled(listLoadPreset.SelectedItem);

                    SetSurroundImage();
                    SetVisibilityByPresetType();
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Dispatches on the control name, so cmdAdvanced and lblAdvanced open the same view. The
        /// finally block restores m_bIsPresetChanged after every button, not only Save.
        /// </summary>
        private void ButtonControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string controlName = AppHelper.GetControlName(sender);
                switch (controlName)
                {
                    case "cmdSave":
                        m_bIsPresetChanged = false;
                        SavePreset();
                        break;
                    case "cmdDelete":
                        DeletePreset();
                        break;
                    case "cmdReset":
                        ResetPreset();
                        break;
                    case "cmdAdvanced":
                    case "lblAdvanced":
                        ShowAdvanced();
                        break;
                    case "cmdBack":
                        if (GotoHome != null)
                        {
                            GotoHome();
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
            finally
            {
                m_bIsPresetChanged = true;
            }
        }

        /// <summary>
        /// Proposes a "Preset N" name from AudioPresets.UserPresetCount. It re-reads that count
        /// until no preset of the device type has the name (compared case-insensitively), then
        /// stores the count back. With an empty preset list, the first name is used and the count
        /// is not stored.
        /// </summary>
        private void SavePreset()
        {
            try
            {
                if (m_AudioPresets != null)
                {
                    MaxxAudioDeviceType savePresetsDeviceType = AudioPresets.GetSavedPresetsDeviceType(m_AudioInput);
                    List<AudioPreset> presets = m_AudioPresets.GetPresets(savePresetsDeviceType);

                    int userPresetCount = AudioPresets.UserPresetCount;
                    string presetName = "Preset " + userPresetCount.ToString();
                    bool keepGoing = presets.Count() > 0;
                    while (keepGoing)
                    {
                        AudioPreset prst = presets.Find(p => p.Name.ToLower() == presetName.ToLower());
                        if (prst != null)
                        {
                            userPresetCount = AudioPresets.UserPresetCount;
                            presetName = "Preset " + userPresetCount.ToString();
                        }
                        else
                        {
                            AudioPresets.UserPresetCount = userPresetCount;
                            keepGoing = false;
                        }
                    }
                    // A null or empty answer cancels the save.
                    presetName = AppHelper.ShowInput(AppHelper.GetResource("AudioPresets_EnterPresetName"), presetName);
                    if (!string.IsNullOrEmpty(presetName))
                    {
                        AudioPreset existingPreset = presets.Find(p => p.Name.ToLower() == presetName.ToLower());
                        // Overwriting needs confirmation. On yes, the old preset is removed from
                        // both the collection and the combo before the new one is added; on no,
                        // the save is cancelled.
                        if (existingPreset != null)
                        {
                            bool? dlgResult = AppHelper.ShowQuestion(AppHelper.GetResource("AudioPresets_PresetNameAlreadyExists"));
                            if (dlgResult == true)
                            {
                                m_AudioPresets.Presets.Remove(existingPreset);
                                listLoadPreset.Items.Remove(existingPreset);
                            }
                            else
                            {
                                presetName = null;
                            }
                        }
                        else if (!string.IsNullOrEmpty(presetName))
                        {
                            List<KeyValuePair<AudioInputType, string>> defaultPresetsNames = m_AudioPresets.GetDefaultPresetsNames().ToList();
                            // Names equal to a default preset name (ignoring case) prompt again
                            // until the user enters a different name or cancels.
                            while (defaultPresetsNames.Exists(p => p.Value.ToLower() == presetName.ToLower()))
                            {
                                presetName = AppHelper.ShowInput(AppHelper.GetResource("AudioPresets_SystemPresetNameExists"), presetName);
                                if (string.IsNullOrEmpty(presetName))
                                {
                                    break;
                                }
                            }
                        }
                    }

                    // ValuesChanged is cleared only when a preset was actually written.
                    if (!string.IsNullOrEmpty(presetName))
                    {
                        SaveStatusToPreset(presetName, savePresetsDeviceType);
                        ValuesChanged = false;
                    }
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Builds the new preset from the current control values, adds it, persists it, selects it
        /// and stores its index as the last preset. The preset list is then rebuilt from storage.
        /// This runs only during a Save click, so the selection made here does not reapply the
        /// preset.
        /// </summary>
        private void SaveStatusToPreset(string presetName, MaxxAudioDeviceType presetDeviceType)
        {
            try
            {
                if (presetName != null)
                {
                    AudioPreset preset = new AudioPreset(presetName);
                    preset.PresetType = (int)presetDeviceType;
                    preset.AudioInputType = (int)m_AudioInput;

                    LoadStatusToPreset(preset);

                    m_AudioPresets.Presets.Add(preset);
                    m_AudioPresets.Save();
                    int index = -1;
                    if (MaxxAudioDeviceType.AudioDevice_ExternalSpkrs == presetDeviceType)
                    {
                        // User presets for external speakers go directly after the
                        // ExternalSpeakerCount factory entries, so they come before the appended
                        // Torritix entries.
                        listLoadPreset.Items.Insert(AudioPresets.ExternalSpeakerCount, preset);
                        index = AudioPresets.ExternalSpeakerCount;
                    }
                    else
                    {
                        index = listLoadPreset.Items.Add(preset);
                    }
                    listLoadPreset.SelectedIndex = index;
                    preset.SaveLastPreset(index);
                    LoadPresetsDropList(GetMaxxAudioDeviceType());
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Copies the current control values into the preset. cmdUpmix is stored as AudioDimension.
        /// cmdMidnightSR is not read, since it shares the AudioMidnight API value with cmdMidnight.
        /// </summary>
        private void LoadStatusToPreset(AudioPreset preset)
        {
            preset.AudioPower = cmdPower.Value;
            preset.AudioMaxxBass = cmdMaxxBass.Value;
            preset.AudioDetails = cmdDetails.Value;
            preset.AudioMidnight = cmdMidnight.Value;
            preset.AudioWidth = cmdWidth.Value;
            preset.AudioRNoise = cmdRNoise.Value;
            preset.AudioRevive = cmdRevive.Value;
            preset.AudioDimension = cmdUpmix.Value;

            preset.AudioEQ31 = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ31).Value;
            preset.AudioEQ63 = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ63).Value;
            preset.AudioEQ125 = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ125).Value;
            preset.AudioEQ250 = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ250).Value;
            preset.AudioEQ500 = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ500).Value;
            preset.AudioEQ1K = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ1K).Value;
            preset.AudioEQ2K = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ2K).Value;
            preset.AudioEQ4K = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ4K).Value;
            preset.AudioEQ8K = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ8K).Value;
            preset.AudioEQ16K = audioEqualizer.GetSliderVControl(AudioEqualizer.EQValue.EQ16K).Value;
        }

        /// <summary>
        /// Index 0 is never deleted, and only exact AudioPreset items can be deleted. After
        /// confirmation the preset is removed and saved, the list is rebuilt, and whatever is
        /// selected afterwards is applied and remembered.
        /// </summary>
        private void DeletePreset()
        {
            try
            {
                if (listLoadPreset.SelectedIndex > 0)
                {
                    object obj = listLoadPreset.SelectedItem;
                    if (obj != null && obj.GetType() == typeof(AudioPreset))
                    {
                        AudioPreset preset = obj as AudioPreset;
                        bool? dlgResult = AppHelper.ShowQuestion(string.Format(AppHelper.GetResource("AudioPresets_PresetDelete"), preset.Name));
                        if (dlgResult == true)
                        {
                            m_AudioPresets.Presets.Remove(preset);
                            m_AudioPresets.Save();

                            LoadPresetsDropList(GetMaxxAudioDeviceType());
                            obj = listLoadPreset.SelectedItem;
                            PresetSelectionChanged(obj, true);
                            SetDeleteDisabled(obj);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// For a user choice, loads the chosen device's presets and applies the resulting selection
        /// without storing its index. For a code-driven change it only resets the flag.
        /// </summary>
        private void listOutputDevice_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (listOutputDevice_IsUserChanged)
                {
                    if (e.AddedItems.Count > 0)
                    {
                        object obj = e.AddedItems[0];
                        if (obj != null)
                        {
                            // The direct cast assumes the list holds only AudioDevice items, which
                            // LoadOutputDeviceList guarantees.
                            AudioDevice audioDevice = (AudioDevice)obj;
                            LoadPresetsDropList(audioDevice.Type);
                            obj = listLoadPreset.SelectedItem;
                            PresetSelectionChanged(obj);
                        }
                    }
                }
                listOutputDevice_IsUserChanged = true;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// A user preset is reapplied in full. A default preset is reset through AudioResetPreset
        /// using its input type. Either way, unsaved values are cleared. Other item types are left
        /// alone.
        /// </summary>
        private void ResetPreset()
        {
            try
            {
                object obj = listLoadPreset.SelectedItem;
                if (obj != null)
                {
                    if (obj.GetType() == typeof(AudioPreset))
                    {
                        AudioPreset preset = obj as AudioPreset;
                        preset.OnSelectionChanged(true);
                        ValuesChanged = false;
                    }
                    else if (obj.GetType() == typeof(AudioDefaultPreset))
                    {
                        AudioInputType audioInputType = (obj as AudioDefaultPreset).PresetType;
                        APIConnector.SetValue(APIValueType.AudioResetPreset, audioInputType);
                        ValuesChanged = false;
                    }
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        #region Load Presets
        /// <summary>
        /// Item recorded by the selection handler after each selection, user or code-driven.
        /// SaveLastSelectedPreset reads it.
        /// </summary>
        object listLoadPreset_LastSelected = null;
        /// <summary>
        /// Programmatic selections are recorded but not applied. The flag is re-armed after every
        /// event, including events with no added items.
        /// </summary>
        private void listLoadPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                object obj = e.AddedItems[0];
                if (listLoadPreset_IsUserChanged)
                {
                    PresetSelectionChanged(obj, true);
                }
                listLoadPreset_LastSelected = obj;
            }
            listLoadPreset_IsUserChanged = true;
        }

        /// <summary>
        /// When the recorded item is a default preset, the current control values are stored under
        /// its name so the tweaks are kept. An existing stored preset with that exact name is
        /// updated; otherwise a new one is added with PresetType -1 and the current input.
        /// </summary>
        private void SaveLastSelectedPreset()
        {
            if (listLoadPreset_LastSelected != null && listLoadPreset_LastSelected.GetType() == typeof(AudioDefaultPreset))
            {
                AudioDefaultPreset defaultPreset = (AudioDefaultPreset)listLoadPreset_LastSelected;
                AudioPreset systemPreset = m_AudioPresets.Presets.Find(p => p.Name == defaultPreset.Name);
                if (systemPreset != null)
                {
                    LoadStatusToPreset(systemPreset);
                    m_AudioPresets.Save();
                    return;
                }
                systemPreset = new AudioPreset(defaultPreset.Name);
                systemPreset.PresetType = -1;
                systemPreset.AudioInputType = (int)m_AudioInput;
                LoadStatusToPreset(systemPreset);
                m_AudioPresets.Presets.Add(systemPreset);
                m_AudioPresets.Save();
            }
        }

        /// <summary>
        /// Called before switching, so it first stores the tweaks of a default preset. A user
        /// preset has its input type adjusted for the selected output device and is reapplied only
        /// while m_bIsPresetChanged is true. A default preset remembers its index under its own
        /// device type, then is reset and its input sent. Both paths wrap their changes between
        /// SmoothingMode 1 and 0.
        /// </summary>
        private void PresetSelectionChanged(object item, bool saveLast = false)
        {
            try
            {
                SaveLastSelectedPreset();
                if (item != null)
                {
                    SetDeleteDisabled(item);
                    if (item.GetType() == typeof(AudioPreset))
                    {
                        AudioPreset preset = item as AudioPreset;
                        if (saveLast)
                        {
                            preset.SaveLastPreset(listLoadPreset.SelectedIndex);
                        }
                        AudioInputType inputType = (AudioInputType)preset.AudioInputType;
                        // update AI based on devices selection
                        object obj = listOutputDevice.SelectedItem;
                        if (obj != null)
                        {
                            inputType = AppHelper.SwitchHeadphonesHeadset(((AudioDevice)obj).Type, inputType);
                        }
                        if (m_bIsPresetChanged)
                        {
                            APIConnector.SetValue(APIValueType.SmoothingMode, 1d);
                            // An input type whose numeric value is 0 or less is not sent, and the
                            // preset values are applied with the current input.
                            if (inputType > 0)
                            {
                                SetAPIAudioInput(inputType);
                                SetAudioInput();
                            }
                            preset.OnSelectionChanged(true);
                            APIConnector.SetValue(APIValueType.SmoothingMode, 0d);
                        }
                    }
                    else if (item.GetType() == typeof(AudioDefaultPreset))
                    {
                        AudioDefaultPreset preset = item as AudioDefaultPreset;
                        AudioInputType inputType = preset.PresetType;
                        MaxxAudioDeviceType audioDeviceType = AppHelper.GetMaxxAudioDeviceType(inputType);
                        if (saveLast)
                        {
                            AudioPreset.SaveLastPreset(audioDeviceType, listLoadPreset.SelectedIndex);
                        }
                        APIConnector.SetValue(APIValueType.SmoothingMode, 1d);
                        LoadDefaultPresetValues(preset);
                        SetAPIAudioInput(inputType);
                        SetAudioInput();
                        APIConnector.SetValue(APIValueType.SmoothingMode, 0d);
                    }
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// The argument is unused. ResetPreset acts on the combo's current selection.
        /// </summary>
        private void LoadDefaultPresetValues(AudioDefaultPreset defaultPreset)
        {
            ResetPreset();
        }

        /// <summary>
        /// Writes the field directly, bypassing the AudioInput setter's change check and UI
        /// rebuild. Callers run SetAudioInput themselves.
        /// </summary>
        private void SetAPIAudioInput(AudioInputType inputType)
        {
            m_AudioInput = inputType;
            APIConnector.SetValue(APIValueType.AudioInput, m_AudioInput);
        }

        /// <summary>
        /// Delete is disabled whenever the effects are off. Otherwise it is enabled for user
        /// presets and disabled for default presets. A null or other item leaves it unchanged.
        /// </summary>
        private void SetDeleteDisabled(object preset)
        {
            if (!m_IsEnable)
            {
                cmdDelete.Disabled = true;
            }
            else
            {
                if (preset != null)
                {
                    if (preset.GetType() == typeof(AudioPreset))
                    {
                        cmdDelete.Disabled = false;
                    }
                    else if (preset.GetType() == typeof(AudioDefaultPreset))
                    {
                        cmdDelete.Disabled = true;
                    }
                }
            }
        }
#endregion // Load Presets

        /// <summary>
        /// Copies the current support and MaxxSense state into the advanced view each time before
        /// showing it.
        /// </summary>
        private void ShowAdvanced()
        {
            try
            {
                audioAdvanced.MaxxSenseDisabled = m_MaxxSenseDisabled;
                audioAdvanced.BatterySupported = BatterySupported;
                audioAdvanced.JackSenseSupported = JackSenseSupported;
                audioAdvanced.Visibility = Visibility.Visible;
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// While the status bar disable mode is on, only disabling is applied. Power stays
        /// clickable in battery save mode, so pressing it shows the message. When enabling, the
        /// effects follow the power button: for example, disable false with power off still calls
        /// DisableEffects(true).
        /// </summary>
        private void AudioDisable(bool disable)
        {
            try
            {
                var dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    if (!m_StatusBarDisableMode || disable)
                    {
                        cmdPower.Disabled = disable && !IsBatterySaveModeActive();
                        if (!disable)
                        {
                            disable = !cmdPower.Value;
                        }
                        DisableEffects(disable);
                    }
                }
                else
                {
                    dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            AudioDisable(disable);
                        }));
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Sets all three MaxxSense messages on every call, so the previous state's message is
        /// cleared. MaxxSenseDisabled shows no message and only records the flag for the advanced
        /// view. Each SetStatusBar call also runs AudioDisable.
        /// </summary>
        private void SetMaxxSenseState(MaxxSenseState state)
        {
            try
            {
                var dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    m_MaxxSenseDisabled = false;
                    bool showVOIPPreset = false;
                    bool showUGCPreset = false;
                    bool showSkypeCallActive = false;
                    switch (state)
                    {
                        case MaxxSenseState.MaxxSenseDisabled:
                            m_MaxxSenseDisabled = true;
                            break;
                        case MaxxSenseState.Voip:
                            showVOIPPreset = true;
                            break;
                        case MaxxSenseState.UGC:
                            showUGCPreset = true;
                            break;
                        case MaxxSenseState.LyncSkypeCallActive:
                            showSkypeCallActive = true;
                            break;
                    }
                    SetStatusBar(StatusBar.StatusBarType.VoIPPresetLoaded, showVOIPPreset);
                    SetStatusBar(StatusBar.StatusBarType.UGCPresetLoaded, showUGCPreset);
                    SetStatusBar(StatusBar.StatusBarType.SkypeCallActive, showSkypeCallActive);
                }
                else
                {
                    dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            SetMaxxSenseState(state);
                        }));
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Resets the disable mode, lets StatusBar.SetStatusBar update the shared flags and return
        /// the text and disable mode, then applies that mode through AudioDisable.
        /// </summary>
        private void SetStatusBar(StatusBar.StatusBarType type, bool show = false)
        {
            try
            {
                m_StatusBarDisableMode = false;
                var dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    StatusBar.StatusBarValues res = StatusBar.SetStatusBar(m_StatusBarState, type, show);
                    m_StatusBarDisableMode = res.DisableMode;
                    lblStatusBar.Text = res.StatusText;
                }
                else
                {
                    // Dispatcher.Invoke is synchronous, so when it returns, m_StatusBarDisableMode
                    // holds the inner call's result and the AudioDisable below repeats it.
                    dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        { 
                            SetStatusBar(type, show);
                        }));
                }
                AudioDisable(m_StatusBarDisableMode);
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Passes the shared flags and the label to StatusBar, which shows the message temporarily.
        /// </summary>
        private void ShowTempStatusBar(StatusBar.StatusBarType type)
        {
            try
            {
                StatusBar.ShowTempStatusBar(m_StatusBarState, type, lblStatusBar);
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Maps the channel type to an image name and adds "_disabled" when the effects are off.
        /// For example, 5.1 with effects off loads surround_51_disabled.png. Any other channel type
        /// clears the image.
        /// </summary>
        private void SetSurroundImage()
        {
            try
            {
                var dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    string strImageName = "";
                    switch (SurroundChannels)
                    {
                        case SurroundAudioChannelsType.SurroundAudioChannel_Surround:
                            strImageName = "surround_4";
                            break;
                        case SurroundAudioChannelsType.SurroundAudioChannel_Surround51:
                            strImageName = "surround_51";
                            break;
                        case SurroundAudioChannelsType.SurroundAudioChannel_Surround71:
                            strImageName = "surround_71";
                            break;
                    }
                    if (!string.IsNullOrEmpty(strImageName))
                    {
                        if (!m_IsEnable)
                        {
                            strImageName += "_disabled";
                        }
                        // The relative pack path resolves to an image resource inside the AlriNo
                        // assembly.
                        BitmapImage bitImage = new BitmapImage(new Uri(@"/AlriNo;component\Images\Audio\" + strImageName + ".png", UriKind.Relative));
                        imgSurround.Source = bitImage;
                    }
                    else
                    {
                        imgSurround.Source = null;
                    }
                }
                else
                {
                    dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(
                        delegate ()
                        {
                            SetSurroundImage();
                        }));
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Clicking a disabled RNoise or Revive button briefly shows the NX message that explains
        /// why.
        /// </summary>
        private void ReduceNoiseReviveDisable_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if ((sender is ToggleButton) && ((sender as ToggleButton).Disabled))
            {
                ShowTempStatusBar(StatusBar.StatusBarType.ReduceNoiseReviveDisableByNx);
            }
        }

        /// <summary>
        /// For example, the same input with the combo at index 2 while the remembered index for its
        /// device type is 4 counts as a change, so the UI is rebuilt.
        /// </summary>
        private bool IsAudioInputChanged(AudioInputType audioInput)
        {
            bool isChanged = false;

            int lastPreset = AudioPreset.GetLastPreset(AudioPresets.GetSavedPresetsDeviceType(audioInput));
            // AudioInputType list and Preset list must be the same to see a change
            // or we have to make single combobox which display presets of AI according to device type
            if (audioInput != m_AudioInput || lastPreset != listLoadPreset.SelectedIndex)
            {
                isChanged = true;
            }
            return isChanged;
        }


        /// <summary>
        /// Choosing a named genre sends each band value and updates its slider. Choosing the custom
        /// genre changes nothing.
        /// </summary>
        private void listLoadEQPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                GenreEQ selectedEQProfile = (sender as ComboBox).SelectedItem as GenreEQ;
                if (selectedEQProfile != null && selectedEQProfile.Name != EQProfilePresets.CustomPresetKey)
                {
                    foreach (KeyValuePair<APIValueType, int> kvPair in selectedEQProfile.EQVals)
                    {
                        APIConnector.SetAPIValueAndUpdateGUIControl(kvPair.Key, kvPair.Value);
                    }
                }
            }
        }
    }
}
