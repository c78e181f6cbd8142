/*
 * Implements IAPI entirely in process, with in-memory values and generated data. Initialize seeds
 * a list of TestValue pairs that GetParameter and SetParameter read and write. SetParameter echoes
 * each change back through ValueCallbackFromAPIToLayer, including synthetic recorder status
 * events. GetMeterShareData returns random meter arrays. GetChunk serves the files found in a
 * folder under the user profile, using a two-call size-then-copy exchange. A nested TestThread
 * runs a DispatcherTimer whose events are forwarded to the same callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Xaml;
using System.Windows.Threading;

namespace AlriNo
{
    using AlriNo.MediaRecorder;

    class TestAPI : IAPI
    {

        #region DATA
        /// <summary>
        /// Parameter store; only the types added in Initialize exist here.
        /// </summary>
        List<TestValue> m_Values;
        /// <summary>
        /// List kept by the sizing call of GetChunk for the following copy call; null when no size
        /// request is pending.
        /// </summary>
        private RecordFiles? m_RecordsList;
        private bool m_RunTestThread = true;
        private TestThread m_TestThread;
        #endregion

        #region IAPI members
        /// <summary>
        /// The path, connection and callback arguments are ignored. Each call rebuilds the list
        /// from scratch, so earlier SetParameter changes are lost. Seeds include SystemVolume 70,
        /// RecordLouder 95 and RecordReverb 25.
        /// </summary>
        public void Initialize(string path = "", string strConenction = "", bool bRegisterPresetChangedCallback = true)
        {
            m_Values = new List<TestValue>();
            m_Values.Add(new TestValue(APIValueType.SystemVolume, 70));
            m_Values.Add(new TestValue(APIValueType.AudioPower, 1));
            m_Values.Add(new TestValue(APIValueType.AudioMaxxBass, -50));
            m_Values.Add(new TestValue(APIValueType.AudioDetails, 75));
            m_Values.Add(new TestValue(APIValueType.AudioMidnight, 1));
            m_Values.Add(new TestValue(APIValueType.AudioRevive, 1));
            m_Values.Add(new TestValue(APIValueType.AudioRNoise, 1));
            m_Values.Add(new TestValue(APIValueType.AudioNoiseRider, 1));
            m_Values.Add(new TestValue(APIValueType.AudioInput, 13));
            m_Values.Add(new TestValue(APIValueType.AudioLevelChanged, 1));
            m_Values.Add(new TestValue(APIValueType.VoicePower, 1));
            m_Values.Add(new TestValue(APIValueType.VoiceInput, 0));
            m_Values.Add(new TestValue(APIValueType.VoiceBeamChanged, 1));
            m_Values.Add(new TestValue(APIValueType.VoiceAeqChanged, 1));
            m_Values.Add(new TestValue(APIValueType.VoiceAnalyzerChanged, 1));
            m_Values.Add(new TestValue(APIValueType.SpeechEffectChanged, 1));
            m_Values.Add(new TestValue(APIValueType.RecordReverb, 25));
            m_Values.Add(new TestValue(APIValueType.RecordLouder, 95));
            m_Values.Add(new TestValue(APIValueType.RecordBrighter, 45));
            m_Values.Add(new TestValue(APIValueType.RecordPitchShift, 50));
            m_Values.Add(new TestValue(APIValueType.RecordLevelChanged, 1));
            m_Values.Add(new TestValue(APIValueType.RecordWaveformChanged, 1));
            m_Values.Add(new TestValue(APIValueType.NXPower, 1));
            m_Values.Add(new TestValue(APIValueType.NXIconHeadChanged, 1));
            m_Values.Add(new TestValue(APIValueType.NXMainHeadChanged, 1));
            m_Values.Add(new TestValue(APIValueType.NXPreset, 3));
            m_Values.Add(new TestValue(APIValueType.NXUpMix, 1));
            m_Values.Add(new TestValue(APIValueType.NXAudioChannels, 0));
            m_Values.Add(new TestValue(APIValueType.NXTrackerStatus, 1));
            m_Values.Add(new TestValue(APIValueType.NXDimensionState, 0));
            m_Values.Add(new TestValue(APIValueType.CaptureDeviceState, 1));
            m_Values.Add(new TestValue(APIValueType.RenderMuteState, 1));
            m_Values.Add(new TestValue(APIValueType.RenderDeviceState, 1));
            m_Values.Add(new TestValue(APIValueType.SurroundAudioChannels, 2));
            m_Values.Add(new TestValue(APIValueType.AudioVoip, 1));
            m_Values.Add(new TestValue(APIValueType.AudioUGC, 1));
            m_Values.Add(new TestValue(APIValueType.SaveBatteryMode, 0));
            m_Values.Add(new TestValue(APIValueType.LowBatteryLevel, 0));
            m_Values.Add(new TestValue(APIValueType.CustomDevice, 0));
            m_Values.Add(new TestValue(APIValueType.MaxxSense, 1));
            m_Values.Add(new TestValue(APIValueType.VoiceWFC, 0));
            m_Values.Add(new TestValue(APIValueType.AppIsJJP, 0));
            m_Values.Add(new TestValue(APIValueType.ExternalModuleState, 1));

            // The new thread is subscribed before the previous one is stopped and replaced, so
            // repeated calls leave one running timer. A DispatcherTimer ticks only on a thread
            // whose dispatcher is running, so Initialize must be called from such a thread.
            if (m_RunTestThread) {
                var thread = new TestThread();
                thread.APIValueUpdated += Test_APIValueUpdated;
                m_TestThread?.Stop();
                m_TestThread = thread;
                thread.Start();
            }
        }
        public event ValueCallbackFromAPIToLayerHandler ValueCallbackFromAPIToLayer;
        /// <summary>
        /// Returns 0 for any type not seeded in Initialize, which cannot be told apart from a
        /// stored 0.
        /// </summary>
        public double GetParameter(APIValueType parameter)
        {
            double value = 0;
            var p = m_Values.Find(m => m.Type == parameter);
            if (p != null) {
                value = p.Value;
            }
            return value;
        }
        /// <summary>
        /// Stores the value only when the type is seeded; unseeded types are not added, so a later
        /// GetParameter still returns 0. Returns true in every case, and raises callbacks only when
        /// a handler is attached.
        /// </summary>
        public bool SetParameter(APIValueType parameter, double value)
        {
            var p = m_Values.Find(m => m.Type == parameter);
            if (p != null) {
                p.Value = value;
            }

            if (ValueCallbackFromAPIToLayer != null) {
                // AudioInput and AudioResetPreset raise NotSet with 0. A Recorder value is cast to
                // RecorderCommand: both start commands answer RecorderStarted, and Pause and
                // Resume both answer RecorderPaused. Other parameters get no specific event.
                switch (parameter) {
                case APIValueType.AudioInput:
                case APIValueType.AudioResetPreset:
                    ValueCallbackFromAPIToLayer(APIValueType.NotSet, 0);
                    break;
                case APIValueType.Recorder:
                    RecorderCommand recCmd = (RecorderCommand)value;
                    switch (recCmd) {
                    case RecorderCommand.StarAudioRecording:
                    case RecorderCommand.StartVideoRecording:
                        ValueCallbackFromAPIToLayer(APIValueType.RecorderStatus, (double)RecorderStatusType.RecorderStarted);
                        break;
                    case RecorderCommand.Pause:
                    case RecorderCommand.Resume:
                        ValueCallbackFromAPIToLayer(APIValueType.RecorderStatus, (double)RecorderStatusType.RecorderPaused);
                        break;
                    }
                    break;
                }
                // Every set ends with a TEST event carrying the raw value, after any specific
                // event above.
                ValueCallbackFromAPIToLayer(APIValueType.TEST, value);
            }
            return true;
        }

        /// <summary>
        /// Forwards TestThread events to ValueCallbackFromAPIToLayer subscribers; nothing happens
        /// when none are attached.
        /// </summary>
        private void Test_APIValueUpdated(APIValueType parameter, double value)
        {
            ValueCallbackFromAPIToLayer?.Invoke(parameter, value);
        }
        private double GetValue(APIValueType type)
        {
            return GetParameter(type);
        }
        private bool SetValue(APIValueType type, double value)
        {
            return SetParameter(type, value);
        }

        public bool IsConnectionActive()
        {
            return true;
        }
        /// <summary>
        /// Appends to the buffer without clearing it, and returns true even when buffer is null.
        /// </summary>
        public bool Preset_GetOutputName(StringBuilder buffer, uint nBufferSize, uint nOutputMode)
        {
            if (buffer != null) {
                string name = "";
                // Modes 40 to 99 map to the AudioInputType of the same value. Mode
                // 100 is "Custom Device". Any other mode appends "".
                if (nOutputMode >= APIConnector.TorritixDeviceName.TORRITIX_DEVICE_START_INDEX && nOutputMode <= APIConnector.TorritixDeviceName.TORRITIX_DEVICE_END_INDEX) { //40-99 render devices
                    name = ((AudioInputType)nOutputMode).ToString();
                }
                else if (nOutputMode == APIConnector.CustomDeviceName.CUSTOM_DEVICE_INDEX) { //custom device
                    name = "Custom Device";
                }
                buffer.Append(name);
            }
            return true;
        }
        /// <summary>
        /// Fixed counts: 45 output modes and no sound modes.
        /// </summary>
        public bool Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount)
        {
            nOutputModeCount = 45;
            nSoundModeCount = 0;
            return true;
        }

        /// <summary>
        /// Only stops the timer. The value list stays, so GetParameter keeps answering.
        /// </summary>
        public bool Uninitialize()
        {
            m_TestThread?.Stop();
            return true;
        }

        /// <summary>
        /// Each call builds a fresh Random. Arrays start with one element, and Meter_Voice_Analyzer
        /// gets 41. The branches below replace the array for the beam, AEQ, head-position, tracking
        /// and waveform meters. All other types reach the final loop, which fills every element
        /// with a whole number from 0 to 99.
        /// </summary>
        public float[] GetMeterShareData(APIMeterValueType meterType)
        {
            var rnd = new Random();
            var arr = new float[1];
            switch (meterType) {
            case APIMeterValueType.Meter_Audio_OutputLevel:
                arr = new float[1];
                break;
            case APIMeterValueType.Meter_Voice_Analyzer:
                arr = new float[41];
                break;
            case APIMeterValueType.Meter_Speech_Effect:
                arr = new float[1];
                break;
            case APIMeterValueType.Meter_Record_InputLevel:
                arr = new float[1];
                break;
            }
            var v = (float)rnd.Next(0, 100);
            // Random.Next excludes its upper bound, so the beam pair is an angle in -45..44 and a
            // second value in 10..179.
            if (meterType == APIMeterValueType.Meter_Voice_Beam) {
                arr = new float[2];
                v = (float)rnd.Next(-45, 45);
                arr[0] = v;
                v = (float)rnd.Next(10, 180);
                arr[1] = v;
            }
            else if (meterType == APIMeterValueType.Meter_Voice_Aeq) {
                // v is in 0..99, so TestData receives 0.00..0.99.
                arr = VoiceEQLine.TestData((float)(v / 100));
            }
            else if (meterType == APIMeterValueType.Meter_NX_IconHeadPosition || meterType == APIMeterValueType.Meter_NX_MainHeadPosition) {
                v = (float)rnd.Next(-90, 90);
                // Only yaw is randomized, in -90..89; pitch and roll stay 0. The main head adds
                // 180, so its yaw lies in 90..269; for example, -30 becomes 150.
                arr = new float[3]; //0 - yaw, 1 - pitch, 2 - roll
                arr[0] = Convert.ToSingle(v);
                if (meterType == APIMeterValueType.Meter_NX_MainHeadPosition) {
                    arr[0] += 180;
                }
            }
            else if (meterType == APIMeterValueType.Meter_NX_TrackingStatus) {
                // Reads TestThread's static tracker status, so every instance and every call see
                // the same value.
                v = TestThread.m_NXTrackerStatus;
                arr = new float[1];
                arr[0] = Convert.ToSingle(v);
            }
            else if (meterType == APIMeterValueType.Meter_Record_Waveform) {
                v = (float)rnd.Next(0, 100);
                // Pairs a level in 0.00..0.99 with the tick count divided by 1000; for example,
                // 123456 gives 123.456.
                long ticks = Win32Api.GetTickCount();
                arr = new float[2];
                arr[0] = (float)(v / 100);
                arr[1] = (float)(ticks / 1000d);
            }
            else {
                for (int i = 0; i < arr.Length; i++) {
                    v = (float)rnd.Next(0, 100);
                    arr[i] = Convert.ToSingle(v);
                }
            }
            return arr;
        }

        public bool SetChunk(uint parameter, object obj)
        {
            return true;
        }
        /// <summary>
        /// Only GetFileMetaDataList is served; other chunk types return true without touching size
        /// or the buffer. The caller first passes size 0 to learn the byte count, then calls again
        /// with a buffer of that size.
        /// </summary>
        public bool GetChunk(uint parameter, IntPtr pBuffer, ref ulong size)
        {
            ChunkValueType pa = (ChunkValueType)parameter;
            if (pa == ChunkValueType.GetFileMetaDataList) {
                RecordFiles rf;
                if (m_RecordsList == null) {
                    // When no list is cached, the folder is scanned; the sizing call keeps that list
                    // so the copy call writes the same file count it was sized for.
                    rf = GetRecords();
                }
                else {
                    rf = m_RecordsList.GetValueOrDefault();
                }
                // The layout is a 4-byte count followed by the RecordFile structures back to back.
                // Example: 3 files of S bytes each need 4 + 3S bytes, and file index 2 starts at
                // offset 4 + 2S.
                int n = rf.Buffer.Length;
                int sizeRecordFile = Marshal.SizeOf(default(RecordFile));
                int sizeArray = n * sizeRecordFile;
                int sizeUInt32 = 4; //sizeof(unsigned int)
                if (size > 0) {

                    // rf.Count is an int, so StructureToPtr writes exactly the 4 bytes reserved by
                    // sizeUInt32.
                    Marshal.StructureToPtr(rf.Count, pBuffer, false);
                    for (int i = 0; i < n; ++i) {
                        IntPtr item = new IntPtr(pBuffer.ToInt64() + sizeUInt32 + (sizeRecordFile * i));
                        Marshal.StructureToPtr(rf.Buffer[i], item, false);
                    }

                    // Clearing the cached list after a copy makes the next sizing call rescan the
                    // folder.
                    if (m_RecordsList != null) {
                        m_RecordsList = null;
                    }
                }
                else {
                    int sizeInBytes = sizeUInt32 + sizeArray;
                    size = (uint)sizeInBytes;                           
                    // Caching here ties the returned size to the list the copy call will write.
                    m_RecordsList = rf;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns one RecordFile per file, ordered by creation time with the oldest first, each
        /// carrying generated metadata. A missing folder gives Count 0 and an empty Buffer. On an
        /// exception the error goes to AppHelper.ErrorHandler and the records gathered so far are
        /// returned. rc is incremented alongside each added record, so Count tracks Buffer.Length.
        /// </summary>
        public RecordFiles GetRecords()
        {
            int rc = 0;
            var records = new List<RecordFile>();
            try {
                string path = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + @"\Videos\Waves";
                var di = new DirectoryInfo(path);
                if (di.Exists) {
                    var fa = di.GetFiles().Distinct().OrderBy(p => p.CreationTime).ToArray();
                    foreach (var f in fa) {
                        rc++;
                        RecordFile rec = new RecordFile() { FileName = f.FullName };
                        rec.Metadata = GetRecordFilePlaybackWavesData();
                        records.Add(rec);
                    }
                }
            }
            catch (Exception e) {
                AppHelper.ErrorHandler(e, true);
            }
            var ret = new RecordFiles() { Count = rc, Buffer = records.ToArray() };

            return ret;
        }

        /// <summary>
        /// Builds 500 points with times 0, 1000, ... 499000 and one random level from 0.00 to 0.99
        /// repeated at every point. Positions, duration and version are 0, and the five parameter
        /// slots are zero-filled.
        /// </summary>
        private RecordFileMetadata GetRecordFilePlaybackWavesData()
        {
            int level = new Random().Next(0, 100);
            var wLevel = new float[500];
            var rTime = new float[500];
            for (int i = 0; i < wLevel.Length; i++) {
                rTime[i] = (float)(i*1000);
                wLevel[i] = (float)(level/100d);
            }
            var mrf = new RecordFileMetadata() {
                Version = 0, StartPostion=0, EndPostion=0,
                ParameterIndexes = new uint[5],
                ParameterValues = new int[5],
                PlaybackTime = rTime, PlaybackLevel = wLevel, Duration = 0,
            };
            return mrf;
        }
        #endregion      

        class TestValue
        {
            public APIValueType Type;
            public double Value;
            public TestValue(APIValueType type, double val)
            {
                Type = type;
                Value = val;
            }
        }
        
        /// <summary>
        /// Wraps a DispatcherTimer that ticks every five seconds, each tick starting a new thread
        /// that runs OnValueChangedTimer. Stop halts the timer and Start resumes it.
        /// </summary>
        public class TestThread
        {
            static int m_ValueChangedTimerInterval = 5000;
            private DispatcherTimer ValueChangedTimer;
            public event ValueCallbackFromAPIToLayerHandler APIValueUpdated;

            public static int m_NXTrackerStatus = 0;
            public TestThread()
            {
                ValueChangedTimer = new DispatcherTimer();
                ValueChangedTimer.Tick += ValueChangedTimer_Tick;
                // This TimeSpan constructor takes milliseconds last, so 5000 gives five seconds.
                ValueChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, m_ValueChangedTimerInterval);
            }
            public void Start()
            {
                ValueChangedTimer.Start();
            }
            public void Stop()
            {
                ValueChangedTimer.Stop();
            }
            private void ValueChangedTimer_Tick(object sender, EventArgs e)
            {
                System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ThreadStart(OnValueChangedTimer));
                thread.Start();
            }
            void OnValueChangedTimer()
            {
                if (APIValueUpdated != null) {
                    Random rnd = new Random();
                }
            }
        }
    }
}
