namespace AlriNo
{
    /// <summary>
    /// Values are powers of two so view types can be combined as bit flags, e.g. GORender |
    /// GOCapture = 5.
    /// </summary>
    public enum AlririoGUIOptionViewTypes
    {
        GORender = 1,
        GONx = 2,
        GOCapture = 4,
    }

    public enum ActivePanel
    {
        /// <summary>
        /// Values run 0 to 4 with no gaps, so they can serve as panel indices.
        /// </summary>
        ActivePanel_Home = 0,
        ActivePanel_Audio = 1,
        ActivePanel_Voice = 2,
        ActivePanel_Recording = 3,
        ActivePanel_WavesNX = 4,
    }

    public enum AppType
    {
        MainGUI = 0,
        JackGUI = 1,
    }

    public enum AudioDisableStates
    {
        AudioEnableUserInterface = 0,
        AudioEnhancementsAreDisabled = 1,
        AudioPlaybackDeviceDisabled = 2,
        AudioPlaybackDeviceWithoutWaves = 3,
    }

    public enum CameraType
    {
        BackCamera = 0,
        FrontCamera = 1,
    }

    public enum CaptureDeviceStateType
    {
        eDefaultDeviceAvailable = 0,
        eDefaultDeviceNotAvailable = 1,
        eDefaultDeviceNotSupported = 2,
    }

    public enum CodecVendor
    {
        Conexant = 0,
        Realtek = 1,
        Idt = 2,
        CirrusLogic = 3,
        Via = 4,
    }

    public enum DefaultDeviceState
    {
        DeviceIsDefault = 1,
        DeviceIsNotDefault = 2,
    }

    public enum FirstEncounterDialogStates
    {
        /// <summary>
        /// eFED_None = 0 is the default state before any choice by the user.
        /// </summary>
        eFED_None = 0,
        eFED_EnabledByUser = 1,
        eFED_FullyEnabled = 2,
        eFED_UserPressedNotNow = 3,
        eFED_UserActivatedNx = 4,
    }

    public enum MaxxAudioDeviceType
    {
        AudioDevice_Speakers = 0,
        AudioDevice_Headphones = 1,
        AudioDevice_ExternalSpkrs = 2,
        AudioDevice_TorritixSpkrs = 3,
        AudioDevice_Headset = 4,
        AudioDevice_SurroundSpeakers = 5,
        AudioDevice_CustomDevice = 6,
        AudioDevice_Television = 7,
    }

    public enum MaxxSenseState
    {
        None = 0,
        Voip = 1,
        UGC = 2,
        MaxxSenseDisabled = 3,
        LyncSkypeCallActive = 4,
    }

    public enum MinimizeStateType
    {
        AppNormal = 0,
        AppMinimized = 1,
    }

    public enum NXAudioChannelsType
    {
        AudioChannel_Stereo = 0,
        AudioChannel_Surround51 = 1,
        AudioChannel_Surround71 = 2,
    }

    public enum NXPresetType
    {
        Dimension = 0,
        Multimedia = 1,
        MovieTheater = 2,
        Voice = 3,
        TorritixCinema = 4,
        NxSpeakers = 5,
    }

    public enum NxCameraErrorCodes
    {
        /// <summary>
        /// Only eNxSuccess = 0 means success; -1 covers errors with no code of their own.
        /// </summary>
        eNxUnknowError = -1,
        eNxSuccess = 0,
        eNxCameraInUse = 1,
        eNxCameraIsDetached = 2,
        eNxMediaTypeNotSupported = 3,
        eNxCameraNotAvailable = 4,
    }

    public enum NxDRAStates
    {
        eNxNoAction = 0,
        eCameraTrackingIsOff = 1,
        eResetByUser = 2,
    }

    public enum NxDefinitions
    {
        OldDefinition = 0,
        NewDefinition = 1,
    }

    public enum NxDeviceState
    {
        eRed = 0,
        eGreen = 1,
        eYellow = 2,
        eGrey = 3,
    }

    public enum NxDimensionState
    {
        eNxNone = 0,
        eNxDisabled = 1,
        eNxNoCamera = 2,
        eNxEnabled = 3,
        eNxEnabledNoCamera = 4,
    }

    public enum NxDisableStates
    {
        eNxDeviceIsDefault = 1,
        eNxDeviceDisabled = 2,
        eNxDeviceIsNotDefault = 4,
        eNxLastDeviceNotAvailable = 8,
        eNxNewDeviceIsAdded = 16,
    }

    public enum NxJackSenseStates
    {
        eNone = 1,
        eRemoved = 2,
        eInserted = 3,
    }

    public enum NxSurroundActiveState
    {
        eNxSurroundNone = 0,
        eNxSurroundOff = 1,
        eNxSurroundOn = 2,
    }

    public enum NxTrackingState
    {
        eNxSearching = 0,
        eNxTracking = 1,
        eNxHeadTrackerNotRunning = 2,
    }

    public enum PlaybackCommand
    {
        StopPlaying = 0,
        PausePlaying = 1,
        StartPlaying = 2,
    }

    public enum PlaybackStatusType
    {
        PlayerStopped = 0,
        PlayerPaused = 1,
        PlayerStarted = 2,
    }

    public enum PreviewCommand
    {
        PreviewStop = 0,
        PreviewStart = 1,
    }

    public enum PreviewStatusType
    {
        CameraOff = 0,
        CameraOn = 1,
        NoCamera = 2,
        CameraInUse = 3,
        CameraAvailable = 4,
        CameraDisconnected = 5,
    }

    public enum ProductType
    {
        Mainstream = 0,
        Premiume = 1,
        Predator = 2,
    }
}
