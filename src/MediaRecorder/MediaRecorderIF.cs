/*
 * Defines the contract a media recorder implementation exposes: camera preview control, recording
 * to indexed files, playback of one opened file over a position range, and file operations, with
 * four events that report status changes. The structs below use sequential layout with inline
 * fixed-length strings and arrays, so each one marshals as one flat block of a fixed size. Every
 * path field is a buffer of FileMetadata.MAX_PATH UTF-16 characters, and the array fields have
 * their lengths set by the other FileMetadata constants.
 */
using System;
using System.Runtime.InteropServices;
using ToastNotifications;
using System.Windows;

namespace AlriNo.MediaRecorder
{
	// Interface of the Media recorder 
	public interface IMediaRecorder
	{
		event VideoStatusChangedDelegate VideoStatusChanged;
		event RecorderStatusChangedDelegate RecorderStatusChanged;
		event PlayerStatusChangedDelegate PlayerStatusChanged;
		/// <summary>
		/// Raised with the new value of SwitchCameraEnabled, so listeners can update a switch
		/// control without polling.
		/// </summary>
		event SwitchCameraChangedDelegate SwitchCameraChanged;

		// initializing
		void Initialize();

		// camera part
		bool IsCameraOn { get; }

		bool StartCamera();
		bool StopCamera();
		bool SwitchCamera();

		bool SwitchCameraEnabled { get; }

		RecordFiles GetRecordFiles(string recordingDirectory);

		// recording part
		string RecordFile { get; }
		bool IsRecording { get; }
		string RecordingTime { get; }

        // Represents video preview visibility
        bool RecorderVideoVisible { get; set; } 

		/// <summary>
		/// The two arguments match the two fields of RecordingFileData, a file name and an integer
		/// index.
		/// </summary>
		bool StartRecord(string fileName, int fileIndex);
		bool StopRecord();
		bool RemoveRecord(string fileName);

		// player part
		PlaybackStatusType PlayerStatus { get; }
		/// <summary>
		/// Settable, so assigning it seeks; the string properties below give the same position and
		/// duration as display text.
		/// </summary>
		long PlayerPosition { get; set; }
		long PlayerDuration { get; }
		string PlayerPositionString { get; }
		string PlayerDurationString { get; }
		string PlayerFile { get; }
		// Represents video preview visibility
		bool PlayerVideoVisible { get; set; }
		/// <summary>
		/// Takes the same pair of bounds that MediaPlayRange and the metadata StartPostion and
		/// EndPostion fields hold.
		/// </summary>
		bool PlayerRange(long FromPosition, long ToPosition);
		bool OpenPlayer(string fileName);
		bool StartPlayer();
		bool PausePlayer();
		bool StopPlayer();
		// file methods       
		bool UpdateFileMetadata(string fileName);
		bool ExportFile(RecordFile Record, string ToFile);
		bool RenameFile(string OldFileName, string NewFileName);
		string GetMediaDuration(string FilePath);

	}
	/// <summary>
	/// A native window handle plus an integer rectangle, enough to place video output inside an
	/// existing window.
	/// </summary>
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

	public delegate void VideoStatusChangedDelegate(PreviewStatusType status);
	public delegate void PlayerStatusChangedDelegate(PlaybackStatusType status);
	public delegate void RecorderStatusChangedDelegate(RecorderStatusType status);
	public delegate void SwitchCameraChangedDelegate(bool enabled);

	// Metadata information.
	public static class FileMetadata
	{
		/// <summary>
		/// 260 matches the classic Windows path limit and sizes every inline path buffer; the other
		/// three set the inline array lengths.
		/// </summary>
		public const int MAX_PATH = 260;
		public const int MAX_PARAMETERS = 5;
		public const int MAX_PLAYBACK_TIME = 500;
		public const int MAX_PLAYBACK_LEVEL = 500;
	}
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct FilePath
	{
		/// <summary>
		/// ByValTStr with CharSet.Unicode gives 260 UTF-16 characters, or 520 bytes, inline; one
		/// slot holds the terminator, so at most 259 characters survive marshalling.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FileMetadata.MAX_PATH)]
		public string strFilePath;
	}

	/// <summary>
	/// Settings and waveform stored with a recording. Arrays are inline and sized by FileMetadata,
	/// so the record has the fixed size the engine's list packs back to back.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct RecordFileMetadata
	{
		/// <summary>
		/// With default packing this struct marshals to 4080 bytes: Version takes 4 bytes and 4
		/// bytes of padding, the two longs end at 24, the parameter arrays at 64, the two float
		/// arrays at 4064, then Duration, FileIndex and 4 bytes of tail padding.
		/// </summary>
		public uint Version;
		public long StartPostion;
		public long EndPostion;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = FileMetadata.MAX_PARAMETERS)]
		public uint[] ParameterIndexes;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = FileMetadata.MAX_PARAMETERS)]
		public int[] ParameterValues;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = FileMetadata.MAX_PLAYBACK_TIME)]
		public float[] PlaybackTime;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = FileMetadata.MAX_PLAYBACK_LEVEL)]
		public float[] PlaybackLevel;
		/// <summary>
		/// Field order fixes the binary offsets, so moving or inserting a field changes the size
		/// and layout.
		/// </summary>
		public long Duration;
		public int FileIndex;
	}

	/// <summary>
	/// One entry of the engine's record list (ChunkValueType.GetFileMetaDataList).
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct RecordFile
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FileMetadata.MAX_PATH)]
		public string FileName;
		/// <summary>
		/// Embedded inline rather than by pointer, so one entry is 520 bytes of name plus 4080
		/// bytes of metadata, 4600 in all.
		/// </summary>
		public RecordFileMetadata Metadata;
	}

	/// <summary>
	/// The record list as read from the engine: an int count followed by Count RecordFile entries.
	/// </summary>
	public struct RecordFiles
	{
		public int Count;
		public RecordFile[] Buffer;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct RecordingFileData
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FileMetadata.MAX_PATH)]
		public string FileName;
		public int FileIndex;
	}

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct RenameFileData
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FileMetadata.MAX_PATH)]
		public string OldFileName;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FileMetadata.MAX_PATH)]
		public string NewFileName;
	}

	/// <summary>
	/// Carries the same range and parameter fields as RecordFileMetadata, without waveform,
	/// duration or index.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct ExportFile
	{
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FileMetadata.MAX_PATH)]
		public string SourceFile;
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = FileMetadata.MAX_PATH)]
		public string DestFile;
		public long StartPostion;
		public long EndPostion;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = FileMetadata.MAX_PARAMETERS)]
		public uint[] ParameterIndexes;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst = FileMetadata.MAX_PARAMETERS)]
		public int[] ParameterValues;
	}
}
