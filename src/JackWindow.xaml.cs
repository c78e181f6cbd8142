/*
 * Shows which device types one audio jack supports, lets the user pick one of them and a preset
 * for it, and passes the chosen audio input to the audio engine through APIConnector. The
 * constructors scale the layout for the screen DPI. Window_Loaded then binds the connector to this
 * jack, hides unsupported rows, fills the preset combo boxes, loads the current input and starts a
 * half-second timer. User choices are stored in m_ValueParms by OnDevicesSelectionChanged, and the
 * timer tick or OnClose sends them on. Two flags, m_bIsWindowLoadComplete and
 * m_ListDevicesChangedByUser, keep selections made by the code itself from being recorded as the
 * user's.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AlriNo
{
    /// <summary>
    /// Interaction logic for JackWindow.xaml
    /// </summary>
    public partial class JackWindow : Window, IWavesControlAPIValue
    {
        /// <summary>
        /// Created on the first LoadPresets call and reused on later reloads; its Load is run again
        /// each time.
        /// </summary>
        private AudioPresets m_AudioPresets = null;
        /// <summary>
        /// Last input reported through SetAPIValue. It is returned by GetAPIValue and handed to
        /// JackCommon.SendLastAudioInput with each send.
        /// </summary>
        private AudioInputType m_AudioInput = 0;
        /// <summary>
        /// DPI scale factor used by SetResolution and selectedItem_Initialized; stays 1.0 until
        /// SetResolution has run.
        /// </summary>
        private double m_Resolution = 1.0;
        /// <summary>
        /// False until Window_Loaded finishes and again whenever LoadPresets or SetAPIValue change
        /// selections in code; the selection, focus and radio handlers do nothing while it is
        /// false.
        /// </summary>
        private bool m_bIsWindowLoadComplete = false;
        /// <summary>
        /// Lowered around every selection set in code so OnDevicesSelectionChanged skips it;
        /// OnDevicesSelectionChanged and SetSelectedDevice raise it again when they finish.
        /// </summary>
        private bool m_ListDevicesChangedByUser = true;
        /// <summary>
        /// Device types of this jack, tested through JackCommon. A value of 0 skips all hiding in
        /// ShowDeviceTypes, so every row stays visible.
        /// </summary>
        private uint m_JackDevices = 0;
        /// <summary>
        /// Written to APIConnector as JackIndex before reads and writes, so they address this jack;
        /// -1 when the parameterless constructor is used.
        /// </summary>
        private int m_JackIndex = -1;
        /// <summary>
        /// The user's pending choice. IsChanged marks it as not yet handled, which the timer tick
        /// and OnClose both check.
        /// </summary>
        private ValueParms m_ValueParms = new ValueParms();
        private DispatcherTimer ValueChangedTimer;

        /// <summary>
        /// Average row height, measured once by FixWindowHeight and reused so that later calls do
        /// not measure rows that have already been collapsed.
        /// </summary>
        private double m_DeviceItemHeight = 0.0;
        /// <summary>
        /// Set by the first Close click so that further clicks do nothing while the window is
        /// closing.
        /// </summary>
        private bool m_IsClosedBtnClicked = false;
        /// <summary>
        /// Raised once any preset combo box changes after loading and not lowered again in this
        /// window; passed along with every send.
        /// </summary>
        private bool m_IsPresetChanged = false;
        /// <summary>
        /// Only cmdClose_Click lowers it, and timer ticks overwrite it with the result of
        /// SendLastAudioInput. OnClose makes its final send and saves the do-not-show flag only
        /// while it is false.
        /// </summary>
        private bool m_AudioInputSendOut = true;

        #region APIControl
        /// <summary>
        /// Setting this only stores the factor; sizes that were already scaled are not redone.
        /// </summary>
        public double Resolution
        {
            get { return m_Resolution; }
            set { m_Resolution = value; }
        }

        /// <summary>
        /// Only AudioInput values are handled; other value types are ignored.
        /// </summary>
        public void SetAPIValue(APIValueType type, object value)
        {
            if (type == APIValueType.AudioInput)
            {
                // The engine may report from another thread; the combo boxes below are read and
                // reloaded on the UI thread only.
                if (!Dispatcher.CheckAccess())
                {
                    Dispatcher.Invoke(new Action(delegate() { SetAPIValue(type, value); }));
                    return;
                }

                // The boxed value is turned into an int through APIConnector before the cast, so
                // any boxed numeric type the connector accepts can be passed.
                AudioInputType audioInput = (AudioInputType)APIConnector.ObjectToInt(value);
                // The reload runs only when the input differs from the stored one or the saved
                // last preset no longer matches the combo box selection, so repeated reports of
                // the same state leave the user's current selection alone.
                if (IsAudioInputChanged(audioInput))
                {
                    m_AudioInput = audioInput;
                    LoadPresets();
                    // LoadPresets raised the flag again, so it is lowered while the current input
                    // is selected: that selection is no preset change of the user's.
                    m_bIsWindowLoadComplete = false;
                    SetSelectedDevice(audioInput);
                    m_bIsWindowLoadComplete = true;
                    // Value is updated without raising IsChanged, so an input that the engine
                    // itself reported is not sent back by the timer; when no row matches, such as
                    // InternalSpeakers, the pending value is left alone.
                    if (listDevices.SelectedIndex != -1)
                    {
                        m_ValueParms.Value = audioInput;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the boxed m_AudioInput for AudioInput and a boxed int 0 for any other type.
        /// </summary>
        public object GetAPIValue(APIValueType type)
        {
            object value = 0;

            if (type == APIValueType.AudioInput)
            {
                value = m_AudioInput;
            }

            return value;
        }

        /// <summary>
        /// Leaves the jack index at -1 and the device set at 0, so ShowDeviceTypes keeps every row
        /// visible.
        /// </summary>
        public JackWindow()
        {
            InitializeComponent();
            SetResolution();
        }

        /// <summary>
        /// The jack index and device set are stored before the window loads, because Window_Loaded
        /// and ShowDeviceTypes read them.
        /// </summary>
        public JackWindow(int jackIndex, uint jackDevices)
        {
            InitializeComponent();

            m_JackIndex = jackIndex;
            m_JackDevices = jackDevices;
            SetResolution();
        }

        #endregion

        #region Form Events

        /// <summary>
        /// Order matters: the jack index is written before any read, rows are hidden before presets
        /// load because SetSelectedDevice checks row visibility, and the handlers are enabled only
        /// afterwards. If anything throws, the error is reported and the window closes, which still
        /// runs OnClose.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!APIConnector.IsInitialized)
                {
                    APIConnector.Initialize(false);
                }

                APIConnector.SetValue(APIValueType.JackIndex, (double)m_JackIndex);
                ShowDeviceTypes();
                LoadPresets();

                //Load audio input 
                APIConnector.LoadControlValueType(this, APIValueType.AudioInput);
                // Loading the current input may leave a pending value behind, so IsChanged is
                // cleared here; otherwise the first timer tick would send the loaded input back as
                // though the user had chosen it.
                m_ValueParms.IsChanged = false;

                // From here on, selection and radio events count as user actions, and the timer
                // then starts sending them.
                m_bIsWindowLoadComplete = true;

                StartValueChangedTimer();

                UserNotification.GetUserNotification();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
                this.Close();
            }
        }

        /// <summary>
        /// Runs from both constructors after InitializeComponent, so the XAML sizes are in place.
        /// For example, at a factor of 1.5 a window 300 units high becomes 450.
        /// </summary>
        private void SetResolution()
        {
            try
            {
                m_Resolution = AppHelper.GetResolutionByDpi();
                Width *= m_Resolution;
                Height *= m_Resolution;

                AppHelper.SetResolution(pnlCont, m_Resolution, true);
                AppHelper.SetResolution(MovePanel, m_Resolution, false);
                AppHelper.SetResolution(pnlDoNotShowJackSenseDialog, m_Resolution, false);
                AppHelper.SetResolution(pnlClose, m_Resolution, false);

                AppHelper.SetControlResolution(lblHeadset, m_Resolution);
                AppHelper.SetControlResolution(cmdClose, m_Resolution);

                //adjust item size
                foreach (object item in listDevices.Items)
                {
                    AppHelper.SetGridColumnsResolution(item as ListViewItem, m_Resolution);
                }

                // Only the Height, FontSize and Padding setters of the row style are scaled, and
                // each side of Padding is scaled separately: 4,2,4,2 at 1.25 becomes 5,2.5,5,2.5.
                // Other setters keep their values.
                foreach (SetterBase setter in listDevices.ItemContainerStyle.Setters)
                {
                    Setter setterD = setter as Setter;
                    switch (setterD.Property.Name)
                    {
                        case "Height":
                            setterD.Value = (double)setterD.Value * m_Resolution;
                            break;
                        case "FontSize":
                            setterD.Value = (double)setterD.Value * m_Resolution;
                            break;
                        case "Padding":
                            Thickness th = (Thickness)setterD.Value;
                            setterD.Value = new Thickness(th.Left * m_Resolution, th.Top * m_Resolution, th.Right * m_Resolution, th.Bottom * m_Resolution);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        #endregion

        /// <summary>
        /// Hides each row whose device type JackCommon does not find in m_JackDevices. When the set
        /// is 0, every row stays visible.
        /// </summary>
        private void ShowDeviceTypes()
        {
            try
            {
                if (m_JackDevices != 0)
                {
                    if (!JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTMinIn))
                    {
                        DTMicIn.Visibility = System.Windows.Visibility.Hidden;
                    }

                    if (!JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTLineIn))
                    {
                        DTLineIn.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // The external speaker and surround rows are never both shown. When the jack
                    // has neither external nor Torritix speakers, both rows are hidden; when it
                    // supports surround, only the surround row stays; otherwise only the external
                    // row stays.
                    if (!JackCommon.IsExternalSpeakerType(m_JackDevices)
                        && !JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTTorritixSpeakers))
                    {
                        DTExternalSpeakers.Visibility = System.Windows.Visibility.Hidden;
                        DTSurroundSpeakers.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if (JackCommon.IsSupportSurroundDeviceType(m_JackDevices))
                    {
                        DTExternalSpeakers.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else
                    {
                        DTSurroundSpeakers.Visibility = System.Windows.Visibility.Hidden;
                    }

                    if (!JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTSurroundSpeakersLFE))
                    {
                        DTSurroundLFECenter.Visibility = System.Windows.Visibility.Hidden;
                    }

                    if (!JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTSurroundSpeakersRear))
                    {
                        DTSurroundRear.Visibility = System.Windows.Visibility.Hidden;
                    }

                    if (!JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTSurroundSpeakersSide))
                    {
                        DTSurroundSides.Visibility = System.Windows.Visibility.Hidden;
                    }

                    // With only one of headphone and headset present, the shared row stays, while
                    // the radio for the missing kind and lblHeadset are hidden.
                    bool hpDevice = JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTHeadphone);
                    bool hsDevice = JackCommon.IsDeviceType(m_JackDevices, JackSenseDeviceType.DTHeadset);
                    if (!hsDevice && !hpDevice)
                    {
                        HeadphoneHeadset.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if (!hpDevice)
                    {
                        radioHeadphones.Visibility = System.Windows.Visibility.Hidden;
                        lblHeadset.Visibility = System.Windows.Visibility.Hidden;
                    }
                    else if (!hsDevice)
                    {
                        radioHeadset.Visibility = System.Windows.Visibility.Hidden;
                        lblHeadset.Visibility = System.Windows.Visibility.Hidden;
                    }
                }

                // Runs whether or not any row was hidden, so the window height always follows the
                // rows that are still visible.
                FixWindowHeight();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Maps an audio input back to its device row and, where the row has one, to a position in
        /// its preset combo box. Calls made off the UI thread are forwarded to the dispatcher.
        /// </summary>
        private void SetSelectedDevice(AudioInputType audioInput)
        {
            Dispatcher dp = this.Dispatcher; //this - Window
            try
            {
                if (dp.CheckAccess())
                {
                    ListViewItem lviDevice = null;
                    int indexHeadphone = -1, indexHeadset = -1, indexExternl = -1, indexSurround = -1;
                    radioHeadphones.IsChecked = false;
                    radioHeadset.IsChecked = false;

                    // The mic and line-in rows are chosen only while they are visible.
                    // InternalSpeakers, and any input not listed, leave lviDevice null, which
                    // clears the row selection at the end.
                    switch (audioInput)
                    {
                        case AudioInputType.ExternalMic:
                            if (DTMicIn.Visibility != System.Windows.Visibility.Hidden)
                            {
                                lviDevice = JackCommon.GetListViewItemByName(listDevices, DTMicIn.Name);
                            }
                            break;
                        case AudioInputType.LineIn:
                            if (DTLineIn.Visibility != System.Windows.Visibility.Hidden)
                            {
                                lviDevice = JackCommon.GetListViewItemByName(listDevices, DTLineIn.Name);
                            }
                            break;
                        case AudioInputType.HeadphonesSmall:
                            indexHeadphone = AudioPresets.Small;
                            break;
                        case AudioInputType.HeadphonesMedium:
                            indexHeadphone = AudioPresets.Medium;
                            break;
                        case AudioInputType.HeadphonesLarge:
                            indexHeadphone = AudioPresets.Large;
                            break;
                        case AudioInputType.HeadsetSmall:
                            indexHeadset = AudioPresets.Small;
                            break;
                        case AudioInputType.HeadsetMedium:
                            indexHeadset = AudioPresets.Medium;
                            break;
                        case AudioInputType.HeadsetLarge:
                            indexHeadset = AudioPresets.Large;
                            break;
                        case AudioInputType.ExternalSpkrsSmall:
                            indexExternl = AudioPresets.Small;
                            break;
                        case AudioInputType.ExternalSpkrsMedium:
                            indexExternl = AudioPresets.Medium;
                            break;
                        case AudioInputType.ExternalSpkrsLarge:
                            indexExternl = AudioPresets.Large;
                            break;
                        case AudioInputType.SurroundFrontSmall:
                            indexSurround = AudioPresets.Small;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundSpeakers.Name);
                            break;
                        case AudioInputType.SurroundFrontMedium:
                            indexSurround = AudioPresets.Medium;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundSpeakers.Name);
                            break;
                        case AudioInputType.SurroundFrontLarge:
                            indexSurround = AudioPresets.Large;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundSpeakers.Name);
                            break;
                        case AudioInputType.SurroundLFECenterSmall:
                            indexSurround = AudioPresets.Small;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundLFECenter.Name);
                            break;
                        case AudioInputType.SurroundLFECenterMedium:
                            indexSurround = AudioPresets.Medium;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundLFECenter.Name);
                            break;
                        case AudioInputType.SurroundLFECenterLarge:
                            indexSurround = AudioPresets.Large;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundLFECenter.Name);
                            break;
                        case AudioInputType.SurroundRearSmall:
                            indexSurround = AudioPresets.Small;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundRear.Name);
                            break;
                        case AudioInputType.SurroundRearMedium:
                            indexSurround = AudioPresets.Medium;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundRear.Name);
                            break;
                        case AudioInputType.SurroundRearLarge:
                            indexSurround = AudioPresets.Large;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundRear.Name);
                            break;
                        case AudioInputType.SurroundSidesSmall:
                            indexSurround = AudioPresets.Small;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundSides.Name);
                            break;
                        case AudioInputType.SurroundSidesMedium:
                            indexSurround = AudioPresets.Medium;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundSides.Name);
                            break;
                        case AudioInputType.SurroundSidesLarge:
                            indexSurround = AudioPresets.Large;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundSides.Name);
                            break;
                        case AudioInputType.InternalSpeakers:
                            break;
                        default:
                            if (audioInput >= AudioInputType.TorritixSpeakers1
                                && audioInput <= AudioInputType.TorritixSpeakers20)
                            {
                                lviDevice = JackCommon.GetListViewItemByName(listDevices, DTExternalSpeakers.Name);
                                // The offset from the first Torritix input becomes the combo
                                // index. For a jack with external speakers and no surround
                                // support, LoadPresets puts the external presets first, so the
                                // index moves past them: with ExternalSpeakerCount set to 3, for
                                // example, TorritixSpeakers1 + 2 becomes index 5.
                                indexExternl = audioInput - AudioInputType.TorritixSpeakers1;
                                if (JackCommon.IsExternalSpeakerType(m_JackDevices) && !JackCommon.IsSupportSurroundDeviceType(m_JackDevices))
                                {
                                    indexExternl += AudioPresets.ExternalSpeakerCount;
                                }
                            }
                            break;
                    }

                    // The headphone/headset row is selected only while it is visible. The matching
                    // radio is checked only if it is visible, and the flag is lowered first so the
                    // check is not recorded as a user choice.
                    if (indexHeadphone >= 0 || indexHeadset >= 0)
                    {
                        if (HeadphoneHeadset.Visibility != System.Windows.Visibility.Hidden)
                        {
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, HeadphoneHeadset.Name);

                            if (indexHeadphone >= 0)
                            {
                                if (radioHeadphones.Visibility != System.Windows.Visibility.Hidden)
                                {
                                    m_ListDevicesChangedByUser = false;
                                    radioHeadphones.IsChecked = true;
                                }
                            }
                            else if (indexHeadset >= 0)
                            {
                                if (radioHeadset.Visibility != System.Windows.Visibility.Hidden)
                                {
                                    m_ListDevicesChangedByUser = false;
                                    radioHeadset.IsChecked = true;
                                }
                            }
                        }
                    }
                    else if (indexExternl >= 0)
                    {
                        if (DTExternalSpeakers.Visibility != System.Windows.Visibility.Hidden)
                        {
                            listExternalSpeakers.SelectedIndex = indexExternl;
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTExternalSpeakers.Name);
                        }
                        else if (indexExternl < listSurroundSpeakers.Items.Count)
                        {
                            indexSurround = indexExternl;
                            listSurroundSpeakers.SelectedIndex = indexSurround;
                            AudioPreset.SaveLastPreset(MaxxAudioDeviceType.AudioDevice_SurroundSpeakers, indexSurround);
                            lviDevice = JackCommon.GetListViewItemByName(listDevices, DTSurroundSpeakers.Name);
                            indexExternl = -1;
                        }
                    }

                    // The flag is lowered so that the SelectionChanged raised by this assignment
                    // does not record the selection as a user choice.
                    m_ListDevicesChangedByUser = false;
                    listDevices.SelectedItem = lviDevice;
                }
                else
                {
                    // Invoke is synchronous, so the nested call has finished before the flag is
                    // raised below.
                    dp.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(delegate()
                    {
                        SetSelectedDevice(audioInput);
                    }));
                }

                m_ListDevicesChangedByUser = true;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// The load flag stays lowered while the combo boxes are filled, so their SelectionChanged
        /// events are not taken as user choices.
        /// </summary>
        private void LoadPresets()
        {
            try
            {
                m_bIsWindowLoadComplete = false;
                if (m_AudioPresets == null)
                {
                    m_AudioPresets = new AudioPresets();
                }

                m_AudioPresets.Load();

                LoadComboBox(MaxxAudioDeviceType.AudioDevice_Headphones, listHeadphones, AudioPresets.Medium, true);

                // The plain external presets are loaded, replacing any earlier items, only for
                // jacks that have external speakers and no surround support.
                if (JackCommon.IsExternalSpeakerType(m_JackDevices) && !JackCommon.IsSupportSurroundDeviceType(m_JackDevices))
                {
                    LoadComboBox(MaxxAudioDeviceType.AudioDevice_ExternalSpkrs, listExternalSpeakers, AudioPresets.Medium, true);
                }

                // Torritix presets go into the same combo box. It is cleared first only when
                // ExternalSpeakerCount is 0; otherwise they are added after the external presets,
                // and the default index ExternalSpeakerCount points at the first Torritix entry.
                LoadComboBox(MaxxAudioDeviceType.AudioDevice_TorritixSpkrs, listExternalSpeakers,
                    AudioPresets.ExternalSpeakerCount, (AudioPresets.ExternalSpeakerCount == 0));

                LoadComboBox(MaxxAudioDeviceType.AudioDevice_SurroundSpeakers, listSurroundSpeakers, AudioPresets.Medium, true);

                m_bIsWindowLoadComplete = true;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void LoadComboBox(MaxxAudioDeviceType deviceType, ComboBox comboBox, int defaultIndex, bool clearComboBox)
        {
            // AudioPresets fills the combo box and returns the saved last preset. For a Torritix
            // load that adds to the list without clearing it, the selection made for the external
            // presets is kept unless the two saved last-preset values are equal.
            int lastPreset = m_AudioPresets.LoadComboBox(deviceType, comboBox, clearComboBox);
            //The speakers combobox is loaded twice (internal and external), which affects the judgement.
            if ((MaxxAudioDeviceType.AudioDevice_TorritixSpkrs != deviceType) || clearComboBox
                || RegProperties.AudioLastExternalSpkrsPreset == RegProperties.AudioLastTorritixSpeakersPreset)
            {
                SetComboBoxSelectedIndex(comboBox, lastPreset);

                // A saved preset that is out of range leaves no selection, and the default index
                // is used instead.
                if (comboBox.SelectedIndex < 0)
                {
                    SetComboBoxSelectedIndex(comboBox, defaultIndex);
                }
            }
        }

        /// <summary>
        /// Indexes outside the list are ignored: with three items, index 3 or -1 changes nothing.
        /// </summary>
        private void SetComboBoxSelectedIndex(ComboBox comboBox, int index)
        {
            if (index >= 0 && index < comboBox.Items.Count)
            {
                m_ListDevicesChangedByUser = false;
                comboBox.SelectedIndex = index;
                m_ListDevicesChangedByUser = true;
            }
        }

        /// <summary>
        /// Lowering the sent-out flag makes OnClose send any pending choice and save the
        /// do-not-show setting.
        /// </summary>
        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            if (!m_IsClosedBtnClicked)
            {
                m_IsClosedBtnClicked = true;

                //If user closed by manual, dispath write audio input operator.
                m_AudioInputSendOut = false;
                this.Close();
            }
        }

        /// <summary>
        /// The timer is stopped first, so no tick can send while the window closes or after it has
        /// closed.
        /// </summary>
        private void OnClose()
        {
            try
            {
                if (ValueChangedTimer != null)
                {
                    ValueChangedTimer.Stop();
                }

                if (!m_AudioInputSendOut)
                {
                    // The write is skipped when the service already reports the chosen input, and
                    // the choice is counted as sent.
                    // A choice still pending, such as another preset of the same input, is sent
                    // all the same.
                    if (GetAudioInput() != m_ValueParms.Value || m_ValueParms.IsChanged)
                    {
                        m_AudioInputSendOut = JackCommon.SendLastAudioInput(m_AudioInput, m_ValueParms, m_JackDevices, m_JackIndex, m_IsPresetChanged, true);
                    }
                    else
                    {
                        m_AudioInputSendOut = true;
                    }

                    // The checkbox value is written as 1.0 when checked and 0.0 otherwise.
                    double bShow = chkDoNotShowJackSenseDialog.Value ? 1.0f : 0.0f;
                    APIConnector.SetValue(APIValueType.DoNotShowJackSenseDialog, bShow);
                }

                // The connector is uninitialized on every close, whichever way the window was
                // closed.
                APIConnector.Uninitialize();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Every close path goes through here, including the Close call that Window_Loaded makes
        /// after an error.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            OnClose();
        }

        #region Header
        /// <summary>
        /// Lets the user move the window by dragging the header panel.
        /// </summary>
        private void MovePanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        #endregion

        #region Presets
        /// <summary>
        /// The item and device type are not used; only the fact that a preset selection changed is
        /// recorded.
        /// </summary>
        private void PresetSelectionChanged(object item, MaxxAudioDeviceType deviceType)
        {
            m_IsPresetChanged = true;
        }

        private void listHeadphones_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSubListSelectionChanged(MaxxAudioDeviceType.AudioDevice_Headphones, e);
        }

        private void listHeadphones_GotFocus(object sender, RoutedEventArgs e)
        {
            // Focus events while the window is still loading are ignored; afterwards JackCommon
            // gets the device list and the row that owns this combo box.
            if (m_bIsWindowLoadComplete)
            {
                JackCommon.OnSubListGotFocus(listDevices, HeadphoneHeadset);
            }
        }

        private void listExternalSpeakers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Torritix entries in this combo box are reported under the external speakers type
            // too; PresetSelectionChanged does not look at the type.
            OnSubListSelectionChanged(MaxxAudioDeviceType.AudioDevice_ExternalSpkrs, e);
        }

        private void listExternalSpeakers_GotFocus(object sender, RoutedEventArgs e)
        {
            if (m_bIsWindowLoadComplete)
            {
                JackCommon.OnSubListGotFocus(listDevices, DTExternalSpeakers);
            }
        }

        private void listSurroundSpeakers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSubListSelectionChanged(MaxxAudioDeviceType.AudioDevice_SurroundSpeakers, e);
        }

        private void listSurroundSpeakers_GotFocus(object sender, RoutedEventArgs e)
        {
            if (m_bIsWindowLoadComplete)
            {
                JackCommon.OnSubListGotFocus(listDevices, DTSurroundSpeakers);
            }
        }

        private void listDevices_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Ignored until the window has loaded and while LoadPresets or SetAPIValue are
            // changing selections.
            if (m_bIsWindowLoadComplete)
            {
                OnDevicesSelectionChanged();
            }
        }

        private void OnSubListSelectionChanged(MaxxAudioDeviceType deviceType, SelectionChangedEventArgs e)
        {
            try
            {
                // Events that only remove a selection carry no added item and are ignored. The
                // pending audio input itself is not changed here.
                if (m_bIsWindowLoadComplete && e.AddedItems.Count > 0)
                {
                    object item = e.AddedItems[0];

                    PresetSelectionChanged(item, deviceType);
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Turns the selected row, its radio and its combo box selection into an audio input, and
        /// stores it with SetAudioInput for the timer or OnClose to send. Selections made in code,
        /// which have the flag lowered, are skipped, and the flag is raised again at the end.
        /// </summary>
        private void OnDevicesSelectionChanged()
        {
            try
            {
                ListViewItem item = listDevices.SelectedItem as ListViewItem;
                if (item != null && m_ListDevicesChangedByUser)
                {
                    MaxxAudioDeviceType? deviceType = null;
                    AudioInputType? audioInput = null;
                    int listIndex = -1;
                    object subListItem = null;

                    // Choosing any other row clears both radios. Choosing the headphone/headset
                    // row with no radio checked checks headphones first if that radio is visible,
                    // and otherwise headset.
                    if (!item.Name.Equals(HeadphoneHeadset.Name))
                    {
                        radioHeadphones.IsChecked = false;
                        radioHeadset.IsChecked = false;
                    }
                    else
                    {
                        if (radioHeadset.IsChecked != true && radioHeadphones.Visibility != System.Windows.Visibility.Hidden)
                        {
                            radioHeadphones.IsChecked = true;
                        }
                        else if (radioHeadphones.IsChecked != true && radioHeadset.Visibility != System.Windows.Visibility.Hidden)
                        {
                            radioHeadset.IsChecked = true;
                        }
                    }

                    // Each row starts from the Medium input of its kind, and the combo box item
                    // selected for it can replace this below. The mic and line-in rows have no
                    // combo box, so their input is fixed.
                    switch (item.Name)
                    {
                        case "DTMicIn":
                            audioInput = AudioInputType.ExternalMic;
                            break;
                        case "DTLineIn":
                            audioInput = AudioInputType.LineIn;
                            break;
                        case "HeadphoneHeadset":
                            subListItem = listHeadphones.SelectedItem;
                            listIndex = listHeadphones.SelectedIndex;

                            if (radioHeadphones.IsChecked == true)
                            {
                                deviceType = MaxxAudioDeviceType.AudioDevice_Headphones;
                                audioInput = AudioInputType.HeadphonesMedium;
                            }
                            else if (radioHeadset.IsChecked == true)
                            {
                                deviceType = MaxxAudioDeviceType.AudioDevice_Headset;
                                audioInput = AudioInputType.HeadsetMedium;
                            }
                            break;
                        case "DTExternalSpeakers":
                            subListItem = listExternalSpeakers.SelectedItem;
                            listIndex = listExternalSpeakers.SelectedIndex;
                            // Combo box positions below ExternalSpeakerCount are plain external
                            // presets. Higher positions map to Torritix inputs, so
                            // ExternalSpeakerCount + 1 gives TorritixSpeakers1 + 1.
                            if (listExternalSpeakers.SelectedIndex < AudioPresets.ExternalSpeakerCount)
                            {
                                deviceType = MaxxAudioDeviceType.AudioDevice_ExternalSpkrs;
                                audioInput = AudioInputType.ExternalSpkrsMedium;
                            }
                            else
                            {
                                deviceType = MaxxAudioDeviceType.AudioDevice_TorritixSpkrs;
                                audioInput = AudioInputType.TorritixSpeakers1 + (listExternalSpeakers.SelectedIndex - AudioPresets.ExternalSpeakerCount);
                            }
                            break;
                        case "DTSurroundSpeakers":
                            subListItem = listSurroundSpeakers.SelectedItem;
                            listIndex = listSurroundSpeakers.SelectedIndex;

                            deviceType = MaxxAudioDeviceType.AudioDevice_SurroundSpeakers;
                            audioInput = AudioInputType.SurroundFrontMedium;

                            // All four surround rows share one combo box, so the selected item is
                            // rewritten for the row's own base input before it is read below.
                            subListItem = GetSurroundPresetItem(subListItem, AudioInputType.SurroundFrontSmall, listIndex);
                            break;
                        case "DTSurroundLFECenter":
                            subListItem = listSurroundSpeakers.SelectedItem;
                            listIndex = listSurroundSpeakers.SelectedIndex;

                            deviceType = MaxxAudioDeviceType.AudioDevice_SurroundSpeakers;
                            audioInput = AudioInputType.SurroundLFECenterMedium;

                            subListItem = GetSurroundPresetItem(subListItem, AudioInputType.SurroundLFECenterSmall, listIndex);
                            break;
                        case "DTSurroundRear":
                            subListItem = listSurroundSpeakers.SelectedItem;
                            listIndex = listSurroundSpeakers.SelectedIndex;

                            deviceType = MaxxAudioDeviceType.AudioDevice_SurroundSpeakers;
                            audioInput = AudioInputType.SurroundRearMedium;

                            subListItem = GetSurroundPresetItem(subListItem, AudioInputType.SurroundRearSmall, listIndex);
                            break;
                        case "DTSurroundSides":
                            subListItem = listSurroundSpeakers.SelectedItem;
                            listIndex = listSurroundSpeakers.SelectedIndex;

                            deviceType = MaxxAudioDeviceType.AudioDevice_SurroundSpeakers;
                            audioInput = AudioInputType.SurroundSidesMedium;

                            subListItem = GetSurroundPresetItem(subListItem, AudioInputType.SurroundSidesSmall, listIndex);
                            break;
                    }

                    // A built-in preset supplies its own input and is marked as a system preset. A
                    // user preset supplies its stored input only when that value is positive;
                    // otherwise the row's Medium default stays.
                    bool bSysPreset = false;
                    if (subListItem != null && subListItem.GetType() == typeof(AudioDefaultPreset))
                    {
                        AudioDefaultPreset defaultItem = subListItem as AudioDefaultPreset;
                        audioInput = defaultItem.PresetType;
                        bSysPreset = true;
                    }
                    else if (subListItem != null && subListItem.GetType() == typeof(AudioPreset))
                    {
                        AudioPreset userItem = subListItem as AudioPreset;
                        //if last time the media type is old ,set to new
                        if (userItem.AudioInputType > 0)
                        {
                            audioInput = (AudioInputType)userItem.AudioInputType;
                        }
                    }

                    // No input is set when the headphone/headset row has neither radio checked,
                    // and in that case nothing is stored.
                    if (audioInput.HasValue)
                    {
                        // For both radios the combo box item comes from listHeadphones, so with
                        // the headset type the input is passed through
                        // AppHelper.SwitchHeadphonesHeadset before it is stored.
                        if (deviceType.HasValue && deviceType.Value == MaxxAudioDeviceType.AudioDevice_Headset)
                        {
                            audioInput = AppHelper.SwitchHeadphonesHeadset(deviceType.Value, audioInput.Value);
                        }
                        SetAudioInput(audioInput.Value, bSysPreset, listIndex, deviceType);
                    }
                }

                m_ListDevicesChangedByUser = true;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// The jack index is written first so that the read applies to this window's jack. The
        /// double from GetValue is cast through int to the enum.
        /// </summary>
        private AudioInputType GetAudioInput()
        {
            APIConnector.SetValue(APIValueType.JackIndex, (double)m_JackIndex);
            return (AudioInputType)(int)APIConnector.GetValue(APIValueType.AudioInput);
        }

        /// <summary>
        /// Only stores the choice and raises IsChanged; the next timer tick, or OnClose, sends it.
        /// </summary>
        private void SetAudioInput(AudioInputType inputType, bool isSysPreset, int listIndex, MaxxAudioDeviceType? deviceType)
        {
            try
            {
                m_ValueParms.Value = inputType;
                m_ValueParms.IsSysPreset = isSysPreset;
                m_ValueParms.ListIndex = listIndex;
                m_ValueParms.DeviceType = deviceType;
                m_ValueParms.IsChanged = true;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void Radio_Checked(object sender, RoutedEventArgs e)
        {
            // If the headphone/headset row is not yet selected, selecting it raises
            // listDevices_SelectionChanged, which stores the choice. If it is already selected,
            // that event will not fire again, so the choice is stored directly.
            if (m_bIsWindowLoadComplete)
            {
                ListViewItem lviHP_HS = JackCommon.GetListViewItemByName(listDevices, HeadphoneHeadset.Name);
                ListViewItem item = listDevices.SelectedItem as ListViewItem;
                if (item == null || (item != null && !item.Name.Equals(HeadphoneHeadset.Name)))
                {
                    listDevices.SelectedItem = lviHP_HS;
                }
                else
                {
                    OnDevicesSelectionChanged();
                }
            }
        }
        #endregion

        #region Timers
        private void StartValueChangedTimer()
        {
            // A DispatcherTimer ticks on the UI thread, so the tick reads m_ValueParms on the same
            // thread as the handlers that write it.
            ValueChangedTimer = new DispatcherTimer();
            ValueChangedTimer.Tick += new EventHandler(ValueChangedTimer_Tick);
            // A choice is sent within half a second, while the window stays open.
            ValueChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            ValueChangedTimer.Start();
        }

        private void ValueChangedTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Sends whenever a pending choice is marked, and keeps the result of the send in
                // m_AudioInputSendOut for OnClose.
                if (m_ValueParms.IsChanged)
                {
                    m_AudioInputSendOut = JackCommon.SendLastAudioInput(m_AudioInput, m_ValueParms, m_JackDevices, m_JackIndex, m_IsPresetChanged, true);
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        #endregion

        #region "Init resolution"

        /// <summary>
        /// Process surround presets
        /// </summary>
        /// <param name="presetItem">Menu item object</param>
        /// <param name="typeBase">Surround type base</param>
        /// <param name="sizeIndex">Surround menu item index(0-Small, 1-Medium, 2-Large)</param>
        /// <returns>Menu item object</returns>
        private object GetSurroundPresetItem(object presetItem, AudioInputType typeBase, int sizeIndex)
        {
            try
            {
                // The size index is added to the row's Small input; by the summary's 0-2 sizes,
                // index 2 on the rear row gives SurroundRearSmall + 2, the Large entry. A null
                // item, which is what an index of -1 comes with, is returned unchanged. The item
                // is changed in place.
                int inputType = (int)typeBase + sizeIndex;
                if (presetItem != null && presetItem.GetType() == typeof(AudioDefaultPreset))
                {
                    (presetItem as AudioDefaultPreset).PresetType = (AudioInputType)inputType;
                }
                else if (presetItem != null && presetItem.GetType() == typeof(AudioPreset))
                {
                    AudioPreset item = presetItem as AudioPreset;
                    if (item.AudioInputType > 0)
                    {
                        // For user presets at positions 0 to 2, the stored input is set from the
                        // size. At higher positions, the stored input keeps its offset from
                        // SurroundFrontSmall and is moved onto this row's base: SurroundFrontSmall
                        // + 1 becomes SurroundLFECenterSmall + 1 on the LFE row.
                        if (sizeIndex <= 2)
                            item.AudioInputType = inputType;
                        else
                            item.AudioInputType = (int)typeBase + (item.AudioInputType - (int)AudioInputType.SurroundFrontSmall);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }

            // The object returned is the one passed in, with any changes above.
            return presetItem;
        }
        #endregion

        #region Private
        /// <summary>
        /// Check current last preset is changed
        /// </summary>
        /// <param name="audioInput">Audio Input.</param>
        /// <returns>return true if an audio input or a last preset is change, otherwise return false</returns>
        private bool IsAudioInputChanged(AudioInputType audioInput)
        {
            bool isChanged = false;
            // Compares the saved last preset of the input's device type with what that type's
            // combo box shows now. For example, a headphone input with a saved last preset of 2
            // while listHeadphones shows 1 counts as changed. For device types not listed below,
            // the preset is compared with itself, so only a different input counts.
            MaxxAudioDeviceType deviceType = AudioPresets.GetSavedPresetsDeviceType(audioInput);
            int lastPreset = AudioPreset.GetLastPreset(deviceType);
            int index = lastPreset;
            switch (deviceType)
            {
                case MaxxAudioDeviceType.AudioDevice_Headphones:
                case MaxxAudioDeviceType.AudioDevice_Headset:
                    index = listHeadphones.SelectedIndex;
                    break;
                case MaxxAudioDeviceType.AudioDevice_ExternalSpkrs:
                case MaxxAudioDeviceType.AudioDevice_TorritixSpkrs:
                    index = listExternalSpeakers.SelectedIndex;
                    break;
                case MaxxAudioDeviceType.AudioDevice_SurroundSpeakers:
                    index = listSurroundSpeakers.SelectedIndex;
                    break;
            }

            if (audioInput != m_AudioInput || lastPreset != index)
            {
                isChanged = true;
            }
            return isChanged;
        }
        #endregion

        #region Rest
        /// <summary>
        /// Scales each list row as it is created. At a factor of 2, for example, a row 24 high with
        /// a font size of 12 becomes 48 high with a font size of 24, and padding and border grow by
        /// the same factor.
        /// </summary>
        private void selectedItem_Initialized(object sender, EventArgs e)
        {
            try
            {
                ListViewItem item = sender as ListViewItem;
                if (item != null)
                {
                    item.FontSize *= m_Resolution;
                    item.Height *= m_Resolution;
                    item.Padding = new Thickness(item.Padding.Left * m_Resolution, item.Padding.Top * m_Resolution, item.Padding.Right * m_Resolution, item.Padding.Bottom * m_Resolution);
                    item.BorderThickness = new Thickness(item.BorderThickness.Left * m_Resolution, item.BorderThickness.Top * m_Resolution, item.BorderThickness.Right * m_Resolution, item.BorderThickness.Bottom * m_Resolution);
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Collapses hidden rows to zero height and sets the window height to the visible rows plus
        /// the list's top margin and the bottom line's bottom margin.
        /// </summary>
        private void FixWindowHeight()
        {
            try
            {
                List<ListViewItem> nonDisplayedList = new List<ListViewItem>();
                foreach (Object listviewItem in listDevices.Items)
                {
                    if (listviewItem.GetType() == typeof(ListViewItem))
                    {
                        ListViewItem item = listviewItem as ListViewItem;
                        if(item.Visibility == Visibility.Hidden){
                            nonDisplayedList.Add(item);
                        }
                    }
                }

                // The row height is measured on the first call only, as the list's height divided
                // by its item count: 240 units with 8 items gives 30. With 3 rows hidden, the
                // window height is then the top margin plus 5 × 30 plus the bottom margin.
                if (m_DeviceItemHeight == 0.0 && listDevices.Items.Count > 0)
                {
                    m_DeviceItemHeight = listDevices.ActualHeight / listDevices.Items.Count;
                }

                foreach (ListViewItem item in nonDisplayedList)
                {
                    item.Height = 0.0;
                }

                int itemCount = listDevices.Items.Count - nonDisplayedList.Count;
                Height = listDevices.Margin.Top + itemCount * m_DeviceItemHeight + lineBottom.Margin.Bottom;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        #endregion

        private void DoNotShowJackSenseDialogLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicking the label toggles the checkbox; OnClose later reads the checkbox and
                // saves its value.
                if (sender.GetType() == typeof(Label))
                {
                    this.chkDoNotShowJackSenseDialog.Value = !this.chkDoNotShowJackSenseDialog.Value;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
    }
}
