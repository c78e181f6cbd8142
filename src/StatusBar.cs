/*
 * Turns a set of status flags into the text shown in a WPF status control, plus a disable-mode
 * flag. Callers own a dictionary from StatusBarType to bool. SetStatusBar flips one entry, then
 * picks the last entry still true. GetStatusBarText maps that type to a resource string through
 * AppHelper.GetResource. ShowTempStatusBar shows one type's text for five seconds on the control's
 * dispatcher, then returns to whatever the dictionary selects at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;

namespace AlriNo
{
    using static AppHelper;

    public class StatusBar
    {
        /// <summary>
        /// Specifies the internal StatusBarType enumeration. 
        /// </summary>
        public enum StatusBarType
        {
            /// <summary>
            /// None has no case in GetStatusBarText, so it yields empty text. It is also the key of
            /// a default KeyValuePair, which is what LastOrDefault returns when no flag is true.
            /// </summary>
            None,
            VoIPPresetLoaded,
            UGCPresetLoaded,

            BatterySaveMode,

            SkypeCallActive,
            NoRenderDevice,
            TrackerNoCamera,
            HeadphonesNotConnected,
            WorldFacingCamera,
            NoCaptureDevice,
            DeviceNotProcessing,
            RecordingIsActive,

            LowSystemResources,
            ReduceNoiseReviveDisableByNx,
            ReduceNoiseReviveDisableByDimension,
            DimensionHeadphonesNotConnected,
            OffloadStateActive
        }
        /// <summary>
        /// Result of SetStatusBar: the text to show and the disableMode flag that GetStatusBarText
        /// set for the chosen type.
        /// </summary>
        public class StatusBarValues
        {
            public bool DisableMode { get; set; }
            public string StatusText { get; set; }
        }

        /// <summary>
        /// Only types already present as keys are updated. For any other type the dictionary is
        /// left alone and the result is empty text with DisableMode false. The winner is the last
        /// true entry in the dictionary's enumeration order. Example: with NoRenderDevice and
        /// RecordingIsActive both true and RecordingIsActive enumerated later, the text is the
        /// recording message and DisableMode is false, though NoRenderDevice alone would give true.
        /// </summary>
        public static StatusBarValues SetStatusBar(Dictionary<StatusBarType, bool> statusBarState, StatusBarType statusBarType, bool show = false)
        {
            bool disableMode = false;
            string text = "";
            if (statusBarState.ContainsKey(statusBarType)) {
                statusBarState[statusBarType] = show;

                text = GetStatusBarText(statusBarState.LastOrDefault(p => p.Value).Key, out disableMode);
            }
            return new StatusBarValues { DisableMode = disableMode, StatusText = text };
        }

        /// <summary>
        /// Returns as soon as the task is queued. The task sets the text synchronously through
        /// Dispatcher.Invoke and sleeps its own thread for 5000 ms. It then reads the dictionary on
        /// the UI thread and restores the last true entry's text, so flag changes made during the
        /// wait are shown.
        /// </summary>
        public static void ShowTempStatusBar(Dictionary<StatusBarType, bool> statusBarState, StatusBarType type, AccessText statusControl)
        {
            try {
                    Task.Factory.StartNew(() => {
                        statusControl.Dispatcher.Invoke(new Action(() => {
                            statusControl.Text = GetStatusBarText(type);
                        }));
                    Thread.Sleep(5000);
                    statusControl.Dispatcher.Invoke(new Action(() => {
                        var status = statusBarState.LastOrDefault(p => p.Value);
                        var st = status.Key;
                        statusControl.Text = GetStatusBarText(st);
                    }));
                });
            }            
            catch (Exception ex) {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Overload for callers that need only the text; the disable flag is discarded.
        /// </summary>
        public static string GetStatusBarText(StatusBarType statusBarType)
        {
            bool disableMode = false;
            return GetStatusBarText(statusBarType, out disableMode);
        }

        /// <summary>
        /// Types without a case, such as None, return an empty string with disableMode false.
        /// Device, camera, headphone, battery-save, call, low-resource and not-processing
        /// conditions set disableMode. Preset, recording, noise-revive and offload messages leave
        /// it false.
        /// </summary>
        public static string GetStatusBarText(StatusBarType statusBarType, out bool disableMode)
        {
            disableMode = false;
            string text = "";
            switch (statusBarType) {
            case StatusBarType.VoIPPresetLoaded:
                text = AppHelper.GetResource("StatusBar_VoIPPresetLoaded");
                break;
            case StatusBarType.UGCPresetLoaded:
                text = AppHelper.GetResource("StatusBar_UGCPresetLoaded");
                break;
            case StatusBarType.BatterySaveMode:
                text = AppHelper.GetResource("StatusBar_BatterySaveMode");
                disableMode = true;
                break;
            case StatusBarType.SkypeCallActive:
                text = AppHelper.GetResource("StatusBar_SkypeCallActive");
                disableMode = true;
                break;
            case StatusBarType.NoRenderDevice:
                text = AppHelper.GetResource("StatusBar_NoRenderDevice");
                disableMode = true;
                break;
            case StatusBarType.HeadphonesNotConnected:
                text = AppHelper.GetResource("StatusBar_HeadphonesNotConnected");
                disableMode = true;
                break;
            case StatusBarType.TrackerNoCamera:
                text = AppHelper.GetResource("StatusBar_TrackerNoCamera");
                disableMode = true;
                break;
            case StatusBarType.WorldFacingCamera:
                text = AppHelper.GetResource("StatusBar_WorldFacingCamera");
                disableMode = true;
                break;
            case StatusBarType.DeviceNotProcessing:
                text = AppHelper.GetResource("StatusBar_DeviceNotProcessing");
                disableMode = true;
                break;
            case StatusBarType.NoCaptureDevice:
                text = AppHelper.GetResource("StatusBar_NoCaptureDevice");
                disableMode = true;
                break;
            case StatusBarType.RecordingIsActive:
                text = AppHelper.GetResource("StatusBar_RecordingIsActive");
                break;
            case StatusBarType.LowSystemResources:
                text = AppHelper.GetResource("StatusBar_LowSystemResourcesMode");
                disableMode = true;
                break;
            case StatusBarType.ReduceNoiseReviveDisableByNx:
                text = AppHelper.GetResource("StatusBar_ReduceNoiseReviveDisableByNx");
                break;
            case StatusBarType.ReduceNoiseReviveDisableByDimension:
                text = AppHelper.GetResource("StatusBar_ReduceNoiseReviveDisableByDimension");
                break;
            case StatusBarType.DimensionHeadphonesNotConnected:
                text = AppHelper.GetResource("StatusBar_DimensionHeadphonesNotConnected");
                disableMode = true;
                break;
            case StatusBarType.OffloadStateActive:
                // This type takes its text from an AudioPanel resource key rather than a
                // StatusBar_ one.
                text = AppHelper.GetResource("AudioPanel_ReviveDisabledByBatteryPower");
                break;
            }
            return text;
        }
    }
}
