#pragma warning disable IDE1006 // Naming Styles

namespace AlriNo;

#region Enums
/// <summary>
/// Defines constants that specify a profile type.
/// </summary>
public enum ProfileEQType
{
    /// <summary>
    /// Values are fixed integers so they can be stored and compared as numbers; Custom is the last
    /// entry at 26, and adding presets after it keeps existing stored values valid.
    /// </summary>
    eProfileEQTypeEQOff = 0,
    eProfileEQTypeBlues = 1,
    eProfileEQTypeClassic = 2,
    eProfileEQTypeDance = 3,
    eProfileEQTypeDJSet = 4,
    eProfileEQTypeElectronic = 5,
    eProfileEQTypeEQFolk = 6,
    eProfileEQTypeHipHopHard = 7,
    eProfileEQTypeHipHopSoft = 8,
    eProfileEQTypeEQIndie = 9,
    eProfileEQTypeJazz = 10,
    eProfileEQTypeLoudness = 11,
    eProfileEQTypeEQLounge = 12,
    eProfileEQTypeMetal = 13,
    eProfileEQTypeMovies = 14,
    eProfileEQTypeOldies = 15,
    eProfileEQTypePiano = 16,
    eProfileEQTypePop = 17,
    eProfileEQTypeRB = 18,
    eProfileEQTypeRockHard = 19,
    eProfileEQTypeRockSoft = 20,
    eProfileEQTypeTriphop = 21,
    eProfileEQTypeUnplugged = 22,
    eProfileEQTypeYourTube_Lecture = 23,
    eProfileEQTypeYourTube_Music = 24,
    eProfileEQTypeYourTube_TV = 25,
    eProfileEQTypeCustom = 26
}

/// <summary>
/// StopRecording is zero, so a default-initialized command means stop rather than start.
/// </summary>
public enum RecorderCommand
{
    StopRecording = 0,
    StarAudioRecording = 1,
    StartVideoRecording = 2
}

public enum RecorderStatusType
{
    RecorderStopped = 0,
    RecorderStarted = 1,
    RecorderDisconnected = 2
}

/// <summary>
/// Each member names one of the standard Windows registry root hives; the numbers are this app's
/// own and do not match the native hive handle values.
/// </summary>
public enum RegistryKeyType
{
    ClassesRoot = 0,
    CurrentConfig = 1,
    CurrentUser = 2,
    LocalMachine = 3,
    PerformanceData = 4,
    Users = 5
}

/// <summary>
/// Defines constants that specify audio track type.
/// </summary>
public enum SurroundAudioChannelsType
{
    /// <summary>
    /// Ordered by channel count, so numeric comparison ranks stereo lowest and 7.1 highest.
    /// </summary>
    SurroundAudioChannel_Stereo = 0,
    SurroundAudioChannel_Surround = 1,
    SurroundAudioChannel_Surround51 = 2,
    SurroundAudioChannel_Surround71 = 3
}

public enum TrackingModes
{
    /// <summary>
    /// Starts at 1, so a default value of zero matches no tracking mode.
    /// </summary>
    eTrackCamera = 1,
    eTrackIMU = 2
}

public enum VendorTypes
{
    Solvimex = 0,
    Intel = 1,
    Torritix = 2,
    Nec = 3,
    Briveria = 4,
    Evritra = 5,
    Waves = 6,
    drateNex = 7,
    Pelvitia = 8,
    Alririo = 9
}

public enum VisibleStateType
{
    VisibleStateHide = 0,
    VisibleStateVisible = 1
}

public enum VoiceInputType
{
    InternalMicrophone = 0,
    ExternalMicrophone = 1,
    HeadsetMicrophone = 2,
    LineInMicrophone = 3
}
#endregion

#region Delegates

/// <summary>
/// Called with a parameter identifier and its new numeric value whenever the API reports a change.
/// </summary>
public delegate void ValueCallbackFromAPIToLayerHandler(APIValueType parameter, double value);
#endregion
