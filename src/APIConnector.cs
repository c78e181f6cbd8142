/*
 * Static bridge between the UI controls and an IAPI back end. Initialize chooses ControlLayer or
 * TestAPI, connects it, subscribes to its value callback and creates one MetersProcess per meter.
 * Controls are registered into ControlAPIType groups keyed by APIValueType. A write from one
 * control goes to the back end and then to the other controls in its group. Back-end callbacks
 * come in through WavesAPI_ValueCallbackFromAPIToLayer, which refreshes the group and raises
 * APIValueChanged. Each meter tick copies the meter's shared float array into the IWavesMeter
 * registered for it.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace AlriNo
{
    public class APIConnector
    {
        #region Classes

        /// <summary>
        /// Bounds of the output-mode indices that GetTorritixOutputDevice reads: 40 through 99
        /// inclusive. The buffer size is the character capacity passed for each name.
        /// </summary>
        public static class TorritixDeviceName
        {
            public const uint TORRITIX_DEVICE_START_INDEX = 40;
            public const uint TORRITIX_DEVICE_END_INDEX = 99;
            public const uint TORRITIX_DEVICE_NAME_BUFFER_SIZE = 50;
        }

        /// <summary>
        /// A single output mode at fixed index 100, read by GetCustomDeviceName with its own buffer
        /// size.
        /// </summary>
        public static class CustomDeviceName
        {
            public const uint CUSTOM_DEVICE_INDEX = 100;
            public const uint CUSTOM_DEVICE_NAME_BUFFER_SIZE = 50;
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised only for concrete parameter changes, after the bound controls have been updated.
        /// A NotSet reload does not raise it.
        /// </summary>
        public delegate void APIValueChangedHandler(APIValueType type, double value);
        /// <summary>
        /// Static event, so a subscriber stays attached for the life of the process unless it
        /// unsubscribes.
        /// </summary>
        public static event APIValueChangedHandler APIValueChanged;

        #endregion

        #region Fields

        /// <summary>
        /// Starts as a ControlLayer so calls made before Initialize reach an object whose handle is
        /// zero. Reads then return 0 and writes return false. Initialize may swap it for a TestAPI.
        /// </summary>
        private static IAPI WavesAPI = new ControlLayer();
        /// <summary>
        /// Holds at most one entry per APIValueType, because LoadControlValueType searches by type
        /// before adding. Every lookup is a linear Find.
        /// </summary>
        private static List<ControlAPIType> ControlAPITypes = new List<ControlAPIType>();
        /// <summary>
        /// Maps each meter type to one meter control. A later LoadControlMeterType for the same
        /// type replaces the earlier control.
        /// </summary>
        private static Dictionary<APIMeterValueType, IWavesMeter> ControlAPIMeterTypes = new Dictionary<APIMeterValueType, IWavesMeter>();
        /// <summary>
        /// Stays null until Initialize runs, which is why the pause, start and uninitialize paths
        /// check it for null.
        /// </summary>
        private static Dictionary<APIMeterValueType, MetersProcess> m_MetersProcess;
        private static int m_MetersProcessDefaultInterval = 30; //milliseconds

        /// <summary>
        /// Defines the status of the API IsInitialized. If yes, then true.
        /// </summary>
        private static bool m_WavesAPIInitialized = false;

        #endregion

        #region Fields properties

        /// <summary>
        /// Defines the status of the API IsInitialized. If yes, then true.
        /// </summary>
        public static bool IsInitialized
        {
            get
            {
                return m_WavesAPIInitialized;
            }
        }

        /// <summary>
        /// Only a registry value of exactly 0 falls back to the 30 ms default. Any other value,
        /// negative ones included, is returned as it stands.
        /// </summary>
        private static int MetersProcessInterval
        {
            get
            {
                int interval = RegProperties.MetersProcessInterval;
                if (interval == 0)
                {
                    interval = m_MetersProcessDefaultInterval;
                }
                return interval;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes the WavesAPI.
        /// </summary>
        public static void Initialize(bool bRegisterPresetChangedCallback)
        {
            // The test back end must be swapped in before Initialize and before the callback
            // subscription, so both act on the back end that is actually used.
            if (RegProperties.AppTestApi > 0)
            {
                WavesAPI = new TestAPI();
            }

            string connection = "MaxxAudioClientEx";

            // With an empty path, ControlLayer finds the shell DLL itself. If loading fails it
            // throws before the flag is set and before any meters exist.
            WavesAPI.Initialize(string.Empty, connection, bRegisterPresetChangedCallback);
            WavesAPI.ValueCallbackFromAPIToLayer += WavesAPI_ValueCallbackFromAPIToLayer;
            // The flag is set once the back end's Initialize returns, even if ControlLayer ended
            // up with a zero handle. It only throws when the DLL fails to load.
            m_WavesAPIInitialized = true;

            //--- Meters Process ---
            int interval = RegProperties.MetersProcessInterval;
            // Here any value of 0 or below becomes 30. For example, a registry value of -5 gives
            // 30 ms.
            if (interval <= 0)
            {
                interval = m_MetersProcessDefaultInterval;
            }

            m_MetersProcess = new Dictionary<APIMeterValueType, MetersProcess>();
            // These four meters start polling at once. The five below are created through
            // StartPause and wait for a Resume or Start from PauseMeterProcess,
            // PauseAllMetersProcess or NXHeadPositionMetersProcess.
            MetersProcessAdd(APIValueType.AudioLevelChanged, APIMeterValueType.Meter_Audio_OutputLevel, interval);
            MetersProcessAdd(APIValueType.NXIconHeadChanged, APIMeterValueType.Meter_NX_IconHeadPosition, interval);
            MetersProcessAdd(APIValueType.VoiceBeamChanged, APIMeterValueType.Meter_Voice_Beam, interval);
            MetersProcessAdd(APIValueType.RecordLevelChanged, APIMeterValueType.Meter_Record_InputLevel, interval);
            MetersProcessAdd(APIValueType.VoiceAeqChanged, APIMeterValueType.Meter_Voice_Aeq, interval, true);
            MetersProcessAdd(APIValueType.VoiceAnalyzerChanged, APIMeterValueType.Meter_Voice_Analyzer, interval, true);
            MetersProcessAdd(APIValueType.NXMainHeadChanged, APIMeterValueType.Meter_NX_MainHeadPosition, interval, true);
            MetersProcessAdd(APIValueType.NXTrackerStatus, APIMeterValueType.Meter_NX_TrackingStatus, interval, true);
            MetersProcessAdd(APIValueType.RecordWaveformChanged, APIMeterValueType.Meter_Record_Waveform, interval, true);
        }

        /// <summary>
        /// Stops the WavesAPI.
        /// </summary>
        public static bool Uninitialize()
        {
            // Meters are stopped first so that no tick keeps polling the back end while it is
            // being released.
            if (m_MetersProcess != null)
            {
                foreach (MetersProcess process in m_MetersProcess.Values)
                {
                    process.Stop();
                }
            }

            bool success = WavesAPI.Uninitialize();
            // IsInitialized turns false only when the back end reports success. If
            // uninitialization fails it stays true, although the meters are already stopped.
            m_WavesAPIInitialized = !success;

            return success;
        }

        /// <summary>
        /// NotSet returns 0 without calling the back end. ControlLayer also returns 0 on a failed
        /// read, so a 0 result alone cannot tell these cases apart.
        /// </summary>
        public static double GetValue(APIValueType type)
        {
            double value = 0;
            if (type != APIValueType.NotSet)
            {
                value = WavesAPI.GetParameter(type);
            }
            return value;
        }

        public static bool SetValue(APIValueType type, double value)
        {
            bool writeSucceeded = false;
            if (type != APIValueType.NotSet)
            {
                writeSucceeded = WavesAPI.SetParameter(type, value);
            }

            return writeSucceeded;
        }

        /// <summary>
        /// The value goes through ObjectToVal first. Any type it does not handle, such as a string
        /// or a float, is written as 0.
        /// </summary>
        public static bool SetValue(APIValueType type, object value)
        {
            bool writeSucceeded = false;
            if (type != APIValueType.NotSet)
            {
                double dValue = ObjectToVal(value);
                writeSucceeded = WavesAPI.SetParameter(type, dValue);
            }

            return writeSucceeded;
        }

        /// <summary>
        /// Returns one entry per non-empty output name in the index range 40 up to the smaller of
        /// (output count - 1) and 99. For example, with an output count of 43, indices 40, 41 and
        /// 42 are read.
        /// </summary>
        public static Dictionary<AudioInputType, string> GetTorritixOutputDevice()
        {
            Dictionary<AudioInputType, string> pairCollection = new Dictionary<AudioInputType, string>();

            uint nOutputModeCount = 0;
            uint nSoundModeCount = 0;
            int offset = 0;

            // The bool result is not checked. If the back end has no handle, ControlLayer leaves
            // both counts at 0, the loop never runs and the dictionary comes back empty.
            Preset_GetCount(ref nOutputModeCount, ref nSoundModeCount);

            // Start after the default output count and read the name of each vendor output.
            for (uint i = TorritixDeviceName.TORRITIX_DEVICE_START_INDEX; i < nOutputModeCount && i <= TorritixDeviceName.TORRITIX_DEVICE_END_INDEX; i++)
            {
                string str = Preset_GetOutputName(TorritixDeviceName.TORRITIX_DEVICE_NAME_BUFFER_SIZE, i);

                if (!string.IsNullOrEmpty(str))
                {
                    // offset grows on every pass, including passes with an empty name, so the key
                    // always equals the index read. If index 41 has no name, 42 is still keyed as
                    // 42 and 41 is simply absent.
                    AudioInputType deviceType = (AudioInputType)((int)TorritixDeviceName.TORRITIX_DEVICE_START_INDEX + offset);
                    pairCollection.Add(deviceType, str);
                }
                offset++;
            }
            return pairCollection;
        }

        /// <summary>
        /// Returns an empty string when the back end gives no name for index 100.
        /// </summary>
        public static string GetCustomDeviceName()
        {
            uint index = CustomDeviceName.CUSTOM_DEVICE_INDEX;
            return Preset_GetOutputName(CustomDeviceName.CUSTOM_DEVICE_NAME_BUFFER_SIZE, index);
        }

        /// <summary>
        /// Send the buffer size and id of preset to get the name of it.
        /// </summary>
        public static string Preset_GetOutputName(uint nBufferSize, uint nOutputMode)
        {
            string outputString = "";

            // The StringBuilder is created with a capacity of nBufferSize characters, and the same
            // number is passed as the size. The back end's success flag is ignored, so an unfilled
            // buffer yields an empty string.
            System.Text.StringBuilder buffer = new System.Text.StringBuilder((int)nBufferSize);
            WavesAPI.Preset_GetOutputName(buffer, nBufferSize, nOutputMode);
            if (buffer.Length != 0)
            {
                outputString = buffer.ToString();
            }

            return outputString;
        }

        /// <summary>
        /// Gets preset count.
        /// </summary>
        public static bool Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount)
        {
            return WavesAPI.Preset_GetCount(ref nOutputModeCount, ref nSoundModeCount);
        }

        /// <summary>
        /// Parameter can be: PARAMETER_CHUNK_STATIC,
        ///                   PARAMETER_CHUNK_DYNAQ,
        ///                   PARAMETER_CHUNK_BOOST_EQ
        /// </summary>
        public static bool SetChunk(ChunkValueType type, object obj)
        {
            // The enum value is passed as its uint number. ControlLayer decides how to marshal obj
            // from its runtime type.
            return WavesAPI.SetChunk((uint)type, obj);
        }

        /// <summary>
        /// The caller owns buffer. size goes in as the buffer's capacity and comes back as whatever
        /// the back end writes into it.
        /// </summary>
        public static bool GetChunk(ChunkValueType type, IntPtr buffer, ref ulong size)
        {
            return WavesAPI.GetChunk((uint)type, buffer, ref size);
        }

        /// <summary>
        /// Set API value from the control and set the other GUI controls.
        /// </summary>
        public static bool SetAPIValueAndUpdateGUIControl(APIValueType type, object value)
        {
            // The controls are refreshed even when the write fails. They receive the original
            // object, and each control interface converts it in its own way.
            bool writeSucceeded = false;
            if (type != APIValueType.NotSet)
            {
                writeSucceeded = WavesAPI.SetParameter(type, ObjectToVal(value));
                SetGUIControlFromAPIValue(type, value);
            }
            return writeSucceeded;
        }

        /// <summary>
        /// Save the controls values to relate them to the correct api values.
        /// </summary>
        public static void LoadControlValueType(object control, APIValueType apiType)
        {
            // Only one group exists per API type. A repeat registration of the same control object
            // is ignored inside AddControl.
            ControlAPIType controlAPIType = ControlAPITypes.Find(p => p.APIType == apiType);
            if (controlAPIType == null)
            {
                controlAPIType = new ControlAPIType(control, apiType);
                APIConnector.ControlAPITypes.Add(controlAPIType);
            }
            else
            {
                controlAPIType.AddControl(control, apiType);
            }

            // The current back-end value is read and pushed to every control in the group, not
            // only the newly added one, so all of them stay in step.
            double value = APIConnector.GetValue(apiType);
            SetGUIControlFromAPIValue(controlAPIType, apiType, value);
        }

        /// <summary>
        /// Set all GUI controls values from the API values.
        /// </summary>
        public static void LoadAllGUIControlsFromAPIValues()
        {
            // Makes one GetValue round trip per registered API type. Used for a full reload after
            // a preset change.
            foreach (var controlAPIType in ControlAPITypes)
            {
                APIValueType apiValue = controlAPIType.APIType;
                double value = APIConnector.GetValue(apiValue);
                SetGUIControlFromAPIValue(controlAPIType, apiValue, value);
            }
        }

        /// <summary>
        /// Save the controls values to relate them to the correct api value.
        /// </summary>
        public static void LoadControlMeterType(IWavesMeter control, APIMeterValueType type)
        {
            ControlAPIMeterTypes[type] = control;
        }

        /// <summary>
        /// Gets the APIValueType from the specified GUI control.
        /// </summary>
        public static APIValueType GetGUIControlAPIValueType(object control)
        {
            APIValueType controlAPIType = APIValueType.NotSet;
            try
            {
                List<ControlAPIType> controlsAPIType = ControlAPITypes;
                if (controlsAPIType != null)
                {
                    ControlAPIType cat = controlsAPIType.Find(p => p.Contains(control));
                    if (cat != null)
                    {
                        controlAPIType = cat.APIType;
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
            return controlAPIType;
        }

        /// <summary>
        /// Set API value by the control and set the other GUI controls with the API type of the GUI Control.
        /// </summary>
        public static void SetValueByControlAPI(object control, object value)
        {
            List<ControlAPIType> controlsAPIType = ControlAPITypes;
            if (controlsAPIType != null)
            {
                ControlAPIType controlAPIType = controlsAPIType.Find(p => p.Contains(control));
                if (controlAPIType != null)
                {
                    APIValueType type = controlAPIType.APIType;
                    SetValue(type, value);

                    //Set other GUI controls
                    if (controlAPIType.Controls.Count > 1)
                    {
                        foreach (ControlAPIType.ControlAPI controlApi in controlAPIType.Controls)
                        {
                            if (controlApi.Control != control)
                            {
                                SetGUIControlValue(controlApi, type, value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Set control's value from the API value.
        /// </summary>
        public static void SetGUIControlFromAPIValue(ControlAPIType controlAPIType, APIValueType type, object value)
        {
            // An exception from one control ends the loop, so the remaining controls in the list
            // are not updated. The error is reported through AppHelper.
            try
            {
                if (controlAPIType != null)
                {
                    foreach (ControlAPIType.ControlAPI controlApi in controlAPIType.Controls)
                    {
                        SetGUIControlValue(controlApi, type, value);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Set GUI control value
        /// </summary>
        public static void SetGUIControlValue(ControlAPIType.ControlAPI controlApi, APIValueType type, object value)
        {
            object control = controlApi.Control;

            if (controlApi.Interface == ControlAPIType.ControlInterface.IWavesControlAPIValue)
            {
                IWavesControlAPIValue controlInt = (IWavesControlAPIValue)control;
                // Both sides are object, so != compares references. Two separately boxed values
                // that are numerically equal still reach SetAPIValue.
                if (controlInt.GetAPIValue(type) != value)
                {
                    controlInt.SetAPIValue(type, value);
                }
            }
            else if (controlApi.Interface == ControlAPIType.ControlInterface.IWavesControlInt)
            {
                IWavesControlInt controlInt = control as IWavesControlInt;
                // ObjectToInt parses value.ToString(). For example, a double 2.0 prints as "2" and
                // gives 2, while 2.5 prints as "2.5", fails to parse and gives 0.
                int newValue = ObjectToInt(value);
                if (controlInt.Value != newValue)
                {
                    controlInt.Value = newValue;
                }
            }
            else if (controlApi.Interface == ControlAPIType.ControlInterface.IWavesControlBool)
            {
                IWavesControlBool controlInt = (IWavesControlBool)control;
                bool boolValue = ObjectToBool(value);
                // Unlike the int cases, the value is assigned without first comparing it to the
                // current one.
                controlInt.Value = boolValue;
            }
            else if (controlApi.Interface == ControlAPIType.ControlInterface.IWavesMenuCmd)
            {
                IWavesMenuCmd controlInt = control as IWavesMenuCmd;
                int newValue = ObjectToInt(value);
                if (controlInt.Value != newValue)
                {
                    controlInt.Value = newValue;
                }
            }
            else if (control.GetType() == typeof(ComboBox))
            {
                ComboBox cntrCombo = control as ComboBox;
                int newVal = ObjectToInt(value);

                // A ComboBox may only be touched on its own dispatcher thread. When called from
                // another thread, Invoke runs the update there and blocks the caller until it
                // finishes.
                Dispatcher dispatcher = cntrCombo.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    // An index past the last item is ignored. A value of -1 passes the check and
                    // clears the selection.
                    if (cntrCombo.SelectedIndex != newVal && newVal < cntrCombo.Items.Count)
                    {
                        cntrCombo.SelectedIndex = newVal;
                    }
                }
                else
                {
                    dispatcher.Invoke(
                        DispatcherPriority.Normal,
                        new Action(
                        delegate ()
                        {
                            if (cntrCombo.SelectedIndex != newVal && newVal < cntrCombo.Items.Count)
                            {
                                cntrCombo.SelectedIndex = newVal;
                            }
                        }
                    ));
                }
            }
        }

        /// <summary>
        /// Set GUI controls the correct value from their API Type.
        /// </summary>
        public static void SetGUIControlFromAPIValue(APIValueType type, object value)
        {
            List<ControlAPIType> controlsAPIType = ControlAPITypes;
            if (controlsAPIType != null)
            {
                // Finds the group bound to this API type; types with no registered controls are
                // ignored.
                ControlAPIType controlAPIType = controlsAPIType.Find(p => p.APIType == type);
                if (controlAPIType != null)
                {
                    foreach (ControlAPIType.ControlAPI controlApi in controlAPIType.Controls)
                    {
                        SetGUIControlFromAPIValue(controlAPIType, type, value);
                    }
                }
            }
        }

        /// <summary>
        /// Set control's value from the control API.
        /// </summary>
        public static void SetGUIControlFromAPIValue(object control, object value)
        {
            List<ControlAPIType> controlsAPIType = ControlAPITypes;
            if (controlsAPIType != null)
            {
                ControlAPIType controlAPIType = controlsAPIType.Find(p => p.Contains(control));
                if (controlAPIType != null)
                {
                    APIValueType type = controlAPIType.APIType;
                    SetGUIControlFromAPIValue(controlAPIType, type, value);
                }
            }
        }

        /// <summary>
        /// Returns null when no control has been registered for the type.
        /// </summary>
        public static ControlAPIType GetGUIControlFromAPIType(APIValueType type)
        {
            List<ControlAPIType> controlsAPIType = ControlAPITypes;
            if (controlsAPIType != null)
            {
                ControlAPIType controlAPIType = controlsAPIType.Find(p => p.APIType == type);
                return controlAPIType;
            }
            return null;
        }

        public static uint TypeToUInt(APIValueType type)
        {
            return (uint)type;
        }

        /// <summary>
        /// Enum.ToObject does not validate its input. A number with no matching member becomes an
        /// undefined APIValueType value rather than NotSet.
        /// </summary>
        public static APIValueType UIntType(uint parameter)
        {
            return (APIValueType)Enum.ToObject(typeof(APIValueType), parameter);
        }

        /// <summary>
        /// Any non-zero value is true, including NaN, because NaN != 0.
        /// </summary>
        public static bool ValueToBool(double value)
        {
            if (value != 0)
            {
                return true;
            }
            return false;
        }

        public static double BoolToValue(bool value)
        {
            if (value == true)
            {
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// A boxed bool is unboxed directly. Anything else goes through ObjectToInt, so 1 or "1"
        /// gives true, but a double 0.5 prints as "0.5", fails to parse and gives false.
        /// </summary>
        public static bool ObjectToBool(object value)
        {
            if (value.GetType() == typeof(bool))
            {
                return (bool)value;
            }
            else if (APIConnector.ObjectToInt(value) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// int.TryParse sets val to 0 on failure, so any text that is not an integer gives 0. For
        /// example, true prints as "True" and gives 0, and an enum prints its member name and also
        /// gives 0.
        /// </summary>
        public static int ObjectToInt(object value)
        {
            int val = 0;
            if (value != null)
            {
                int.TryParse(value.ToString(), out val);
            }
            return val;
        }

        /// <summary>
        /// Converts only exact double, int, bool and enum values; every other type, and null, gives
        /// 0. The enum branch unboxes to int, which requires the enum's underlying type to be int.
        /// </summary>
        public static double ObjectToVal(object value)
        {
            double val = 0;
            if (value != null)
            {
                if (value.GetType() == typeof(double))
                {
                    val = (double)value;
                }
                else if (value.GetType() == typeof(int))
                {
                    val = (int)value;
                }
                else if (value.GetType() == typeof(bool))
                {
                    val = BoolToValue((bool)value);
                }
                else if (value is Enum)
                {
                    val = (int)value;
                }
            }
            return val;
        }

        /// <summary>
        /// Returns a bool value that defines if the specified control type contains the specified interface type.
        /// </summary>
        public static bool IsInterface(Type controlType, Type InterfaceType)
        {
            bool interfaceFound = false;
            if (controlType == InterfaceType)
            {
                interfaceFound = true;
            }
            else
            {
                foreach (Type type in controlType.GetInterfaces())
                {
                    if (type == InterfaceType)
                    {
                        interfaceFound = true;
                        break;
                    }
                }
            }
            return interfaceFound;
        }

        /// <summary>
        /// Returns milliseconds from the specified ticks.
        /// </summary>
        public static long TicksToMillisecond(long ticks)
        {
            // Integer division truncates; at 10,000 ticks per millisecond, 15,000 ticks gives 1
            // ms.
            long mils = ticks / TimeSpan.TicksPerMillisecond;
            return mils;
        }

        /// <summary>
        /// Returns ticks from the specified milliseconds.
        /// </summary>
        public static long MillisecondToTicks(long millisecond)
        {
            long ticks = millisecond * TimeSpan.TicksPerMillisecond;
            return ticks;
        }

        /// <summary>
        /// Returns the time in string format from the specified ticks.
        /// </summary>
        public static string TicksToStringTime(long ticks)
        {
            // Ticks outside the DateTime range, negative ones included, give "00:00". Only the
            // time of day is shown, so whole days are dropped. For example, 900,000,000 ticks (90
            // s) gives "01:30", and 3,661 s gives "01:01:01".
            string text = "00:00";
            if (ticks >= DateTime.MinValue.Ticks && ticks <= DateTime.MaxValue.Ticks)
            {
                DateTime dt = new DateTime(ticks);
                if (dt.Hour > 0)
                {
                    text = dt.ToString("HH:mm:ss");
                }
                else
                {
                    text = dt.ToString("mm:ss");
                }
            }
            return text;
        }

        public static void PauseAllMetersProcess(bool resume)
        {
            if (m_MetersProcess != null)
            {
                foreach (KeyValuePair<APIMeterValueType, MetersProcess> process in m_MetersProcess)
                {
                    // The record waveform meter is excluded here. It is paused and resumed only
                    // through RecordWaveformMetersProcess.
                    if (process.Key != APIMeterValueType.Meter_Record_Waveform)
                    {
                        if (resume == true)
                        {
                            process.Value.Resume();
                        }
                        else
                        {
                            process.Value.Pause();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A meter type that was never added is ignored, as is any call made before Initialize.
        /// </summary>
        public static void PauseMeterProcess(APIMeterValueType meter, bool resume)
        {
            if (m_MetersProcess != null && m_MetersProcess.ContainsKey(meter))
            {
                MetersProcess process = m_MetersProcess[meter];
                if (resume == true)
                {
                    process.Resume();
                }
                else
                {
                    process.Pause();
                }
            }
        }

        public static void StartMeterProcess(APIMeterValueType meter, bool start)
        {
            if (m_MetersProcess != null && m_MetersProcess.ContainsKey(meter))
            {
                MetersProcess process = m_MetersProcess[meter];
                if (start == true)
                {
                    process.Start();
                }
                else
                {
                    process.Stop();
                }
            }
        }

        public static void RecordWaveformMetersProcess(bool startProcess)
        {
            // Uses pause and resume rather than start and stop, matching the waveform meter's
            // creation through StartPause in Initialize.
            PauseMeterProcess(APIMeterValueType.Meter_Record_Waveform, startProcess);
        }

        public static void NXHeadPositionMetersProcess(bool startProcess)
        {
            // Both head-position meters are started or stopped together, although only the main
            // one was created paused.
            StartMeterProcess(APIMeterValueType.Meter_NX_IconHeadPosition, startProcess);
            StartMeterProcess(APIMeterValueType.Meter_NX_MainHeadPosition, startProcess);
        }

        public static bool IsCaptureInputType(AudioInputType type)
        {
            if (AudioInputType.ExternalMic == type || AudioInputType.LineIn == type)
            {
                return true;
            }
            return false;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// A meter type that already exists is not added again. The handler is attached before
        /// Start so the first tick reaches it. Errors are reported rather than thrown, so one
        /// failing meter does not prevent the next call from Initialize.
        /// </summary>
        private static void MetersProcessAdd(APIValueType checkAPIValue, APIMeterValueType meterValue, int interval, bool pause = false)
        {
            try
            {
                if (!m_MetersProcess.ContainsKey(meterValue))
                {
                    MetersProcess process = new MetersProcess(checkAPIValue, meterValue, interval);
                    process.UpdateMeterValues += MetersProcess_UpdateMeterValues;

                    m_MetersProcess[meterValue] = process;

                    if (pause == false)
                    {
                        process.Start();
                    }
                    else
                    {
                        process.StartPause();
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        
        /// <summary>
        /// Hands the meter the float array that the back end registered for this type. Ticks for
        /// meter types with no registered control do nothing.
        /// </summary>
        private static void MetersProcess_UpdateMeterValues(APIMeterValueType type)
        {
            try
            {
                if (ControlAPIMeterTypes.ContainsKey(type))
                {
                    IWavesMeter iMeter = ControlAPIMeterTypes[type];
                    if (iMeter != null)
                    {
                        float[] values = WavesAPI.GetMeterShareData(type);
                        iMeter.SetMeterValus(values);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Callback from API values.
        /// </summary>
        private static void WavesAPI_ValueCallbackFromAPIToLayer(APIValueType type, double value)
        {
            if (type != APIValueType.NotSet)
            {
                SetGUIControlFromAPIValue(type, value);
                if (APIValueChanged != null)
                {
                    APIValueChanged(type, value);
                }
            }
            else
            {
                LoadAllGUIControlsFromAPIValues();
            }
        }

        #endregion

        /// <summary>
        /// This class determines the control and it's interface with the given type of API.
        /// </summary>
        public class ControlAPIType
        {
            public enum ControlInterface
            {
                NotSet,
                IWavesMenuCmd,
                IWavesControl,
                IWavesControlInt,
                IWavesControlBool,
                IWavesControlAPIValue,
            }

            /// <summary>
            /// Pairs a control object with the interface used to write values into it.
            /// </summary>
            public class ControlAPI
            {
                public object Control;
                public ControlInterface Interface;

                public ControlAPI(object control, ControlInterface interf)
                {
                    Control = control;
                    Interface = interf;
                }
            }

            public APIValueType APIType;
            public List<ControlAPI> Controls = new List<ControlAPI>();

            public ControlAPIType(object control, APIValueType apiType)
            {
                this.AddControl(control, apiType);
            }

            /// <summary>
            /// APIType is overwritten with the type given. A control already present, compared by
            /// reference, is not added a second time.
            /// </summary>
            public void AddControl(object control, APIValueType apiType)
            {
                this.APIType = apiType;
                if (!this.Controls.Exists(p => p.Control == control))
                {
                    ControlInterface controlInterface = ControlAPIType.GetControlInterface(control);
                    this.Controls.Add(new ControlAPI(control, controlInterface));
                }
            }

            public bool Contains(object control)
            {
                if (this.Controls.Find(p => p.Control == control) != null)
                {
                    return true;
                }
                return false;
            }

            /// <summary>
            /// The checks run in a fixed order and the first match wins. A control implementing
            /// both IWavesControlAPIValue and IWavesControlInt is treated as IWavesControlAPIValue,
            /// and one with none of these interfaces gets NotSet.
            /// </summary>
            public static ControlInterface GetControlInterface(object control)
            {
                ControlInterface controlInterface = ControlInterface.NotSet;
                if (APIConnector.IsInterface(control.GetType(), typeof(IWavesControlAPIValue)))
                {
                    controlInterface = ControlInterface.IWavesControlAPIValue;
                }
                else if (APIConnector.IsInterface(control.GetType(), typeof(IWavesControlInt)))
                {
                    controlInterface = ControlInterface.IWavesControlInt;
                }
                else if (APIConnector.IsInterface(control.GetType(), typeof(IWavesControlBool)))
                {
                    controlInterface = ControlInterface.IWavesControlBool;
                }
                else if (APIConnector.IsInterface(control.GetType(), typeof(IWavesMenuCmd)))
                {
                    controlInterface = ControlInterface.IWavesMenuCmd;
                }
                else if (APIConnector.IsInterface(control.GetType(), typeof(IWavesControl)))
                {
                    controlInterface = ControlInterface.IWavesControl;
                }
                return controlInterface;
            }
        }
    }
}
