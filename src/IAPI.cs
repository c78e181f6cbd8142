using System;
using System.Text;

namespace AlriNo
{
    //********************************* CONSTANTS *************************
    //Chunk ValueTypes that are translated over from MaxUtils
    public enum ChunkValueType {
        /// <summary>
        /// Only this member has an explicit value, so every later value is its position. PlayRange
        /// is 1, SetCaptureFileName is 2, and the last member is 34. Inserting or reordering shifts
        /// every value after that point.
        /// </summary>
        WindowProperty = 0,
        PlayRange,                   // PlayRange  (start and stop on audio Slider thumb)
        SetCaptureFileName,          // Sets the file name of the path to capture from file
        SetPlayerFileName,           // Sets the file name of the path to play
        GetFileMetaDataList,         // Get the available file metadata list
        RemoveFile,                  // Remove a file (all data)
        RecordingDirectory,          // Recording directory path
        UpdateFileMetadata,          // UPdate file metadata
        ExportFile,                  // Create a copy of the file
        RenameFile,                  // Rename a file
        UserNotification,            // Notify the user
        CameraList,
        RenderDeviceList,            // Show a list of available render (output) devices
        BufferSizeList,              // Show a list of available buffer sizes
        NxIMUDeviceList,             // Show a list of all the available IMU devices
        NxIMUDeviceName,             // Show the active IMU device name
        NxIMUDeviceAutoCalibration,  // Signal to the active IMU device to auto calibrate
        NxIMUDeviceIdentify,         // Signal to the active IMU device to identify itself
        DefaultRenderDevice,
        MaxxAudioGUIType,
        RegistryString,
        RegistryDWORD,
        RenderEndpointIDString,
        CaptureEndpointIDString,
        CaptureDeviceList,
        JackEndpointIDString,
        EnrolledDeviceInfoList,
        CallbackEnrollmentDeviceInfo,
        SetEnrollmentDeviceInfo,
        UnEnrolledDeviceInfoList,
        DeleteEnrollmentDeviceInfo,
        NXPresetList,
        OutputDeviceList,
        OutputDevicePresetList,
        /// <summary>
        /// Appending after this member leaves all existing values unchanged. SetChunk takes a uint,
        /// so these members must be cast before the call.
        /// </summary>
        IsAPOEffectEnabledForThisEndpointIDString,
    };

    public enum APIValueType
    {
        /// <summary>
        /// NotSet is 0, which is default(APIValueType), so an unassigned field or variable of this
        /// type reads as NotSet.
        /// </summary>
        NotSet = 0,
        SystemVolume,
        AudioPower, 
        AudioMaxxBass,
        AudioDetails,
        AudioMidnight,
        AudioWidth,
        AudioRNoise,
        AudioRevive,
        AudioNoiseRider,
        AudioEQ31,
        AudioEQ63,
        AudioEQ125,
        AudioEQ250,
        AudioEQ500,
        AudioEQ1K,
        AudioEQ2K,
        AudioEQ4K,
        AudioEQ8K,
        AudioEQ16K,
        AudioInput,
        AudioLevelChanged,
        AudioReducedProcessingChanged,
        AudioEQProfile,
        VoiceAnalyzerChanged,
        VoicePower,
        VoiceLevelChanged,
        VoiceProfile,
        VoiceInput,
        VoiceMicVolume,
        VoiceAeqChanged,
        VoiceBeamChanged,
        SpeechEffectChanged,
        RecordPower,
        RecordReverb,
        RecordLouder,
        RecordBrighter,
        RecordPitchShift,
        RecordStatus,
        RecordLevelChanged,
        RecordWaveformChanged,
        RecordingMode,
        /// <summary>
        /// This member is 42, so values 43 through 144 are unassigned. If this first block grows
        /// past 144, its values collide with the block that starts at 145, and C# reports no error
        /// for duplicate enum values.
        /// </summary>
        RecordAvailableTime,

        // new items from MaxUtils
        RecordMicVolume = 145,
        /// <summary>
        /// Counting resumes from the explicit 145 above, so NXPower is 146 and NXIconHeadChanged is
        /// 147. Inserting a member anywhere in this block shifts every value after it.
        /// </summary>
        NXPower,
        NXIconHeadChanged,
        NXMainHeadChanged,
        NXPreset,
        NXUpMix,
        NXEnableState,
        NXActiveState,
        NXAudioChannels,
        NXTrackerStatus,
        NXDimensionState,
        WFCActive,
        WavesRenderAPOInstalled,
        WavesCaptureAPOInstalled,
        CurrentActivePanel,
        ExternalModuleState,
        PreviewStatus,
        PlaybackStatus,
        RecorderStatus,
        PlayerDuration,
        PlayerPosition,
        SwitchCamera,
        SwitchCameraEnabled,
        Preview,
        Playback,
        Recorder,
        PlabackVideoVisibleState,
        RecorderVideoVisibleState,
        MinimizeState,
        SmoothingMode,
        CaptureDeviceState,
        AudioResetPreset,
        CaptureMuteState,
        RenderMuteState,
        AudioVoip,
        AudioUGC,
        MaxxSense,
        JackIndex,
        SurroundAudioChannels,
        AppIsJJP,
        SaveBatterySupport,
        SaveBatteryMode,
        LowBatteryLevel,
        CustomDevice,
        RenderDeviceState,
        VoiceWFC,
        AudioUpMix,
        SystemVolumeNotification,
        NxCameraDevice,
        NxRenderDevice,
        NxBufferSize,
        NxCircumference,
        NxInterAuralArc,
        NxSweetSpot,
        NxDeviceState,
        NxSurroundActive,
        NxCameraErrorCode,
        NxAutoUpmixOff,
        TrackingMode,
        NxIMUDevice,
        NxIMUDeviceBatteryLevel,
        NxIMUDeviceState,
        NxDisplayBluetoothSettings,
        ResetDetection,
        NxJackSense,
        NxJackSenseState,
        NxAppRunningState,
        NxDisableState,
        NxSetCurrentDefaultAsOutputDevice,
        DoNotShowJackSenseDialog,
        BatterySupported,
        OffloadState,
        JackSenseNotSupported,
        CurrentSoundMode,
        AudioDisableState,
        TrackCamera,
        DoNotTranslate,
        SupportPresetOrder,
        DisabledNxEndpoints,
        IsBigBuffer,
        AppReload,
        NxDefinition,
        NxDRAState,
        IsNXOSEnabled,
        SmoothingMFX,
        GlobalPower,
        IsDOPlatform,
        GlobalVoiceProfile,
        GlobalNXPower,
        GlobalAudioPower,
        GlobalVoicePower,
        CaptureDisableState,
        JackChangeOnMainGUILoaded,
        IsTorritixPlatinumEnabled,
        AudioMaxxBassPower,
        AudioDetailsPower,
        AudioMaxxDialogPower,
        AudioMaxxDialogIntensity,
        NoiseGatePower,
        NoiseGateThreshold,
        GameAudioEQPower,
        GameAudioEQ31,
        GameAudioEQ63,
        GameAudioEQ125,
        GameAudioEQ250,
        GameAudioEQ500,
        GameAudioEQ1K,
        GameAudioEQ2K,
        GameAudioEQ4K,
        GameAudioEQ8K,
        GameAudioEQ16K,
        MicEQPower,
        MicEQ31,
        MicEQ63,
        MicEQ125,
        MicEQ250,
        MicEQ500,
        MicEQ1K,
        MicEQ2K,
        MicEQ4K,
        MicEQ8K,
        MicEQ16K,
        ChatAudioEQPower,
        ChatAudioEQ31,
        ChatAudioEQ63,
        ChatAudioEQ125,
        ChatAudioEQ250,
        ChatAudioEQ500,
        ChatAudioEQ1K,
        ChatAudioEQ2K,
        ChatAudioEQ4K,
        ChatAudioEQ8K,
        ChatAudioEQ16K,
        TeamFocusPower,
        TeamFocusPreset,
        DefaultDeviceState,
        NxRoomAmountIntensity,
        HyperSensePower,
        HyperSensePreset,
        HyperSenseIntensity,
        NumOfCameraDevices,
        SurroundMeterChanged,
        SurroundLeftChannelPower,
        SurroundRightChannelPower,
        SurroundCenterChannelPower,
        SurroundLfeChannelPower,
        SurroundRearLeftChannelPower,
        SurroundRearRightChannelPower,
        SurroundSidesLeftChannelPower,
        SurroundSidesRightChannelPower,
        GameChatMix,
        ChatPreset,
        RenderDefaultDeviceState,
        GlobalNoiseGuard,
        IsAutoMuteSupported,
        NoiseGuardVoiceDetectedChanged,
        NoiseGuardPower,
        DOVersion,
        VoiceRecorderDetection,
        MaxxSensePower,
        IsMaxxSenseSupported,
        IsUnderCall_Render,
        RenderAudioDeviceState,
        CaptureAudioDeviceState,
        RenderAudioDevice, 
        CaptureAudioDevice,
        IsDOAppxInstalled,
        IsHeadTrackerEnabled,
        Neural360Power,
        StateLock,
        JackNotificationLock,
        IsNeural360ByPass,
        GlobalRemoveMyBackgroundNoise,
        GlobalRemoveOthersBackgroundNoise,
        IsRemoveMyBackgroundNoiseSupported,
        IsRemoveOthersBackgroundNoiseSupported,
        IsDOEnvironmentProfileSupported,
        TelemetryVoIPState,
        Neural360AutoActivation,
        N360DRAState,
        RecordingNotificationPreference,
        N360SupportedBySpec,
        A2DPDeviceList,
        A2DPDeviceDisconnected,
        A2DPDeviceConnectionOpenFailed,
        IsA2DPSupported,
        N360SupportedState,
        IsMSFTAnalyticsEnabled,
        GetCustomDeviceType, 
        GlobalTrackCamera,
        NoiseRiderHumanPresence,
        NoiseRiderProximityDistance,
        StartSoloModeRecording,
        StopSoloModeRecording,
        IsSoloModeRecording,
        RemoveMyBackgroundNoise,
        FirstVoipSessionEnded,
        AnalogMicConnectedNoVoiceSignature,
        DigitalMicConnectedNoVoiceSignature,
        SoloModeRecordingStopped,
        EnrollmentFinalResult,
        IsNXPowerCanBeEnabled,
        IsCameraTrackingCanBeEnabled,
        IsNeural360CanBeEnabled,
        NxParameterChanged,
        VoiceQualityMonitorActive,
        VoiceQualityMonitorNotifyingState,
        VoiceQualityMonitorOverlayStyle, 
        VoipCallSessionState,
        CurrentOutputDeviceType,
        CurrentOutputDevicePresetType,
        SoloModePower,
        RecordingSessionStateChanged,
        ProjectType,
        SoloModeVoiceBlockedState,
        SoloModeProcessingState,
        SoloModeVoiceBlockedNotificationPreference,
        IsAudioWidthCanBeEnabled,
        IsAudioReviveCanBeEnabled,
        IsAudioMidnightCanBeEnabled,
        AudioWidthAndReviveStateChanged,
        CurrentSoundModeChanged,
        SoloModeVoiceSignatureState,
        IsVoicePresetChanged, 
        IsNextGenAppSupported,
        OpenNextGenGUI,
        StopSoloModeRecordingByUser,
        SoloModeEnabledState,
        RecordingSessionStartedWithSoloModeInfo,
        IsRenderFeatureCanBeEnableDuringVoip,
        IsSampleRateSupportSoloMode,
        CurrentSpatialAudioSoundMode,
        ProductType,
        IsAPOEffectEnabled,
        IsDynamicVolumeCanBeEnabled,
        DynamicVolumeBoost,
        DynamicVolumeVoipSessionEnded,
        CurrentCaptureSoundMode,
        IsSpatialAudioFeatureSupported,
        IsCaptureFeatureSupported,
        IsDefaultDeviceHasBeenEnrolled,
        /// <summary>
        /// This member is last, so appending after it leaves every other value unchanged.
        /// </summary>
        TEST,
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

    public enum AudioInputType
    {
        /// <summary>
        /// InternalSpeakers is 0 and the implicit block runs up to Television at 24. Within each
        /// group, Small, Medium and Large are consecutive: SurroundRearSmall is 18,
        /// SurroundRearMedium 19 and SurroundRearLarge 20.
        /// </summary>
        InternalSpeakers = 0, //  "Internal Speakers",
        HeadphonesSmall = 1, // "HeadphonesSmall",
        HeadphonesMedium, //: "HeadphonesMedium",
        HeadphonesLarge, //: "HeadphonesLarge",
        ExternalSpkrsSmall, // "External speakers (Small)",
        ExternalSpkrsMedium, // "External speakers (Medium)",
        ExternalSpkrsLarge, //  "External speakers (Large)",
        ExternalMic, // "External Mic",
        LineIn, // "Line in",
        HeadsetSmall, //  "Headset (Small)",
        HeadsetMedium, //  "Headset (Medium)",
        HeadsetLarge, //  "Headset (Large)",
        SurroundFrontSmall, //  "Surround front (Small)",
        SurroundFrontMedium, //: "Surround front (Medium)",
        SurroundFrontLarge, //: "Surround front (Large)",
        SurroundLFECenterSmall, //  "Surround LFE/Center (Small)",
        SurroundLFECenterMedium, //  "Surround LFE/Center (Medium)",
        SurroundLFECenterLarge, //  "Surround LFE/Center (Large)",
        SurroundRearSmall, // "Surround rear (Small)",
        SurroundRearMedium, //  "Surround rear (Medium)",
        SurroundRearLarge, // "Surround rear (Large)",
        SurroundSidesSmall, // "Surround sides (Small)",
        SurroundSidesMedium, //  "Surround sides (Medium)",
        SurroundSidesLarge, //  "Surround sides (Large)",
        Television, //  "Television",
        /// <summary>
        /// From here every member has an explicit value, so these stay fixed whatever happens in
        /// the implicit block above. Values 25 through 39 are free, so up to 15 entries fit before
        /// Television's block would reach 40.
        /// </summary>
        TorritixSpeakers1 = 40, //  "Torritix Speakers2011",
        TorritixSpeakers2 = 41, //  "Speaker Adapter 1",
        TorritixSpeakers3 = 42, //  "Speaker Adapter 2",
        TorritixSpeakers4 = 43, //  "Speaker Adapter 3",
        TorritixSpeakers5 = 44, //  "UC150_AS01",
        TorritixSpeakers6 = 45, //  "UC350_AS01_Medium",
        TorritixSpeakers7 = 46, //  "UC350_AS01_Small",
        TorritixSpeakers8 = 47, //  "UC350_AS01_Tablet",
        TorritixSpeakers9 = 48, //  "UC350_AS01_Premium1",
        TorritixSpeakers10 = 49, //  "UC350_AS01_Premium2",
        TorritixSpeakers11 = 50, //  "UC350_AS01_Premium3",
        TorritixSpeakers12 = 51, //  "UC350_AS01_Premium4",
        TorritixSpeakers13 = 52, //  "UC350_AS01_Premium5",
        TorritixSpeakers14 = 53, //  "UC350_AS01_Premium6",
        TorritixSpeakers15 = 54, //  "UC350_AS01_Premium7",
        TorritixSpeakers16 = 55, //  "UC350_AS01_Premium8",
        TorritixSpeakers17 = 56, //  "UC350_AS01_Premium9",
        TorritixSpeakers18 = 57, //  "UC350_AS01_Premium10",
        TorritixSpeakers19 = 58, //  "UC350_AS01_Premium11",
        TorritixSpeakers20 = 59, //  "UC350_AS01_Premium12",
        /// <summary>
        /// The values jump from 59 to 100, leaving 60 through 99 unassigned between the two
        /// explicit ranges.
        /// </summary>
        TorritixSpeakersAE2 = 100, //  "Torritix AE2 Speakers",
        TorritixUC150 = 101, //  "UC150_AS01_Speakers",
        TorritixUC350 = 102, //  "UC350_AS01_Speakers",
        TorritixApollo = 103, //  "Kalie Speakers",
        TorritixSB521A = 104, //  "SB521A_Speakers",
        TorritixMozart = 105, //  "IKE_Speakers",
        TorritixLizzo = 106, //  "LIZZO_Speakers"
        NoDevice = -1, // nothing plugged into the jack
    }

    //************ ENUMS THAT ARE NEW IN THIS CLASS
    public enum APIMeterValueType
    {
        /// <summary>
        /// Meters count from 0 in declaration order, so Meter_NoiseGuard_VoiceDetected is 14.
        /// Reordering changes which meter each value selects in GetMeterShareData.
        /// </summary>
        Meter_Audio_OutputLevel,
        Meter_Voice_InputLevel,
        Meter_Voice_Analyzer,
        Meter_Voice_Aeq,
        Meter_Voice_Beam,
        Meter_Speech_Effect,
        Meter_Record_InputLevel,
        Meter_Record_Waveform,
        Meter_NX_IconHeadPosition,
        Meter_NX_MainHeadPosition,
        Meter_NX_TrackingStatus,
        Meter_Audio_ReducedProcessingIndication,
        Meter_NX_SurroundActiveMeter,
        Meter_NX_Surround,
        Meter_NoiseGuard_VoiceDetected,
    }

    //************ INTERFACES ************
    // The IAPI interface defines the exact behavior that must be
    // exposed by any API.  This insures that changing APIs is barely
    // noticeable to the GUI.  Switching is as easy as changing the
    // first part of any class declration in this project.
    internal interface IAPI
    {
        // NOTE: The entire interface handles different "entities"
        // e.g. Surround, Audio, Voice and etc.

        //***************** EVENTS *****************
        event ValueCallbackFromAPIToLayerHandler ValueCallbackFromAPIToLayer;

        //***************** PUBLIC METHODS *****************
        
        // Initialization, Uninitialization and Connection
        void Initialize(string path = "", string strConenction = "", bool bRegisterPresetChangedCallback = true);
        bool IsConnectionActive();
        bool Uninitialize();

        // Get and Set Parameters
        double GetParameter(APIValueType parameter);
        /// <summary>
        /// Every setting travels as a double whatever its kind, so on/off flags, indexes and levels
        /// all pass through this one call. The bool result is the implementation's report of
        /// success.
        /// </summary>
        bool SetParameter(APIValueType parameter, double value);
        /// <summary>
        /// The caller supplies the StringBuilder and states its capacity in nBufferSize, and
        /// nOutputMode selects which output's name is written into it.
        /// </summary>
        bool Preset_GetOutputName(StringBuilder buffer, uint nBufferSize, uint nOutputMode);
        /// <summary>
        /// Both counts are passed by reference so the implementation can write them back. The
        /// caller's starting values may be overwritten.
        /// </summary>
        bool Preset_GetCount(ref uint nOutputModeCount, ref uint nSoundModeCount);

        // Meters
        float[] GetMeterShareData(APIMeterValueType meterType);

        // Chunks
        bool SetChunk(uint parameter, object obj);
        /// <summary>
        /// The caller supplies the raw buffer pointer. nSize is passed by reference, so the
        /// implementation can read the caller's size and write a different one back.
        /// </summary>
        bool GetChunk(uint nParameter, IntPtr pBuffer, ref UInt64 nSize);
    }
}
