/*
 * Lets the user choose which kind of device is plugged into one audio jack and which preset it
 * uses, and sends that choice to the audio engine when the window is closed with its close
 * buttons. On load the window connects through APIConnector and removes the device rows the jack's
 * device bits do not allow. It then fills the headphone and speaker combo boxes from AudioPresets.
 * SetAPIValue, the entry point for reported AudioInput values, reloads the presets and selects the
 * row that matches the reported input. Clicks in the device list, radio buttons and combo boxes
 * only record a pending choice in m_ValueParms, which OnClose compares with the engine's current
 * input before sending. The flags m_bIsWindowLoadComplete and m_ListDevicesChangedByUser keep
 * selections made by the code from being treated as the user's.
 */
namespace AlriNo {
    using Microsoft.Win32;
    
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Threading;

    public partial class JackWindowDO : Window, IWavesControlAPIValue {
        double m_Resolution = 1;
        AudioPresets m_AudioPresets;

        public double Resolution {
            get {
                return m_Resolution;
            }

            set {
                m_Resolution = value;
            }
        }

        /// <summary>
        /// True while selection changes in listDevices are treated as the user's. Code that selects
        /// a row itself clears it first, and OnDevicesSelectionChanged or SetComboBoxSelectedIndex
        /// sets it back to true.
        /// </summary>
        bool m_ListDevicesChangedByUser = true;
        /// <summary>
        /// Stays -1 when the parameterless constructor is used. It is written to the engine as
        /// APIValueType.JackIndex before any per-jack value is read.
        /// </summary>
        int m_JackIndex = -1;

        /// <summary>
        /// The input last reported through SetAPIValue, or InternalSpeakers when the jack was never
        /// changed by the user. IsAudioInputChanged compares against it, and GetAPIValue returns
        /// it.
        /// </summary>
        AudioInputType m_AudioInput;
        /// <summary>
        /// Holds the pending choice (input, system-preset flag, list index, device type). IsChanged
        /// marks it as not yet sent, and OnClose reads it.
        /// </summary>
        ValueParms m_ValueParms = new ValueParms();

        /// Indicates whether load of window is completed.
        bool m_bIsWindowLoadComplete = false;

        /// Indicates one of the jack device types is supported.
        uint m_JackDevices = 0;

        /// <summary>
        /// True means nothing is waiting to be sent. Only ApplyChange clears it, so OnClose sends a
        /// choice only after a close button was used.
        /// </summary>
        bool m_AudioInputSendOut = true;
        /// <summary>
        /// Height of one device row, measured once; 0 means it has not been measured yet.
        /// </summary>
        private double m_DeviceItemHeight = 0;
        /// <summary>
        /// Makes ApplyChange run once, even if both close buttons or repeated clicks reach it.
        /// </summary>
        private bool m_IsClosedBtnClicked = false;
        /// <summary>
        /// Set by any user pick in a preset combo box and passed to JackCommon.SendLastAudioInput
        /// on close.
        /// </summary>
        private bool m_IsPresetChanged = false;

        /// <summary>
        /// Indicating whether using normal mode without the optimizer 
        /// </summary>
        public bool IsNormalMode
        {
            get
            {
                // Normal mode is the answer when the key or the HeadlessMode value is missing,
                // because strValue keeps "false".
                string strValue = "false";//Normal Mode by default

                using (RegistryKey torritixOptimizerkey = Registry.LocalMachine.OpenSubKey("Software\\Torritix\\TorritixOptimizer\\ConfigPolicy"))
                {
                    if (torritixOptimizerkey != null)
                    {
                        object valueHeadlessMode = torritixOptimizerkey.GetValue("HeadlessMode");
                        if (valueHeadlessMode != null)
                        {
                            strValue = valueHeadlessMode.ToString();
                        }
                    }
                }
                // The stored value is compared case-insensitively, so "FALSE" gives true (normal
                // mode), while "true", "1" or any other text gives false.
                return strValue.Equals("false", StringComparison.InvariantCultureIgnoreCase);
            }
        }


        /// <summary>
        /// Construct
        /// </summary>
        public JackWindowDO() {
            // DataContext is set before InitializeComponent, so bindings created while the markup
            // loads already find this window.
            DataContext = this;
            InitializeComponent();
        }

        /// <summary>
        /// Construct
        /// </summary>
        /// <param name="jackIndex">Index used to access individual jack parameters.</param>
        /// <param name="jackDevices">Supported jack device types</param>
        public JackWindowDO(int jackIndex, uint jackDevices) {
            DataContext = this;
            InitializeComponent();
            m_JackIndex = jackIndex;
            m_JackDevices = jackDevices;
        }

        /// <summary>
        /// Initialize resouces
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            try {
                if (!APIConnector.IsInitialized) {
                    APIConnector.Initialize(false);
                }

                // The jack index has to be set before the per-jack values below are loaded,
                // because those values are read for the current jack index.
                APIConnector.SetValue(APIValueType.JackIndex, (double)m_JackIndex);
                // Unsupported rows are removed before the combo boxes are filled and the current
                // input is selected, so the selection only lands on rows that remain.
                ShowDeviceTypes();
                LoadPresets();
                APIConnector.LoadControlValueType(this, APIValueType.AudioInput);
                // LoadPresets raised m_bIsWindowLoadComplete before the input was loaded, so a
                // selection made during loading may have marked the choice as changed. Clearing
                // IsChanged here keeps such a selection from being sent on close.
                m_ValueParms.IsChanged = false;
                m_bIsWindowLoadComplete = true;
                UserNotification.GetUserNotification();

                this.Activate();
                listDevices.Focus();
            } catch (Exception ex) {
                AppHelper.ErrorHandler(ex, true);
                // Closing here runs OnClose while m_AudioInputSendOut is still true, so nothing is
                // sent and only the connector is uninitialized.
                this.Close();
            }
        }

        /// <summary>
        /// Show device types
        /// </summary>
        private void ShowDeviceTypes() {
            try {
                // A jack with no device bits keeps every row visible.
                if (0 != m_JackDevices) {
                    if (!JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTMinIn)) {
                        DTMicIn.Visibility = System.Windows.Visibility.Hidden;
                    }

                    if (!JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTLineIn)) {
                        DTLineIn.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // The external speakers row stays if either external speaker presets or the
                    // numbered speaker type are allowed, since both share listExternalSpeakers.
                    if (!JackCommon.IsExternalSpeakerType(m_JackDevices) && !JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTTorritixSpeakers)) {
                        DTExternalSpeakers.Visibility = System.Windows.Visibility.Hidden;
                    }

                    bool bIsHeadphone = JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTHeadphone);
                    bool bIsHeadset = JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTHeadset);

                    // With neither kind allowed the whole row goes. With only one kind allowed,
                    // the radio for the other kind and lblHeadset are hidden, leaving only the
                    // allowed radio.
                    if (!bIsHeadset && !bIsHeadphone) {
                        HeadphoneHeadset.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if (!bIsHeadphone) {
                        radioHeadphones.Visibility = System.Windows.Visibility.Hidden;
                        lblHeadset.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if (!bIsHeadset) {
                        radioHeadset.Visibility = System.Windows.Visibility.Hidden;
                        lblHeadset.Visibility = System.Windows.Visibility.Hidden;
                    }
                }

                // FixWindowHeight also runs when no bits were given; with nothing hidden it
                // removes no rows and the height is unchanged.
                FixWindowHeight();
            }
            catch (Exception ex) {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void FixWindowHeight()
        {
            int hiddenCount = 0;
            
            // The height is measured once, before any row is removed. A later call therefore still
            // divides by the original row count.
            if(m_DeviceItemHeight == 0 && listDevices.Items.Count > 0)
            {

                m_DeviceItemHeight = Math.Floor(listDevices.ActualHeight / listDevices.Items.Count);
            }
            
            // Rows are removed from the end so that removing one does not shift the indices still
            // to be checked.
            for(int i = (listDevices.Items.Count - 1); i >= 0; i--)
            {
                ListViewItem item = (listDevices.Items[i] as ListViewItem);
                if(item.Visibility == System.Windows.Visibility.Hidden)
                {
                    listDevices.Items.RemoveAt(i);
                    hiddenCount++;
                }
            }

            // For example, a 200-unit list with 4 rows gives a row height of 50; if 2 rows were
            // hidden, both the list and the window shrink by 100.
            double allBlank = m_DeviceItemHeight * hiddenCount;


            listDevices.Height -= allBlank;
            this.Height -= allBlank;
        }

        /// <summary>
        /// Set selected device item
        /// </summary>
        private void SetSelectedDevice(AudioInputType audioInput) {
            try {
                Dispatcher dispatcher = Dispatcher;
                // On a non-UI thread the method re-runs itself through Dispatcher.Invoke, because
                // it reads and changes controls.
                if (dispatcher.CheckAccess()) {
                    ListViewItem setItem = null;
                    int headphoneIndex = -1;
                    int headsetIndex = -1;
                    int speakerIndex = -1;

                    // Both radios are cleared first, so at most the radio for the new input ends
                    // up checked.
                    radioHeadphones.IsChecked = false;
                    radioHeadset.IsChecked = false;

                    switch (audioInput) {
                        case AudioInputType.ExternalMic:
                            if (System.Windows.Visibility.Hidden != DTMicIn.Visibility) {
                                setItem = JackCommon.GetListViewItemByName(listDevices, DTMicIn.Name);
                            }

                            break;
                        case AudioInputType.LineIn:
                            if (System.Windows.Visibility.Hidden != DTLineIn.Visibility) {
                                setItem = JackCommon.GetListViewItemByName(listDevices, DTLineIn.Name);
                            }

                            break;
                        case AudioInputType.HeadphonesSmall:
                            headphoneIndex = 0;
                            break;
                        case AudioInputType.HeadphonesMedium:
                            headphoneIndex = 1;
                            break;
                        case AudioInputType.HeadphonesLarge:
                            headphoneIndex = 2;
                            break;
                        case AudioInputType.HeadsetSmall:
                            headsetIndex = 0;
                            break;
                        case AudioInputType.HeadsetMedium:
                            headsetIndex = 1;
                            break;
                        case AudioInputType.HeadsetLarge:
                            headsetIndex = 2;
                            break;
                        case AudioInputType.ExternalSpkrsSmall:
                            speakerIndex = 0;
                            break;
                        case AudioInputType.ExternalSpkrsMedium:
                            speakerIndex = 1;
                            break;
                        case AudioInputType.ExternalSpkrsLarge:
                            speakerIndex = 2;
                            break;
                        // InternalSpeakers, like any input outside the cases below, leaves setItem
                        // null, so the device list ends with no row selected.
                        case AudioInputType.InternalSpeakers:
                            break;
                        default:
                            if (audioInput >= AudioInputType.TorritixSpeakers1 && audioInput <= AudioInputType.TorritixSpeakers20) {
                                setItem = JackCommon.GetListViewItemByName(listDevices, DTExternalSpeakers.Name);
                                // The offset from the first numbered speaker input gives the combo
                                // box position; for example, the third numbered input gives 2.
                                speakerIndex = audioInput - AudioInputType.TorritixSpeakers1;
                                if (JackCommon.IsExternalSpeakerType(m_JackDevices) && !JackCommon.IsSupportSurroundDeviceType(m_JackDevices)) {
                                    // External speaker presets fill the first ExternalSpeakerCount
                                    // entries of the same combo box, so the numbered entries start
                                    // after them. If that count is 3, the third numbered input
                                    // lands at index 5.
                                    speakerIndex += AudioPresets.ExternalSpeakerCount;
                                }
                            }
                          
                            break;
                    }

                    // The headphone/headset row is selected only if it is visible. If it is
                    // visible but the needed radio is hidden, the row is selected with no radio
                    // checked.
                    if (headphoneIndex >= 0 || headsetIndex >= 0) {
                        if (HeadphoneHeadset.Visibility != System.Windows.Visibility.Hidden) {
                            setItem = JackCommon.GetListViewItemByName(listDevices, HeadphoneHeadset.Name);

                            if (headphoneIndex >= 0) {
                                if (System.Windows.Visibility.Hidden != radioHeadphones.Visibility) {
                                    m_ListDevicesChangedByUser = false;
                                    radioHeadphones.IsChecked = true;
                                }
                            }
                            else if (headsetIndex >= 0) {
                                if (System.Windows.Visibility.Hidden != radioHeadset.Visibility) {
                                    m_ListDevicesChangedByUser = false;
                                    radioHeadset.IsChecked = true;
                                }
                            }
                        }
                    }
                    else if (speakerIndex >= 0) {
                        if (System.Windows.Visibility.Hidden != DTExternalSpeakers.Visibility) {
                            listExternalSpeakers.SelectedIndex = speakerIndex;
                            setItem = JackCommon.GetListViewItemByName(listDevices, DTExternalSpeakers.Name);
                        }
                    }

                    // The flag is cleared just before the row is selected, so the SelectionChanged
                    // that follows does not record this as a user choice.
                    m_ListDevicesChangedByUser = false;
                    listDevices.SelectedItem = setItem;
                }
                else {
                    dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() => { SetSelectedDevice(audioInput); }));
                }

                // The flag is restored on both paths, including after the dispatcher call returns.
                m_ListDevicesChangedByUser = true;
            }
            catch (Exception ex) {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void LoadPresets()
        {
            try
            {
                // The flag stays low while the combo boxes are cleared and refilled, so their
                // SelectionChanged events are ignored.
                m_bIsWindowLoadComplete = false;
                if (m_AudioPresets == null)
                {
                    m_AudioPresets = new AudioPresets();
                }

                m_AudioPresets.Load();
                // listHeadphones serves both headphones and headset; OnDevicesSelectionChanged
                // tells them apart by the checked radio.
                LoadComboBox(MaxxAudioDeviceType.AudioDevice_Headphones, listHeadphones, AudioPresets.Medium, true);

                // External speaker presets are loaded first, clearing the combo box, and the
                // numbered speaker presets are then appended after them.
                if (JackCommon.IsExternalSpeakerType(m_JackDevices) && !JackCommon.IsSupportSurroundDeviceType(m_JackDevices))
                {
                    LoadComboBox(MaxxAudioDeviceType.AudioDevice_ExternalSpkrs, listExternalSpeakers, AudioPresets.Medium, true);
                }

                // The numbered presets clear the box only when ExternalSpeakerCount is 0. In that
                // case nothing was loaded before them, and their indices start at 0.
                LoadComboBox(MaxxAudioDeviceType.AudioDevice_TorritixSpkrs, listExternalSpeakers, AudioPresets.ExternalSpeakerCount, (AudioPresets.ExternalSpeakerCount == 0));
                m_bIsWindowLoadComplete = true;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void LoadComboBox(MaxxAudioDeviceType deviceType, ComboBox comboBox, int defaultIndex, bool clearComboBox)
        {
            // When numbered speaker presets are appended and the last external preset differs from
            // the last numbered preset, the selection is left as the external speaker load set it.
            // Otherwise the saved index is applied, falling back to defaultIndex if it did not
            // select anything.
            int savedIndex = m_AudioPresets.LoadComboBox(deviceType, comboBox, clearComboBox);
            // Determine whether set selected index of combo box for internal speakers
            if ((deviceType != MaxxAudioDeviceType.AudioDevice_TorritixSpkrs)
                || clearComboBox
                || RegProperties.AudioLastExternalSpkrsPreset == RegProperties.AudioLastTorritixSpeakersPreset)
            {
                SetComboBoxSelectedIndex(comboBox, savedIndex);
                if (comboBox.SelectedIndex < 0)
                {
                    SetComboBoxSelectedIndex(comboBox, defaultIndex);
                }
            }
        }

        private void SetComboBoxSelectedIndex(ComboBox comboBox, int index)
        {
            // An index of -1, or one past the last item, is ignored and leaves the current
            // selection as it was.
            if (index >= 0 && index < comboBox.Items.Count)
            {
                // Lowering the flag around the assignment keeps a resulting device list change
                // from being taken as the user's.
                m_ListDevicesChangedByUser = false;
                comboBox.SelectedIndex = index;
                m_ListDevicesChangedByUser = true;
            }
        }

        //GUI Events
        private void cmdWindowClose_Click(object sender, RoutedEventArgs e)
        {
            ApplyChange();
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            ApplyChange();
        }

        private void ApplyChange()
        {
            if (!m_IsClosedBtnClicked)
            {
                // Setting the flag before Close stops a second click from starting another close
                // while this one is in progress.
                m_IsClosedBtnClicked = true;
                // Clearing this flag is what makes OnClose send the pending choice.
                m_AudioInputSendOut = false;
                this.Close();
            }
        }

        /// <summary>
        /// when close window
        /// </summary>
        private void OnClose() {
            try {
                // Only a close through ApplyChange gets here; closing the window any other way
                // skips sending.
                if (!m_AudioInputSendOut) {
                    // Determine whether change the audio input
                    // or whether a choice is still pending, such as another preset of the same input
                    if (GetAudioInput() != m_ValueParms.Value || m_ValueParms.IsChanged) {
                        // The result decides m_AudioInputSendOut, which records whether the choice
                        // went out.
                        m_AudioInputSendOut = JackCommon.SendLastAudioInput(m_AudioInput, m_ValueParms, m_JackDevices, m_JackIndex, m_IsPresetChanged, false);
                    }
                    else {
                        m_AudioInputSendOut = true;
                    }

                    // Marking the jack as changed by the user makes later SetAPIValue calls show
                    // the reported input instead of forcing InternalSpeakers.
                    RegProperties.IsJackChangedByUser = 1;
                    double doNotShowJackSenseDlg = (bool)chkDoNotShowJackSenseDialog.IsChecked ? 1.0 : 0.0;
                    APIConnector.SetValue(APIValueType.DoNotShowJackSenseDialog, doNotShowJackSenseDlg);
                }
                // The connector is uninitialized on every close path, whether or not a choice was
                // sent.
                APIConnector.Uninitialize();
            } catch (Exception ex) {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// when close window by windows way
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e) {
            OnClose();
        }

        /// <summary>
        /// For dragging the window
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e) {
            // DragMove requires the left button to be pressed, so other buttons are ignored.
            if (MouseButton.Left == e.ChangedButton) {
                this.DragMove();
            }
        }

        private void PresetSelectionChanged(object item, MaxxAudioDeviceType deviceType)
        {
            // Only this flag is recorded here. The preset itself is read from the combo box later,
            // in OnDevicesSelectionChanged and on close.
            m_IsPresetChanged = true;
        }

        private void listHeadphones_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            OnSubListSelectionChanged(MaxxAudioDeviceType.AudioDevice_Headphones, e);
        }

        /// <summary>
        /// Bug-45770 Multiple Devices - Unable to switch Option preset - Headphone option to Headset and vice versa
        /// </summary>
        private void listHeadphones_GotFocus(object sender, RoutedEventArgs e) {
            if (m_bIsWindowLoadComplete) {
                // Ignored during loading. After loading, it hands the device list and the row that
                // contains this combo box to JackCommon.
                JackCommon.OnSubListGotFocus(listDevices, HeadphoneHeadset);
            }
        }

        private void listExternalSpeakers_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Numbered speaker entries share this combo box, so they also report the external
            // speakers device type here.
            OnSubListSelectionChanged(MaxxAudioDeviceType.AudioDevice_ExternalSpkrs, e);
        }

        /// <summary>
        /// Bug-45770 Multiple Devices - Unable to switch Option preset - Headphone option to Headset and vice versa
        /// </summary>
        private void listExternalSpeakers_GotFocus(object sender, RoutedEventArgs e) {
            if (m_bIsWindowLoadComplete) {
                JackCommon.OnSubListGotFocus(listDevices, DTExternalSpeakers);
            }
        }

        private void listDevices_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if (m_bIsWindowLoadComplete) {
                OnDevicesSelectionChanged();
            }
        }

        private void OnSubListSelectionChanged(MaxxAudioDeviceType deviceType, SelectionChangedEventArgs e) {

            try {
                // AddedItems is empty when the selection is cleared, and that case records
                // nothing.
                if (m_bIsWindowLoadComplete && e.AddedItems.Count > 0) {
                    System.Object item = e.AddedItems[0];
                    PresetSelectionChanged(item, deviceType);
                }
            }
            catch (Exception ex) {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void OnDevicesSelectionChanged() {
            try {
                ListViewItem listViewItem = listDevices.SelectedItem as ListViewItem;
                // A selection made by code, or an empty selection, records nothing. The flag is
                // set back to true afterwards either way.
                if ((listViewItem != null) && m_ListDevicesChangedByUser) {
                    MaxxAudioDeviceType? deviceType = null;

                    AudioInputType? processInputType = null;
                    int listIndex = -1;
                    object objPreset = null;
                    bool isSysPreset = false;
                    // Choosing the headphone/headset row with no radio checked checks headphones
                    // if that radio is visible, and headset otherwise. Any other row unchecks both
                    // radios.
                    if (listViewItem.Name.Equals(HeadphoneHeadset.Name)) {
                        if (radioHeadset.IsChecked != true && System.Windows.Visibility.Hidden != radioHeadphones.Visibility) {
                            radioHeadphones.IsChecked = true;
                        }
                        else if (radioHeadphones.IsChecked != true && System.Windows.Visibility.Hidden != radioHeadset.Visibility) {
                            radioHeadset.IsChecked = true;
                        }
                    }
                    else {
                        radioHeadphones.IsChecked = false;
                        radioHeadset.IsChecked = false;
                    }

                    // determine whether applying the preset
                    switch (listViewItem.Name) {
                        case "DTMicIn":
                            processInputType = AudioInputType.ExternalMic;
                            break;
                        case "DTLineIn":
                            processInputType = AudioInputType.LineIn;
                            break;
                        // Medium is only the starting input. A selected preset below may replace
                        // it.
                        case "HeadphoneHeadset":
                            {
                                objPreset = listHeadphones.SelectedItem;
                                listIndex = listHeadphones.SelectedIndex;

                                if (radioHeadphones.IsChecked == true) {
                                    deviceType = MaxxAudioDeviceType.AudioDevice_Headphones;
                                    processInputType = AudioInputType.HeadphonesMedium;
                                }
                                else if (radioHeadset.IsChecked == true) {
                                    deviceType = MaxxAudioDeviceType.AudioDevice_Headset;
                                    processInputType = AudioInputType.HeadsetMedium;
                                }
                            }
                            break;
                        case "DTExternalSpeakers":
                            {
                                objPreset = listExternalSpeakers.SelectedItem;
                                listIndex = listExternalSpeakers.SelectedIndex;
                                // Entries below ExternalSpeakerCount are external speaker presets.
                                // Later entries map to numbered speaker inputs; with a count of 3,
                                // index 4 gives the second numbered input.
                                if (listExternalSpeakers.SelectedIndex < AudioPresets.ExternalSpeakerCount) {
                                    deviceType = MaxxAudioDeviceType.AudioDevice_ExternalSpkrs;
                                    processInputType = AudioInputType.ExternalSpkrsMedium;
                                }
                                else {
                                    deviceType = MaxxAudioDeviceType.AudioDevice_TorritixSpkrs;
                                    processInputType = AudioInputType.TorritixSpeakers1 + listExternalSpeakers.SelectedIndex - AudioPresets.ExternalSpeakerCount;
                                }
                            }
                            break;
                    }

                    // The exact type is compared, so a subclass of either preset type keeps the
                    // input chosen above. A default preset supplies its own input and marks the
                    // choice as a system preset.
                    if (objPreset != null && typeof(AudioDefaultPreset) == objPreset.GetType()) {
                        AudioDefaultPreset audioDefaultPreset = objPreset as AudioDefaultPreset;
                        processInputType = audioDefaultPreset.PresetType;
                        isSysPreset = true;
                    }
                    else if (objPreset != null && typeof(AudioPreset) == objPreset.GetType()) {
                        AudioPreset audioPreset = objPreset as AudioPreset;
                        if (audioPreset.AudioInputType > 0) {
                            processInputType = (AudioInputType)audioPreset.AudioInputType;
                        }
                    }

                    // send out
                    if (processInputType != null) {
                        // Headset entries come from the shared headphone presets, so their input
                        // is converted to the matching headset input.
                        if(deviceType != null && (deviceType == MaxxAudioDeviceType.AudioDevice_Headset))
                        {
                            processInputType = AppHelper.SwitchHeadphonesHeadset((MaxxAudioDeviceType)deviceType, (AudioInputType)processInputType);
                        }
                        // This only records the choice; it is sent when the window is closed with
                        // a close button.
                        SetAudioInput((AudioInputType)processInputType, isSysPreset, listIndex, deviceType);
                    }
                }

                m_ListDevicesChangedByUser = true;
            }
            catch (Exception ex) {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private AudioInputType GetAudioInput() {
            // The jack index is written first so that the reported AudioInput belongs to this
            // window's jack.
            APIConnector.SetValue(APIValueType.JackIndex, (double)m_JackIndex);
            return (AudioInputType)(int)APIConnector.GetValue(APIValueType.AudioInput);
        }

        private void SetAudioInput(AudioInputType inputType, bool isSysPreset, int listIndex, MaxxAudioDeviceType? deviceType) {
            try {
                m_ValueParms.Value = inputType;
                m_ValueParms.IsSysPreset = isSysPreset;
                m_ValueParms.ListIndex = listIndex;
                m_ValueParms.DeviceType = deviceType;
                m_ValueParms.IsChanged = true;
            }
            catch (Exception ex) {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void Radio_Checked(object sender, RoutedEventArgs e) {
            if (m_bIsWindowLoadComplete) {
                var item = JackCommon.GetListViewItemByName(listDevices, HeadphoneHeadset.Name);
                var selListItem = listDevices.SelectedItem as ListViewItem;
                // If the headphone/headset row is not selected, selecting it raises the device
                // list's SelectionChanged, which does the work. If it is already selected, no such
                // event comes, so the update is called directly.
                if (null == selListItem || (null != selListItem && !selListItem.Name.Equals(HeadphoneHeadset.Name))) {
                    listDevices.SelectedItem = item;
                }
                else {
                    OnDevicesSelectionChanged();
                }
            }
        }

        /// <summary>
        /// Determine whether the audio input changed
        /// </summary>
        private bool IsAudioInputChanged(AudioInputType audioInput) {
            bool isChanged = false;
            // For headphone, headset and speaker types the saved last preset is compared with the
            // combo box selection. For other types listIndex equals lastPreset, so only the input
            // is compared. For example, the same input with a saved preset of 2 while the combo
            // box shows 1 counts as changed.
            MaxxAudioDeviceType deviceType = AudioPresets.GetSavedPresetsDeviceType(audioInput);
            int lastPreset = AudioPreset.GetLastPreset(deviceType);
            int listIndex = lastPreset;
            switch (deviceType) {
                case MaxxAudioDeviceType.AudioDevice_Headphones:
                case MaxxAudioDeviceType.AudioDevice_Headset:
                    listIndex = listHeadphones.SelectedIndex;
                    break;
                case MaxxAudioDeviceType.AudioDevice_ExternalSpkrs:
                case MaxxAudioDeviceType.AudioDevice_TorritixSpkrs:
                    listIndex = listExternalSpeakers.SelectedIndex;
                    break;
            }

            if (audioInput != m_AudioInput || lastPreset != listIndex) {
                isChanged = true;
            }

            return isChanged;
        }

        /// <summary>
        /// Provide a general way to set IAPIControl's APIValue.
        /// </summary>
        public void SetAPIValue(APIValueType type, object value) {
            // The engine may report from another thread; the combo boxes are read and reloaded
            // on the UI thread only.
            if (!Dispatcher.CheckAccess()) {
                // The method re-enters on the UI thread and returns, so the body below always runs
                // on the dispatcher thread.
                Dispatcher.Invoke(new Action(() => { SetAPIValue(type, value); }));
                return;
            }

            switch (type) {
                case APIValueType.AudioInput:
                    AudioInputType audioInput = (AudioInputType)APIConnector.ObjectToInt(value);
                    if (IsAudioInputChanged(audioInput)) {
                        // Until the user has changed the jack, the window shows InternalSpeakers,
                        // which selects no row.
                        m_AudioInput = ((RegProperties.IsJackChangedByUser) == 0) ? AudioInputType.InternalSpeakers : audioInput;
                        LoadPresets();
                        // LoadPresets raised the flag again; selecting the current input is no
                        // preset change of the user's, so the handlers stay inactive meanwhile.
                        m_bIsWindowLoadComplete = false;
                        SetSelectedDevice(m_AudioInput);
                        // SetSelectedDevice has returned by now, including when it ran through the
                        // dispatcher, so the handlers resume only after the selection is made.
                        m_bIsWindowLoadComplete = true;
                        if (-1 != listDevices.SelectedIndex) {
                            // Only when a row got selected is the reported input taken as the
                            // pending value, so OnClose can tell whether the user moved away from
                            // it.
                            m_ValueParms.Value = audioInput;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Provide a general way to get IAPIControl's APIValue.
        /// </summary>
        public object GetAPIValue(APIValueType type) {
            // Types other than AudioInput return a boxed 0.
            object retValue = 0;
            switch (type) {
                case APIValueType.AudioInput:
                    retValue = m_AudioInput;
                    break;
            }
            return retValue;
        }
    };  // End of class
};  // End of namespace
