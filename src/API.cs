using AlriNo.Common;
using AlriNo.Properties;
using System;
using System.Text;

namespace AlriNo
{
    /// <summary>
    /// Meter kinds requested through GetMeterShareData. The numbers are shared with the audio
    /// engine, so existing members keep their values and new ones go after the last.
    /// </summary>
    public enum APIMeterValueType
    {
        Meter_Audio_OutputLevel = 0,
        Meter_Voice_InputLevel = 1,
        Meter_Voice_Analyzer = 2,
        Meter_Voice_Aeq = 3,
        Meter_Voice_Beam = 4,
        Meter_Speech_Effect = 5,
        Meter_Record_InputLevel = 6,
        Meter_Record_Waveform = 7,
        Meter_NX_IconHeadPosition = 8,
        Meter_NX_MainHeadPosition = 9,
        Meter_NX_TrackingStatus = 10,
        Meter_Audio_ReducedProcessingIndication = 11,
        Meter_NX_SurroundActiveMeter = 12,
        Meter_NX_Surround = 13,
        Meter_NoiseGuard_VoiceDetected = 14,        
    }

    /// <summary>
    /// Link to the audio engine. Every setting goes through one double-valued get and set keyed by
    /// APIValueType, and larger data goes through the chunk calls keyed by a ChunkValueType cast to
    /// uint.
    /// </summary>
    internal interface IAPI
    {
        event ValueCallbackFromAPIToLayerHandler ValueCallbackFromAPIToLayer;
        
        /// <summary>
        /// All three arguments are optional, and by default the preset-changed callback is
        /// registered.
        /// </summary>
        void Initialize(string path = "",string strConenction="", bool bRegisterPresetChangedCallback = true);

        bool IsConnectionActive();

        bool Uninitialize();

        /// <summary>
        /// Every setting travels as a double, including on/off flags sent as 0 or 1 and enum-like
        /// codes, as noted on each APIValueType member.
        /// </summary>
        double GetParameter(APIValueType parameter);

        bool SetParameter(APIValueType parameter,double value);

        /// <summary>
        /// The caller owns the buffer and passes its capacity in nBufferSize.
        /// </summary>
        bool Preset_GetOutputName(StringBuilder buffer, UInt32 nBufferSize, UInt32 nOutputMode);
        /// <summary>
        /// Both counts are passed by reference so the callee can fill them in.
        /// </summary>
        bool Preset_GetCount(ref UInt32 nOutputModeCount, ref UInt32 nSoundModeCount);

        float[] GetMeterShareData(APIMeterValueType meterType);

        /// <summary>
        /// parameter is a ChunkValueType cast to uint, and the expected type of obj depends on that
        /// code.
        /// </summary>
        bool SetChunk(uint parameter, object obj);

        /// <summary>
        /// nSize is passed by reference, so it carries the buffer size in and can carry a size back
        /// out; pBuffer is memory the caller provides.
        /// </summary>
        bool GetChunk(uint nParameter, IntPtr pBuffer, ref UInt64 nSize);
    }

    /// <summary>
    /// Each member is a single bit from 0x1 to 0x200, so values can be combined into a mask, for
    /// example DTHeadset | DTHeadphone = 0x14. The enum has no [Flags] attribute, so ToString on a
    /// combination prints the number rather than the member names.
    /// </summary>
    public enum JackSenseDeviceType
    {
        DTMinIn = 0x00000001,
        DTLineIn = 0x00000002,
        DTHeadset = 0x00000004,
        DTTorritixSpeakers = 0x00000008,
        DTHeadphone = 0x00000010,
        DTExternalSpeakers = 0x00000020,
        DTSurroundSpeakersRear = 0x00000040,
        DTSurroundSpeakersLFE = 0x00000080,
        DTSurroundSpeakersSide = 0x00000100,
        DTLineOut = 0x00000200,
    }

    /// <summary>
    /// Members up to Television take implicit values 0 to 24, so inserting or reordering any of
    /// them shifts every later implicit value. Values 25 to 39 are unused.
    /// </summary>
    public enum AudioInputType
    {		
        InternalSpeakers,
        HeadphonesSmall,
        HeadphonesMedium,
        HeadphonesLarge,
        ExternalSpkrsSmall,
        ExternalSpkrsMedium,
        ExternalSpkrsLarge,
        ExternalMic,
        LineIn,
        HeadsetSmall,
        HeadsetMedium,
        HeadsetLarge,
        SurroundFrontSmall,
        SurroundFrontMedium,
        SurroundFrontLarge,
        SurroundLFECenterSmall,
        SurroundLFECenterMedium,
        SurroundLFECenterLarge,
        SurroundRearSmall,
        SurroundRearMedium,
        SurroundRearLarge,
        SurroundSidesSmall,
        SurroundSidesMedium,
        SurroundSidesLarge,
        Television,
        /// <summary>
        /// Numbering is explicit from here on, so TorritixSpeakersN equals 39 + N; for example
        /// TorritixSpeakers5 = 44.
        /// </summary>
        TorritixSpeakers1 = 40,
        TorritixSpeakers2 = 41,
        TorritixSpeakers3 = 42,
        TorritixSpeakers4 = 43,
        TorritixSpeakers5 = 44,
        TorritixSpeakers6 = 45,
        TorritixSpeakers7 = 46,
        TorritixSpeakers8 = 47,
        TorritixSpeakers9 = 48,
        TorritixSpeakers10 = 49,
        TorritixSpeakers11 = 50,
        TorritixSpeakers12 = 51,
        TorritixSpeakers13 = 52,
        TorritixSpeakers14 = 53,
        TorritixSpeakers15 = 54,
        TorritixSpeakers16 = 55,
        TorritixSpeakers17 = 56,
        TorritixSpeakers18 = 57,
        TorritixSpeakers19 = 58,
        TorritixSpeakers20 = 59,
        TorritixSpeakersAE2 = 100,
    }
    /// <summary>
    /// Parameter codes shared with the audio engine. The values are explicit and must not change.
    /// Codes 43 to 144 are not defined here, so the record group jumps from 42 to 145.
    /// </summary>
    public enum APIValueType : int
    {
        NotSet = 0,      // Used for testing only. Returns not supported while parameter is not set.
        SystemVolume = 1,                        // double --> 0 <= value <= 100
        AudioPower = 2,                          // double --> 0 or 1
        AudioMaxxBass = 3,                       // double --> 0 or 1
        AudioDetails = 4,                        // double --> 0 or 1
        AudioMidnight = 5,                       // double --> 0 or 1 (deleted)
        AudioWidth = 6,                          // double --> 0 or 1 (deleted)
        AudioRNoise = 7,                         // double --> 0 or 1
        AudioRevive = 8,                         // double --> 0 or 1 (deleted)
        AudioNoiseRider = 9,                     // double --> 0 or 1
        /// <summary>
        /// The ten bands take codes 10 to 19 in ascending order of the frequency in their names.
        /// </summary>
        AudioEQ31 = 10,                           // double --> -1 <= value <= 1 (icon position)
        AudioEQ63 = 11,                          // double --> -1 <= value <= 1 (icon position
        AudioEQ125 = 12,                         // double --> -1 <= value <= 1 (icon position
        AudioEQ250 = 13,                         // double --> -1 <= value <= 1 (icon position
        AudioEQ500 = 14,                         // double --> -1 <= value <= 1 (icon position
        AudioEQ1K = 15,                          // double --> -1 <= value <= 1 (icon position
        AudioEQ2K = 16,                          // double --> -1 <= value <= 1 (icon position
        AudioEQ4K = 17,                          // double --> -1 <= value <= 1 (icon position
        AudioEQ8K = 18,                          // double --> -1 <= value <= 1 (icon position
        AudioEQ16K = 19,                         // double --> -1 <= value <= 1 (icon position
        AudioInput = 20,                         // double --> source
        AudioLevelChanged = 21,                  // double --> 0 <= value <= 100
        AudioReducedProcessingChanged = 22,      // double --> 0 or 1
        AudioEQProfile = 23,                     // double --> -1 <= value <= 1
        VoiceAnalyzerChanged = 24,               // double --> 0 or 1
        VoicePower = 25,                         // double --> 0 or 1
        VoiceLevelChanged = 26,                  // double --> 0 <= value <= 100
        VoiceProfile = 27,                       // double --> -1 <= value <= 1
        VoiceInput = 28,                         // double --> source
        VoiceMicVolume = 29, // double --> 0 <= value <= 6 (0=0dB, 6==18dB)
        VoiceAeqChanged = 30,                    // double --> 0 or 1
        VoiceBeamChanged = 31,                   // double --> 0 or 1
        SpeechEffectChanged = 32,                // double --> 0 or 1
        RecordPower = 33,                        // double --> 0 or 1
        RecordReverb = 34,                       // double --> 0 or 1
        RecordLouder = 35,                       // double --> 0 or 1
        RecordBrighter = 36,                     // double --> 0 or 1
        RecordPitchShift = 37,                   // double --> 0, 12, -12
        RecordStatus = 38,                       // double --> 0 or 1
        RecordLevelChanged = 39,                 // double --> 0 <= value <= 100
        RecordWaveformChanged = 40,              // double --> 0 <= value <= 100
        RecordingMode = 41, // double --> see enum RecordingMode (AlriNo\Common\MaxxAudioTypes.cs)
        RecordAvailableTime = 42,		// double --> available time in seconds
        RecordMicVolume = 145, // double --> 0 <= value <= 6 (0=0dB, 6==18dB)
        NXPower = 146,  // double  --> 0 or 1
        NXIconHeadChanged = 147, // double
        NXMainHeadChanged = 148, // double
        NXPreset = 149,
        NXUpMix = 150,
        /// <summary>
        /// NXEnableState and NXActiveState use the same three-value scale.
        /// </summary>
        NXEnableState = 151,  // double 0-disable, 1 audio enable, 2 NX enable
        NXActiveState = 152,  // double 0-disable, 1 audio enable, 2 NX enable
        NXAudioChannels = 153,  // double 2(STLT), 4(SEFR), 6(FTSR)
        NXTrackerStatus = 154,
        NXDimensionState = 155,  // 2D or 3D
        WFCActive = 156,
        WavesRenderAPOInstalled = 157,
        WavesCaptureAPOInstalled = 158,
        CurrentActivePanel = 159,
        ExternalModuleState = 160,
        PreviewStatus   = 161,              // 0-3  
        PlaybackStatus  = 162,              // 0-3
        RecorderStatus  = 163,              // 0-3
        PlayerDuration  = 164,              // double
        PlayerPosition  = 165,              // double
        SwitchCamera  = 166,                // double: 0 or 1
        SwitchCameraEnabled = 167,             // double: 0 or 1
        Preview         = 168,              // NXVideoPreview object
        Playback        = 169,              // NXVideoPlayer object
        Recorder        = 170,              // NXVideoRecorder object
        PlabackVideoVisibleState = 171,        // double: 0 or 1
        RecorderVideoVisibleState = 172,        // double: 0 or 1
        MinimizeState = 173,                 // double: 0 or 1
        SmoothingMode = 174,                 // double: 
        CaptureDeviceState = 175,           // double: 0 -- device not used, 1 -- device used
        AudioResetPreset = 176,              // double: 1 -- a preset was reset, MainWindowGUI need to update the slider values
        CaptureMuteState = 177,             //double: 0 -- unmute, 1 -- mute
        RenderMuteState = 178,              //double: 0 -- unmute, 1 -- mute
        AudioVoip = 179,					//  double 0-UGCP 1-JJP
        AudioUGC = 180,
        MaxxSense = 181,
        JackIndex = 182,                    //double : jack index from 1 to 22 on the endpoint device(9,62,198,268)
        /// <summary>
        /// This encodes the same layouts as NXAudioChannels, but as 0, 1 and 2 instead of channel
        /// counts. The count is 2 × (code + 1); for example SEFR is 1 here and 4 there.
        /// </summary>
        SurroundAudioChannels = 183,   // double: 0 -- STLT 1 -- SEFR 2 -- FTSR
        AppIsJJP = 184,                 // double: 0 -- AlriNoGUI.exe 1 -- AlriNoJJ.exe
        SaveBatterySupport = 185,           // double: 0 -- no support 1 -- support battery mode
        SaveBatteryMode = 186,              // double: 0 -- Performance 1 -- Save Battery Mode
        LowBatteryLevel = 187,              // double: low battery level percentage. After a reboot , it was needed.
        CustomDevice            = 188,       // double: 0,1(XSNOTEBOOK) or more
        RenderDeviceState = 189,            // double: 0 -- unused, 1 -- used
        VoiceWFC  = 190,                   // double: 0l - WFC Disabled, 1 -- WFC Enabled
        AudioUpMix = 191,					// double: 0 or 1
        SystemVolumeNotification = 192,     // None -- double -- change for volume
        NxCameraDevice = 193,               // double: 0 -- no camera required, 1 -- camera required in NX panel
        NxRenderDevice = 194,               // double: 0 -- no nx render device required, 1 -- nx render device required in NX panel
        NxBufferSize = 195,                 // double: 0 -- no nx buffer size required, 1 -- nx buffer size required in NX panel
        NxCircumference = 196,              // double: 
        NxInterAuralArc = 197,              // double: -
        NxSweetSpot = 198,                  // double: -
        NxDeviceState = 199,                // double: 0 -- disabled, 1 -- enable
        NxSurroundActive = 200,             // double: 0 -- not active, 1 -- active
        NxCameraErrorCode = 201,            // double: 0 -- when application has no problem with camera, others -- some errors
        NxAutoUpmixOff = 202,               // do not support custom room size.
        TrackingMode = 203,                 // double: 0 - Portrait Mode, 1 - Landscape Mode
        NxIMUDevice = 204,                  // int --> eIMUDevices value ( see SensorCommon::IMUDevices )
        NxIMUDeviceBatteryLevel = 205,      // double --> bettery level
        NxIMUDeviceState = 206,             // double --> notify if device connection state change.
        NxDisplayBluetoothSettings = 207,   // double --> raise to pop up Windows Settings Bluetooth state
        ResetDetection = 208,               // double --> raise when detected device screw falls
        NxJackSense = 209,                  // double --> raise to MainWindowGUI to display the JackSense dialog
        NxJackSenseState = 210,             // double -->
        NxAppRunningState = 211,
        NxDisableState = 212,               // double --> 0 -- not disabled, 1 -- Audio or NX disable 
        NxSetCurrentDefaultAsOutputDevice = 213,        // double --> 0 -- not disabled in layer, 1 -- disable nx output device
        DoNotShowJackSenseDialog = 214,     // double --> 1 -- show dialog , 0 -- not show dialog
        BatterySupported                     = 215,  // double --> 0 -- no support, 1 -- support
        OffloadState = 216,
        JackSenseNotSupported = 217,        // double --> 0 -- no support , 1 -- support
        CurrentSoundMode = 218,             // double
        AudioDisableState = 219             , // double --> 0 -- abled , 1 -- disable
        TrackCamera = 220,                  // double --> 0 -- 1
        DoNotTranslate = 221,               // double --> 0 -- translate needed 1 -- donot need translate
        SupportPresetOrder = 222,               // double --> 0 -- no support
        DisabledNxEndpoints = 223,
        IsBigBuffer = 224,
        AppReload = 225,
        NxDefinition = 226,
        NxDRAState = 227,
        IsNXOSEnabled = 228,
        SmoothingMFX  = 229,
        GlobalPower = 230,                  // UI on/off
        IsDOPlatform = 231,
        GlobalVoiceProfile = 232,
        GlobalNXPower = 233,
        GlobalAudioPower = 234,
        GlobalVoicePower = 235,
        CaptureDisableState = 236,
        JackChangeOnMainGUILoaded = 237,    // double -- true , Show Jack Sense BI popup when MainGUI loading process over 
        IsTorritixPlatinumEnabled = 238,
        AudioMaxxBassPower = 239,
        AudioDetailsPower = 240,
        AudioMaxxDialogPower = 241,
        AudioMaxxDialogIntensity = 242,
        NoiseGatePower = 243,
        NoiseGateThreshold = 244,

        /// <summary>
        /// Each EQ group is one power code followed by ten band codes in the same order as
        /// AudioEQ31 to AudioEQ16K: Game 245 to 255, Mic 256 to 266, Chat 267 to 277. A band's
        /// offset from its power code is 1 to 10; for example GameAudioEQ1K = 245 + 6 = 251.
        /// </summary>
        GameAudioEQPower = 245,
        GameAudioEQ31 = 246,          
        GameAudioEQ63 = 247, 
        GameAudioEQ125 = 248, 
        GameAudioEQ250 = 249, 
        GameAudioEQ500 = 250,
        GameAudioEQ1K = 251,         
        GameAudioEQ2K = 252, 
        GameAudioEQ4K = 253, 
        GameAudioEQ8K = 254, 
        GameAudioEQ16K = 255,

        /// <summary>
        /// Same layout as the game group, so MicEQ1K = 256 + 6 = 262.
        /// </summary>
        MicEQPower = 256,
        MicEQ31 = 257,
        MicEQ63 = 258,
        MicEQ125 = 259,
        MicEQ250 = 260,
        MicEQ500 = 261,
        MicEQ1K = 262,
        MicEQ2K = 263,
        MicEQ4K = 264,
        MicEQ8K = 265,
        MicEQ16K = 266,

        /// <summary>
        /// Same layout again, so ChatAudioEQ1K = 267 + 6 = 273.
        /// </summary>
        ChatAudioEQPower = 267,
        ChatAudioEQ31 = 268,
        ChatAudioEQ63 = 269,
        ChatAudioEQ125 = 270,
        ChatAudioEQ250 = 271,
        ChatAudioEQ500 = 272,
        ChatAudioEQ1K = 273,
        ChatAudioEQ2K = 274,
        ChatAudioEQ4K = 275,
        ChatAudioEQ8K = 276,
        ChatAudioEQ16K = 277,

        TeamFocusPower = 278,
        TeamFocusPreset = 279,

        DefaultDeviceState = 280,
        NxRoomAmountIntensity = 281, // double -- read only

        HyperSensePower = 282,
        HyperSensePreset = 283,
        HyperSenseIntensity = 284,

        NumOfCameraDevices = 285, // double -- read only

        /// <summary>
        /// The eight channel power codes, 287 to 294, follow this meter-changed code without gaps.
        /// </summary>
        SurroundMeterChanged = 286,
        SurroundLeftChannelPower = 287,
        SurroundRightChannelPower = 288,
        SurroundCenterChannelPower = 289,
        SurroundLfeChannelPower = 290,
        SurroundRearLeftChannelPower = 291,
        SurroundRearRightChannelPower = 292,
        SurroundSidesLeftChannelPower = 293,
        SurroundSidesRightChannelPower = 294,

        GameChatMix = 295,
        ChatPreset = 296,

        RenderDefaultDeviceState = 297,
        GlobalNoiseGuard = 298,
        IsAutoMuteSupported = 299,

        NoiseGuardVoiceDetectedChanged = 300,
        NoiseGuardPower = 301,
        DOVersion = 302,

        /// <summary>
        /// Highest code defined, so a new code added after it leaves every existing number
        /// unchanged.
        /// </summary>
        TEST = 303,
    }
    // chunk parameter type
    public enum ChunkValueType
    {
        /// <summary>
        /// Codes 0 to 23 are contiguous and are passed as the uint parameter of SetChunk and
        /// GetChunk, so existing values must not move.
        /// </summary>
        WindowProperty = 0,
        PlayRange = 1,
        SetCaptureFileName = 2,
        SetPlayerFileName = 3,
        GetFileMetaDataList = 4,
        RemoveFile = 5,
        RecordingDirectory = 6,
        UpdateFileMetadata = 7,
        ExportFile = 8,
        RenameFile = 9,
        UserNotification = 10, // string --> see APIUserNotification
        CameraList = 11,
        RenderDeviceList = 12,
        BufferSizeList = 13,
        NxIMUDeviceList = 14,             // string --> see NxIMUDevice.  value format is 'nx device id' + "|" + 'nx device name'
        NxIMUDeviceName = 15,             // string --> IMU devices name
        NxIMUDeviceAutoCalibration = 16,  // string --> "Idle" or "Unsteady" or "Shaking" or "RotateSlow" or "MoveSlow" or "AutoCalibration" or "TimeOutCalibration" 
        NxIMUDeviceIdentify = 17,         // int --> eIMUDevices enum value
        DefaultRenderDevice = 18,
        MaxxAudioGUIType = 19,          
        RegistryString = 20,            // Read/Write registry
        RegistryDWORD = 21,             // Read/Write registry
        RenderEndpointIDString = 22,    
        CaptureEndpointIDString = 23,    
    }
}
