using System;
using System.Windows.Controls;

namespace AlriNo
{
    /// <summary>
    /// The device choice a jack window holds until it is sent to the engine.
    /// </summary>
    public class ValueParms
    {
        /// <summary>
        /// Chosen audio input.
        /// </summary>
        public AudioInputType Value { get; set; }

        /// <summary>
        /// True when the input comes from a system preset rather than a user preset.
        /// </summary>
        public bool IsSysPreset { get; set; }

        /// <summary>
        /// Position of the chosen preset in its preset list, -1 for a row without one.
        /// </summary>
        public int ListIndex { get; set; } = -1;

        /// <summary>
        /// Device type whose last preset is the chosen one, null for a row without presets.
        /// </summary>
        public MaxxAudioDeviceType? DeviceType { get; set; }

        /// <summary>
        /// Set by a user choice, cleared once the choice has been sent.
        /// </summary>
        public bool IsChanged { get; set; }
    }

    /// <summary>
    /// Code shared by JackWindow and JackWindowDO.
    /// </summary>
    public static class JackCommon
    {
        #region Device types

        /// <summary>
        /// Whether the jack's device mask (from the command line) holds the given device bit.
        /// </summary>
        public static bool IsDeviceType(uint jackDevices, JackSenseDeviceType deviceType)
        {
            return (jackDevices & (uint)deviceType) != 0;
        }

        /// <summary>
        /// Whether the jack can take external speakers.
        /// </summary>
        public static bool IsExternalSpeakerType(uint jackDevices)
        {
            return IsDeviceType(jackDevices, JackSenseDeviceType.DTExternalSpeakers);
        }

        /// <summary>
        /// Whether the jack can take any surround channel (rear, center/LFE or sides), so its
        /// front speakers are surround front speakers.
        /// </summary>
        public static bool IsSupportSurroundDeviceType(uint jackDevices)
        {
            return IsDeviceType(jackDevices, JackSenseDeviceType.DTSurroundSpeakersRear)
                || IsDeviceType(jackDevices, JackSenseDeviceType.DTSurroundSpeakersLFE)
                || IsDeviceType(jackDevices, JackSenseDeviceType.DTSurroundSpeakersSide);
        }

        #endregion

        #region Engine

        /// <summary>
        /// Sends the choice to the engine for the jack, written as App's silent path writes it.
        /// </summary>
        /// <param name="audioInput">Input the window last loaded from the engine.</param>
        /// <param name="valueParms">The choice. IsChanged is cleared once it is sent.</param>
        /// <param name="jackDevices">Device mask of the jack.</param>
        /// <param name="jackIndex">Index of the jack.</param>
        /// <param name="isPresetChanged">True when the user changed a preset list, so the chosen
        /// preset is saved as the last preset of its device type.</param>
        /// <param name="isSmoothing">True to switch SmoothingMode on around the write of a
        /// non-capture input.</param>
        /// <returns>True when the engine took the input.</returns>
        public static bool SendLastAudioInput(AudioInputType audioInput, ValueParms valueParms, uint jackDevices, int jackIndex, bool isPresetChanged, bool isSmoothing)
        {
            bool isSent = false;
            try
            {
                if (isPresetChanged && valueParms.DeviceType.HasValue)
                {
                    AudioPreset.SaveLastPreset(valueParms.DeviceType.Value, valueParms.ListIndex);
                }

                bool smoothing = isSmoothing && !APIConnector.IsCaptureInputType(valueParms.Value);
                if (smoothing)
                {
                    APIConnector.SetValue(APIValueType.SmoothingMode, 1);
                }
                APIConnector.SetValue(APIValueType.JackIndex, jackIndex);
                isSent = APIConnector.SetValue(APIValueType.AudioInput, valueParms.Value);
                if (smoothing)
                {
                    APIConnector.SetValue(APIValueType.SmoothingMode, 0);
                }

                // A failed write stays pending, so the timer or the close sends it again.
                if (isSent)
                {
                    valueParms.IsChanged = false;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
            return isSent;
        }

        #endregion

        #region List view

        /// <summary>
        /// Returns the row with the given name, or null.
        /// </summary>
        public static ListViewItem GetListViewItemByName(ListView listView, string name)
        {
            ListViewItem found = null;
            foreach (object item in listView.Items)
            {
                ListViewItem listViewItem = item as ListViewItem;
                if (listViewItem != null && listViewItem.Name == name)
                {
                    found = listViewItem;
                    break;
                }
            }
            return found;
        }

        /// <summary>
        /// A preset list that gets focus selects the row it sits in, so the window's selection
        /// handler takes that row with the list's current preset.
        /// </summary>
        public static void OnSubListGotFocus(ListView listDevices, ListViewItem item)
        {
            // Selecting the row that is already selected raises no selection change, so the
            // selection is cleared first and the handler reads the preset again.
            if (listDevices.SelectedItem == item)
            {
                listDevices.SelectedItem = null;
            }
            listDevices.SelectedItem = item;
        }

        #endregion
    }
}
