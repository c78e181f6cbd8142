/*
 * Keeps the user's saved audio presets, persists them through RegProperties, and fills a WPF
 * ComboBox with built-in entries followed by the user presets that belong to a device type.
 * AudioPresets owns the preset list and a table of localized names for built-in entries, which
 * construction extends with vendor output devices from APIConnector. LoadComboBox first asks
 * AudioPreset.GetLastPreset for the index to select, then adds AudioDefaultPreset items and the
 * filtered AudioPreset items, so the returned index refers to that combined order. AudioPreset
 * holds one preset's values, pushes them to the API and GUI when selected, and records the last
 * selected index per device type. GetSavedPresetsDeviceType groups input types into storage
 * buckets, so headset presets share the headphones list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Serialization;

namespace AlriNo
{
    /// <summary>
    /// One instance holds every user preset for all device types in a single list; filtering by
    /// device type happens when presets are read, not when they are stored.
    /// </summary>
    [Serializable()]
    public class AudioPresets
    {
        /// <summary>
        /// Positions of the Small, Medium and Large system presets, which LoadComboBox adds first
        /// and in this order.
        /// </summary>
        public const int Small = 0;
        public const int Medium = 1;
        public const int Large = 2;

        /// <summary>
        /// Set to the ComboBox item count after the latest LoadComboBox call for external speakers,
        /// and 0 until that call; it is static, so all instances share it, and GetLastPreset adds
        /// it to vendor device offsets.
        /// </summary>
        static int m_nExternalSpeakerCount = 0;
        public static int ExternalSpeakerCount {
            get { return m_nExternalSpeakerCount; }
        }

        static int m_nUserPresetCount = 1;
        public static int UserPresetCount {
            // Each read returns the stored value and then advances it by one, so from the initial
            // 1 two reads give 1 and then 2; the setter restarts the sequence.
            get { return m_nUserPresetCount++; }
            set { m_nUserPresetCount = value; }
        }
        
        // we need some for getting the localized default preset names.
        Dictionary<AudioInputType, string> m_DefaultPresetsNames = new Dictionary<AudioInputType, string>()
        {
            {AudioInputType.InternalSpeakers,     AppHelper.GetResource("AudioPresets_Default")},

            {AudioInputType.HeadphonesSmall,      AppHelper.GetResource("AudioPresets_HeadphonesEarbuds")},
            {AudioInputType.HeadphonesMedium,     AppHelper.GetResource("AudioPresets_HeadphonesOnEar")},
            {AudioInputType.HeadphonesLarge,      AppHelper.GetResource("AudioPresets_HeadphonesOverEar")},

            {AudioInputType.ExternalSpkrsSmall,   AppHelper.GetResource("AudioPresets_Small")},
            {AudioInputType.ExternalSpkrsMedium,  AppHelper.GetResource("AudioPresets_Medium")},  
            {AudioInputType.ExternalSpkrsLarge,   AppHelper.GetResource("AudioPresets_Large")},

            {AudioInputType.HeadsetSmall,         AppHelper.GetResource("AudioPresets_HeadphonesEarbuds")},
            {AudioInputType.HeadsetMedium,        AppHelper.GetResource("AudioPresets_HeadphonesOnEar")},
            {AudioInputType.HeadsetLarge,         AppHelper.GetResource("AudioPresets_HeadphonesOverEar")},

            {AudioInputType.SurroundFrontSmall,   AppHelper.GetResource("AudioPresets_SurroundSpeakersSmall")},
            {AudioInputType.SurroundFrontMedium,  AppHelper.GetResource("AudioPresets_SurroundSpeakersMedium")},
            {AudioInputType.SurroundFrontLarge,   AppHelper.GetResource("AudioPresets_SurroundSpeakersLarge")},
        };

        /// <summary>
        /// Presets starts empty so GetPresets and LoadComboBox work before Load. The field
        /// initializer has already filled the built-in names when LoadTorritixDevicePresetNames
        /// runs, so vendor names are added on top of them.
        /// </summary>
        public AudioPresets()
        {
            this.Presets = new List<AudioPreset>();
            LoadTorritixDevicePresetNames();
        }

        // we need some for getting the localized default preset names.
        void LoadTorritixDevicePresetNames()
        {
            try
            {
                // Assigning through the indexer adds new keys and overwrites existing ones, so a
                // vendor device that shares a key with a built-in entry replaces that entry's
                // name.
                foreach (var device in APIConnector.GetTorritixOutputDevice())
                    m_DefaultPresetsNames[device.Key] = device.Value;
            }
            catch (Exception ex)
            {
                // If the API call throws, the error goes to AppHelper.ErrorHandler and the object
                // keeps the built-in names, so construction still completes.
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Each entry's PresetType picks the ComboBox list it appears in. Load replaces this list
        /// object instead of merging into it.
        /// </summary>
        public System.Collections.Generic.List<AudioPreset> Presets { get; set; }

        public Dictionary<AudioInputType, string> GetDefaultPresetsNames()
        {
            // Returns the live dictionary rather than a copy, so a caller's changes are seen by
            // later LoadComboBox calls on this instance.
            return m_DefaultPresetsNames;
        }

        public void Save()
        {
            // The whole object goes to RegPresets.GetXml and the result is stored in
            // RegProperties.AudioPresets, the same property Load reads back.
            RegProperties.AudioPresets = RegPresets.GetXml(this);
        }


        public void Load()
        {
            var obj = RegPresets.GetObject(RegProperties.AudioPresets, this.GetType());
            // Only an object of exactly this type is accepted; on null or any other type Presets
            // stays as it was. Only the preset list is taken from the loaded object, so the name
            // table built by this instance's constructor stays in place.
            if (obj != null && obj.GetType() == this.GetType()) {
                // variant of deserialiazing from registry
                var myData = obj as AudioPresets;
                this.Presets = myData.Presets;
            }
        }

        public List<AudioPreset> GetPresets(AudioInputType audioInputType)
        {
            // The input type is first mapped to its storage bucket, so HeadsetMedium returns the
            // presets saved under AudioDevice_Headphones.
            MaxxAudioDeviceType presetsDeviceType = GetSavedPresetsDeviceType(audioInputType);
            return Presets.Where(p => p.PresetType == (int)presetsDeviceType).ToList();
        }

        public List<AudioPreset> GetPresets(MaxxAudioDeviceType deviceType)
        {
            // No bucket mapping here: passing AudioDevice_Headset returns only entries stored with
            // that exact value.
            return Presets.Where(p => p.PresetType == (int)deviceType).ToList();
        }

        // passing in clearComboBox=false allows one to add additional items to the comboBox AFTER it has been loaded
        public int LoadComboBox(MaxxAudioDeviceType deviceType, ComboBox comboBox, bool clearComboBox = true)
        {
            // keep track of last selected index
            int lastPresetIndex = AudioPreset.GetLastPreset(deviceType);
            
            // saveDeviceType is the bucket whose user presets follow the built-in entries; the
            // headset and custom device cases change it below.
            var saveDeviceType = deviceType;

            // GetLastPreset has already run above and may have written a new last index through
            // SaveLastPreset. With clearComboBox false the old items stay, and every index
            // assigned below is shifted by their number.
            if (clearComboBox) { comboBox.IsDropDownOpen = false;  comboBox.Items.Clear(); }

            // Each Items.Add returns the new item's index, so lastIndex ends as the index of the
            // final item, or -1 if nothing was added.
            int lastIndex = -1;
            // A device type without a case adds no built-in entries, and its user presets are
            // still filtered by that device type.
            switch (deviceType)
            {
                case MaxxAudioDeviceType.AudioDevice_Speakers:
                    {
                        // add default preset
                        AudioDefaultPreset d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.InternalSpeakers], AudioInputType.InternalSpeakers);
                        lastIndex = comboBox.Items.Add(d);
                    }
                    break;

                // Built-in entries go in Small, Medium, Large order so their positions 0-2 match
                // the offsets GetLastPreset computes from the current input type.
                case MaxxAudioDeviceType.AudioDevice_Headphones:
                    {
                        // add default preset
                        AudioDefaultPreset d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.HeadphonesSmall], AudioInputType.HeadphonesSmall);
                        lastIndex = comboBox.Items.Add(d);
                        d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.HeadphonesMedium], AudioInputType.HeadphonesMedium);
                        lastIndex = comboBox.Items.Add(d);
                        d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.HeadphonesLarge], AudioInputType.HeadphonesLarge);
                        lastIndex = comboBox.Items.Add(d);
                    }
                    break;

                case MaxxAudioDeviceType.AudioDevice_ExternalSpkrs:
                    {
                        // add default preset
                        AudioDefaultPreset d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.ExternalSpkrsSmall], AudioInputType.ExternalSpkrsSmall);
                        lastIndex = comboBox.Items.Add(d);
                        d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.ExternalSpkrsMedium], AudioInputType.ExternalSpkrsMedium);
                        lastIndex = comboBox.Items.Add(d);
                        d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.ExternalSpkrsLarge], AudioInputType.ExternalSpkrsLarge);
                        lastIndex = comboBox.Items.Add(d);
                    }
                    break;

                case MaxxAudioDeviceType.AudioDevice_TorritixSpkrs:
                    {
                        // Vendor devices take the place of the built-in entries, and user presets
                        // are then read from the AudioDevice_TorritixSpkrs bucket itself.
                        lastIndex = LoadTorritixDevices(comboBox);
                    }
                    break;

                case MaxxAudioDeviceType.AudioDevice_Headset:
                    {
                        // add default preset
                        AudioDefaultPreset d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.HeadsetSmall], AudioInputType.HeadsetSmall);
                        lastIndex = comboBox.Items.Add(d);
                        d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.HeadsetMedium], AudioInputType.HeadsetMedium);
                        lastIndex = comboBox.Items.Add(d);
                        d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.HeadsetLarge], AudioInputType.HeadsetLarge);
                        lastIndex = comboBox.Items.Add(d);

                        // Headsets show their own three built-in names but the user presets saved
                        // under headphones, matching GetSavedPresetsDeviceType.
                        saveDeviceType = MaxxAudioDeviceType.AudioDevice_Headphones;
                    }
                    break;

                case MaxxAudioDeviceType.AudioDevice_SurroundSpeakers:
                    {
                        // add default preset
                        AudioDefaultPreset d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.SurroundFrontSmall], AudioInputType.SurroundFrontSmall);
                        lastIndex = comboBox.Items.Add(d);
                        d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.SurroundFrontMedium], AudioInputType.SurroundFrontMedium);
                        lastIndex = comboBox.Items.Add(d);
                        d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.SurroundFrontLarge], AudioInputType.SurroundFrontLarge);
                        lastIndex = comboBox.Items.Add(d);
                    }
                    break;

                // The single entry uses the internal-speaker name but carries the current input
                // type, so GetAudioInputTypeIndex can find it for that input. The API value is
                // cast to int and then to the enum.
                case MaxxAudioDeviceType.AudioDevice_CustomDevice:
                    {
                        // get the current value
                        AudioInputType inputType = (AudioInputType)(int)APIConnector.GetValue(APIValueType.AudioInput);

                        // the custom device
                        AudioDefaultPreset d = new AudioDefaultPreset(m_DefaultPresetsNames[AudioInputType.InternalSpeakers], inputType);
                        lastIndex = comboBox.Items.Add(d);

                        // User presets come from whichever bucket the current input maps to, for
                        // example the headphones bucket when the input is HeadsetLarge.
                        saveDeviceType = GetSavedPresetsDeviceType(inputType);
                    }
                    break;
            }

            // load user presets for this device
            foreach (AudioPreset filtered in GetPresets(saveDeviceType))
                lastIndex = comboBox.Items.Add(filtered);

            // remember how many presents we have
            if (MaxxAudioDeviceType.AudioDevice_ExternalSpkrs == deviceType)
                AudioPresets.m_nExternalSpeakerCount = lastIndex + 1;

            // Returns the index chosen by GetLastPreset, not the item count, and -1 when it found
            // none. For the count stored above: three external speaker entries at 0-2 and two user
            // presets at 3-4 leave lastIndex at 4 and a count of 5.
            return lastPresetIndex;
        }

        /// <summary>
        /// Static, so callers such as AudioPreset and LoadComboBox can map an input type to its
        /// storage bucket without an instance.
        /// </summary>
        public static MaxxAudioDeviceType GetSavedPresetsDeviceType(AudioInputType audioInput)
        {
            // Every branch below, default included, overwrites this initial value.
            var deviceType = MaxxAudioDeviceType.AudioDevice_Speakers;

            switch (audioInput)
            {
                // Headphone and headset inputs share one bucket, so presets saved on either show
                // up for both.
                case AudioInputType.HeadphonesSmall:
                case AudioInputType.HeadphonesMedium:
                case AudioInputType.HeadphonesLarge:
                case AudioInputType.HeadsetSmall:
                case AudioInputType.HeadsetMedium:
                case AudioInputType.HeadsetLarge:
                    deviceType = MaxxAudioDeviceType.AudioDevice_Headphones;
                    break;

                case AudioInputType.ExternalSpkrsSmall:
                case AudioInputType.ExternalSpkrsMedium:
                case AudioInputType.ExternalSpkrsLarge:
                    deviceType = MaxxAudioDeviceType.AudioDevice_ExternalSpkrs;
                    break;

                case AudioInputType.SurroundFrontSmall:
                case AudioInputType.SurroundFrontMedium:
                case AudioInputType.SurroundFrontLarge:
                    deviceType = MaxxAudioDeviceType.AudioDevice_SurroundSpeakers;
                    break;

                default:
                    // Every input type in the inclusive vendor output range maps to one device
                    // type. Anything else not listed falls back to speakers.
                    if (audioInput >= (AudioInputType)APIConnector.TorritixDeviceName.TORRITIX_DEVICE_START_INDEX && audioInput <= (AudioInputType)APIConnector.TorritixDeviceName.TORRITIX_DEVICE_END_INDEX)
                        deviceType = MaxxAudioDeviceType.AudioDevice_TorritixSpkrs;
                    else
                        deviceType = MaxxAudioDeviceType.AudioDevice_Speakers;
                    break;
            }

            return deviceType;
        }

        /// <summary>
        /// Scans every item without stopping, so when several built-in entries carry the same input
        /// type the last position wins; returns -1 when none does. Only exact AudioDefaultPreset
        /// items are compared, so user AudioPreset entries are skipped. Example: in a headphones
        /// list HeadphonesLarge is found at 2.
        /// </summary>
        public int GetAudioInputTypeIndex(ComboBox comboBox, AudioInputType inputType)
        {
            int index = -1;
            int i = 0;
            foreach (var item in comboBox.Items)
            {
                if (item.GetType() == typeof(AudioDefaultPreset) && ((AudioDefaultPreset)(item)).PresetType == inputType)
                    index = i;

                i++;
            }

            return index;
        }

        /// <summary>
        /// Queries the API again rather than reading the name table, adding one entry per returned
        /// key/value pair in enumeration order, named by the value and typed by the key; returns -1
        /// when no devices come back.
        /// </summary>
        int LoadTorritixDevices(ComboBox comboBox)
        {
            int lastIndex = -1;

            var devices = APIConnector.GetTorritixOutputDevice();
            foreach (var device in devices)
            {
                AudioDefaultPreset d = new AudioDefaultPreset(device.Value, device.Key);
                lastIndex = comboBox.Items.Add(d);
            }
            
            return lastIndex;
        }
    }

    /// <summary>
    /// One user preset as stored in AudioPresets.Presets; PresetType holds a MaxxAudioDeviceType as
    /// an int, which both GetPresets overloads compare against.
    /// </summary>
    [Serializable()]
    public class AudioPreset
    {
        public string Name { get; set; }
        public int PresetType { get; set; }
        /// <summary>
        /// Inside this class the name AudioInputType also means this int property, so expressions
        /// in GetLastPreset must write the enum as AlriNo.AudioInputType.
        /// </summary>
        public int AudioInputType { get; set; }
        public bool AudioPower { get; set; }
        public int AudioMaxxBass { get; set; }
        public int AudioDetails { get; set; }
        public int AudioWidth { get; set; }

        
        public bool AudioMidnight { get; set; }
        public bool AudioRNoise { get; set; }
        public bool AudioRevive { get; set; }
        /// <summary>
        /// Sent to the API as APIValueType.AudioUpMix by OnSelectionChanged.
        /// </summary>
        public bool AudioDimension { get; set; }

        /// <summary>
        /// Ten equalizer values, each sent to the APIValueType of the same name by
        /// OnSelectionChanged.
        /// </summary>
        public int AudioEQ31 { get; set; }
        public int AudioEQ63 { get; set; }
        public int AudioEQ125 { get; set; }
        public int AudioEQ250 { get; set; }
        public int AudioEQ500 { get; set; }
        public int AudioEQ1K { get; set; }
        public int AudioEQ2K { get; set; }
        public int AudioEQ4K { get; set; }
        public int AudioEQ8K { get; set; }
        public int AudioEQ16K { get; set; }

        public AudioPreset() { }
        /// <summary>
        /// Every other value stays at false or 0.
        /// </summary>
        public AudioPreset(string name) { this.Name = name; }

        public void SaveLastPreset(int presetIndex)
        {
            // Stores under this preset's own device type; the static overload routes headset and
            // vendor types to their shared slots.
            SaveLastPreset((MaxxAudioDeviceType)PresetType, presetIndex);
        }

        /// <summary>
        /// With smoothing, SmoothingMode is set to 1 before the values and back to 0 after, so
        /// every value reaches the API while smoothing is on, and the return skips the display-only
        /// path. Without smoothing only the GUI controls are updated and the API is not sent the
        /// values.
        /// </summary>
        public void OnSelectionChanged(bool bSmoothing = true)
        {
            AudioPreset preset = this;

            if (bSmoothing)
            {
                // turn on smoothing
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.SmoothingMode, 1d);

                // show this preset's values and update the API
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioMaxxBass, preset.AudioMaxxBass);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioDetails, preset.AudioDetails);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioMidnight, preset.AudioMidnight);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioWidth, preset.AudioWidth);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioUpMix, preset.AudioDimension);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioRNoise, preset.AudioRNoise);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioRevive, preset.AudioRevive);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ31, preset.AudioEQ31);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ63, preset.AudioEQ63);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ125, preset.AudioEQ125);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ250, preset.AudioEQ250);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ500, preset.AudioEQ500);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ1K, preset.AudioEQ1K);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ2K, preset.AudioEQ2K);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ4K, preset.AudioEQ4K);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ8K, preset.AudioEQ8K);
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.AudioEQ16K, preset.AudioEQ16K);

                // Smoothing is switched off only after all seventeen values have been sent.
                APIConnector.SetAPIValueAndUpdateGUIControl(APIValueType.SmoothingMode, 0d);
                return;
            }

            // only show this preset's values
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioMaxxBass, preset.AudioMaxxBass);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioDetails, preset.AudioDetails);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioMidnight, preset.AudioMidnight);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioWidth, preset.AudioWidth);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioUpMix, preset.AudioDimension);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioRNoise, preset.AudioRNoise);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioRevive, preset.AudioRevive);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ31, preset.AudioEQ31);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ63, preset.AudioEQ63);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ125, preset.AudioEQ125);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ250, preset.AudioEQ250);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ500, preset.AudioEQ500);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ1K, preset.AudioEQ1K);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ2K, preset.AudioEQ2K);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ4K, preset.AudioEQ4K);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ8K, preset.AudioEQ8K);
            APIConnector.SetGUIControlFromAPIValue(APIValueType.AudioEQ16K, preset.AudioEQ16K);
        }

        /// <summary>
        /// Writes the index to the RegProperties slot for the device type. Headset shares the
        /// headphones slot, and a vendor device index is also written to the external speakers
        /// slot; any other type, such as AudioDevice_CustomDevice, writes nothing.
        /// </summary>
        public static void SaveLastPreset(MaxxAudioDeviceType deviceType, int presetIndex)
        {
            switch (deviceType)
            {
                case MaxxAudioDeviceType.AudioDevice_Speakers:
                    RegProperties.AudioLastSpeakersPreset = presetIndex;
                    break;

                case MaxxAudioDeviceType.AudioDevice_Headphones:
                case MaxxAudioDeviceType.AudioDevice_Headset:
                    RegProperties.AudioLastHeadphonesPreset = presetIndex;
                    break;

                case MaxxAudioDeviceType.AudioDevice_ExternalSpkrs:
                    RegProperties.AudioLastExternalSpkrsPreset = presetIndex;
                    break;

                case MaxxAudioDeviceType.AudioDevice_TorritixSpkrs:
                    RegProperties.AudioLastTorritixSpeakersPreset = presetIndex;
                    RegProperties.AudioLastExternalSpkrsPreset = presetIndex;
                    break;

                case MaxxAudioDeviceType.AudioDevice_SurroundSpeakers:
                    RegProperties.AudioLastSurroundSpeakersPreset = presetIndex;
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Returns the ComboBox index to select for a device type and may store it through
        /// SaveLastPreset. When the current input belongs to the requested type and the saved index
        /// still points at a built-in entry, the index is recomputed from the input; otherwise the
        /// saved index is returned. Speakers have no recompute case and always use the saved value,
        /// and custom devices return -1.
        /// </summary>
        public static int GetLastPreset(MaxxAudioDeviceType deviceType)
        {
            int index = -1;

            // use the one we last saved, unless the audio input device has changed
            AudioInputType inputType = (AudioInputType)(int)APIConnector.GetValue(APIValueType.AudioInput);

            // if device changed, choose the preset that correlates to the current input
            if (AppHelper.GetMaxxAudioDeviceType(inputType) == deviceType)
            {
                switch (deviceType)
                {
                    case MaxxAudioDeviceType.AudioDevice_Headphones:
                        // A saved index of 0-2 is a built-in entry and is replaced by the input's
                        // offset from HeadphonesSmall; a saved user preset at 3 or above is kept.
                        if (RegProperties.AudioLastHeadphonesPreset <= 2) index = inputType - AlriNo.AudioInputType.HeadphonesSmall;   // 0-2
                        break;

                    case MaxxAudioDeviceType.AudioDevice_ExternalSpkrs:
                        if (RegProperties.AudioLastExternalSpkrsPreset <= 2) index = inputType - AlriNo.AudioInputType.ExternalSpkrsSmall;  // 0-2
                        break;

                    case MaxxAudioDeviceType.AudioDevice_TorritixSpkrs:
                        // Index is the device's offset from the first vendor output plus
                        // ExternalSpeakerCount. ExternalSpeakerCount is only updated when
                        // LoadComboBox runs for external speakers, and it keeps its last value
                        // otherwise. For example, with three defaults and two user presets the
                        // count is 5, so the second device (offset 1) maps to 6.
                        // The saved index carries the same offset, so a device entry lies below
                        // ExternalSpeakerCount plus the device count.
                        if (RegProperties.AudioLastTorritixSpeakersPreset < AudioPresets.ExternalSpeakerCount + APIConnector.GetTorritixOutputDevice().Count)
                            index = inputType - (AudioInputType)APIConnector.TorritixDeviceName.TORRITIX_DEVICE_START_INDEX + AudioPresets.ExternalSpeakerCount;
                        break;

                    case MaxxAudioDeviceType.AudioDevice_Headset:
                        if (RegProperties.AudioLastHeadphonesPreset <= 2) index = inputType - AlriNo.AudioInputType.HeadsetSmall;  // 0-2
                        break;

                    case MaxxAudioDeviceType.AudioDevice_SurroundSpeakers:
                        if (RegProperties.AudioLastSurroundSpeakersPreset <= 2) index = inputType - AlriNo.AudioInputType.SurroundFrontSmall; // 0-2
                        break;
                }
            }

            // A recomputed index is stored at once, so the next call finds it in RegProperties
            // even if the input has not changed.
            if (-1 != index)    // device changed, so just use that index
                AudioPreset.SaveLastPreset(deviceType, index);
            else
            {
                // device didn't change, so use the one from registry
                switch (deviceType)
                {
                    case MaxxAudioDeviceType.AudioDevice_Speakers:
                        index = RegProperties.AudioLastSpeakersPreset;
                        break;

                    // Headset reads the headphones slot, the same one SaveLastPreset writes for
                    // it.
                    case MaxxAudioDeviceType.AudioDevice_Headphones:
                    case MaxxAudioDeviceType.AudioDevice_Headset:
                        index = RegProperties.AudioLastHeadphonesPreset;
                        break;

                    case MaxxAudioDeviceType.AudioDevice_ExternalSpkrs:
                        index = RegProperties.AudioLastExternalSpkrsPreset;
                        break;

                    case MaxxAudioDeviceType.AudioDevice_TorritixSpkrs:
                        index = RegProperties.AudioLastTorritixSpeakersPreset;
                        break;

                    case MaxxAudioDeviceType.AudioDevice_SurroundSpeakers:
                        index = RegProperties.AudioLastSurroundSpeakersPreset;
                        break;
                }
            }

            return index;
        }

        public override string ToString()
        {
            // Items in the ComboBox display through ToString when no template or display path is
            // set, so entries show the preset name.
            return this.Name;
        }
    }

    /// <summary>
    /// A built-in ComboBox entry; unlike AudioPreset it is not marked serializable, is not kept in
    /// Presets, and its PresetType is an AudioInputType rather than a device type number.
    /// </summary>
    public class AudioDefaultPreset {
        public string Name { get; set; }
        public AudioInputType PresetType { get; set; }

        public AudioDefaultPreset(string name, AudioInputType type)
        {
            this.Name = name;
            this.PresetType = type;
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
