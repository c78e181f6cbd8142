using System;

#pragma warning disable IDE1006 // Naming Styles

namespace AlriNo.MediaRecorder;

public static class FileMetadata
{
    #region Consts

    /// <summary>
    /// Matches the Windows classic path length limit of 260 characters, including the terminating
    /// null.
    /// </summary>
    public const int MAX_PATH = 260;
    public const int MAX_PARAMETERS = 5;
    public const int MAX_PLAYBACK_TIME = 500;
    public const int MAX_PLAYBACK_LEVEL = 500;

    #endregion
}

public interface IMediaRecorder
{
    // Preview events
    event VideoStatusChangedDelegate VideoStatusChanged;
    // Recorder events
    event RecorderStatusChangedDelegate RecorderStatusChanged;
    // Player events
    event PlayerStatusChangedDelegate PlayerStatusChanged;
    event SwitchCameraChangedDelegate SwitchCameraChanged;
    // Initialize recorder & player
    void Initialize();
    // Preview methods
    bool IsCameraOn { get; }
    bool StartCamera();
    bool StopCamera();
    bool SwitchCamera();
    bool SwitchCameraEnabled { get; }
    // Record functions
    RecordFiles GetRecordFiles(string recordingDirectory);
    string RecordFile { get; }
    bool IsRecording { get; }
    string RecordingTime { get; }
    bool RecorderVideoVisible { get; set; }
    /// <summary>
    /// The file index is passed separately from the name, so repeated recordings under one base
    /// name can be told apart.
    /// </summary>
    bool StartRecord(string fileName, int fileIndex);
    bool StopRecord();
    bool RemoveRecord(string fileName);
    // Player functions
    PlaybackStatusType PlayerStatus { get; }
    /// <summary>
    /// Position and duration are 64-bit, so long media does not overflow a 32-bit count.
    /// </summary>
    long PlayerPosition { get; set; }
    long PlayerDuration { get; }
    string PlayerPositionString { get; }
    string PlayerDurationString { get; }
    string PlayerFile { get; }
    bool PlayerVideoVisible { get; set; }
    /// <summary>
    /// The two positions use the same units as PlayerPosition; the pair marks the start and end of
    /// the playback range.
    /// </summary>
    bool PlayerRange(long FromPosition, long ToPosition);
    bool OpenPlayer(string fileName);
    bool StartPlayer();
    bool PausePlayer();
    bool StopPlayer();
    // File methods
    bool UpdateFileMetadata(string fileName);
    bool ExportFile(RecordFile Record, string ToFile);
    bool RenameFile(string OldFileName, string NewFileName);
    string GetMediaDuration(string FilePath);
}

public delegate void VideoStatusChangedDelegate(PreviewStatusType status);

public delegate void RecorderStatusChangedDelegate(RecorderStatusType status);

public delegate void PlayerStatusChangedDelegate(PlaybackStatusType status);

public struct MediaProperty
{
    public IntPtr hWnd;
    public int Left;
    public int Top;
    public int Width;
    public int Height;
}

public struct MediaPlayRange
{
    public long StartPostion;
    public long EndPostion;
}
