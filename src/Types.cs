/*
 * Declares the enumerations shared across the application for audio devices and presets, camera
 * and head tracking, recording and playback, microphone and call states, and registry hives, plus
 * a delegate that pairs an APIValueType with a double. Many enums set explicit values, starting at
 * 1 or reserving -1, so integers exchanged with other code must be cast by value, not by position.
 * When an enum starts at 1, default(T) is 0, which names no member.
 */
using System.Security.Principal;
using Microsoft.Win32;
using System.Management;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using AlriNo.MediaRecorder;
using System.Windows.Media.Animation;
using System.Web.Script.Serialization;
using ToastNotifications;

namespace AlriNo
{
	#region Enums

	public enum MaxxAudioDeviceType
	{
		AudioDevice_Speakers,
		AudioDevice_Headphones,
		AudioDevice_ExternalSpkrs,
		AudioDevice_TorritixSpkrs,
		AudioDevice_Headset,
		AudioDevice_SurroundSpeakers,
		AudioDevice_CustomDevice,
		AudioDevice_Television
	}

	public enum MaxxSenseState
	{
		None,
		Voip,
		UGC,
		MaxxSenseDisabled,
		LyncSkypeCallActive
	}

	public enum MinimizeStateType
	{
		AppNormal,
		AppMinimized
	}

	public enum N360SupportState
	{
		eN360None,
		eN360All,
		eN360Headphone
	}

	public enum NXAudioChannelsType
	{
		AudioChannel_Stereo,
		AudioChannel_Surround51,
		AudioChannel_Surround71,
		/// <summary>
		/// Explicit -1 keeps eNone apart from the three implicit channel layouts 0, 1 and 2, even
		/// though it is declared last.
		/// </summary>
		eNone = -1
	}

	public enum NXCameraPowerEnabledState
	{
		/// <summary>
		/// Numbering starts at 1, so a zero value means the state was never set rather than a named
		/// case.
		/// </summary>
		CameraCanBeEnabled = 1,
		CameraDisabledByDRA = 2,
		CameraDisabledByBigBuffer = 3,
		CameraDisabledNoPhysicalDevice = 4
	}

	public enum NXPowerEnabledState
	{
		NXCanBeEnabledOnHeadphones = 1,
		NXCanBeEnabledOnInternalSpeakers = 2,
		NXDisabledOnInternalSpeakers = 3,
		NXDisabledDuringVoip = 4
	}

	public enum NXPresetType
	{
		Dimension,
		Multimedia,
		MovieTheater,
		Voice,
		TorritixCinema,
		NxSpeakers,
		Neural360,
		eNone = -1
	}

	public enum Neural360PowerEnabledState
	{
		Neural360CanBeEnabledOnHeadphones = 1,
		Neural360CanBeEnabledOnInternalSpeakers = 2,
		Neural360DisabledOnInternalSpeakers = 3,
		Neural360DisabledForAllDevice = 4
	}

	public enum NxCameraErrorCodes
	{
		eNxUnknowError = -1,
		eNxSuccess = 0,
		eNxCameraInUse,         //The camera is already in use
		eNxCameraIsDetached,    //The camera was disconnected when it's already doing real-time streaming
		eNxMediaTypeNotSupported,//The camera doesn't support such media type
		eNxCameraNotAvailable   //The camera isn't available for real-time streaming.
	}

	public enum NxDefinitions
	{
		OldDefinition,
		NewDefinition
	}

	public enum NxDimensionState
	{
		eNxNone,
		eNxDisabled,
		eNxNoCamera,
		eNxEnabled,
		eNxEnabledNoCamera
	}

	public enum NxDeviceState
	{
		eRed,
		eGreen,
		eYellow,
		eGrey
	}

	public enum NxDisableStates
	{
		/// <summary>
		/// Each value is a distinct power of two, with 0x10 being 16, so states can be combined
		/// with bitwise OR and tested with masks.
		/// </summary>
		eNxDeviceIsDefault = 1,
		eNxDeviceDisabled = 2,
		eNxDeviceIsNotDefault = 4,
		eNxLastDeviceNotAvailable = 8,
		eNxNewDeviceIsAdded = 0x10
	}

	public enum NxJackSenseStates
	{
		/// <summary>
		/// Starts at 1, so eNone is 1 and eInserted is 3.
		/// </summary>
		eNone = 1,
		eRemoved = 2,
		eInserted = 3
	}

	public enum NxSurroundActiveState
	{
		eNxSurroundNone,
		eNxSurroundOff,
		eNxSurroundOn
	}

	public enum NxDRAStates
	{
		eNxNoAction,
		eCameraTrackingIsOff,
		eResetByUser
	}

	public enum NxTrackingState
	{
		eNxSearching,
		eNxTracking,
		eNxHeadTrackerNotRunning
	}

	public enum PlaybackCommand
	{
		StopPlaying,
		PausePlaying,
		StartPlaying
	}

	public enum PlaybackStatusType
	{
		PlayerStopped,
		PlayerPaused,
		PlayerStarted,
		/// <summary>
		/// -1 sits outside the range 0 to 2 used by the real states.
		/// </summary>
		PlayerUnknown = -1
	}

	public enum PreviewCommand
	{
		PreviewStop,
		PreviewStart
	}

	public enum PreviewStatusType
	{
		CameraOff,
		CameraOn,
		NoCamera,
		CameraInUse,
		CameraAvailable,
		CameraDisconnected,
		/// <summary>
		/// -1 marks no status, outside the implicit values 0 to 5.
		/// </summary>
		PreviewStatusTypeNone = -1
	}

	public enum ProfileEQType
	{
		/// <summary>
		/// Values are explicit and contiguous from 0 to 26, so each number equals the member's
		/// position and Custom is the highest.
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

	public enum ProjectType
	{
		ProjectType_Default,
		ProjectType_TorritixOptimizer,
		ProjectType_NextGen,
		ProjectType_Undefined = -1
	}

	public enum RecorderCommand
	{
		StopRecording,
		StarAudioRecording,
		StartVideoRecording,
		/// <summary>
		/// The preceding members take 0, 1 and 2 implicitly, so the explicit 3 and 4 keep the
		/// commands contiguous from 0 to 4.
		/// </summary>
		Pause = 3,
		Resume = 4
	}

	public enum RecorderStatusType
	{
		RecorderStopped,
		RecorderStarted,
		RecorderDisconnected,
		/// <summary>
		/// Follows the implicit 0, 1 and 2, so the statuses run contiguously from 0 to 3.
		/// </summary>
		RecorderPaused = 3
	}

	internal enum RecordingSessionState
	{
		eRecordingSessionState_Stopped,
		eRecordingSessionState_Started
	}

	public enum RegistryKeyType
	{
		ClassesRoot,
		CurrentConfig,
		CurrentUser,
		LocalMachine,
		PerformanceData,
		Users
	}

	internal enum SoloMode_EnabledState
	{
		SoloModeCanBeEnabledOnInternalMic = 1,
		/// <summary>
		/// Takes 2 after the explicit 1, and the next member takes 3.
		/// </summary>
		SoloModeCanBeEnabledOnInternalAndExternalMic,
		SoloModeDisabledForAllEndpoints
	}

	public enum SoloMode_EndpointSupportState
	{
		SoloMode_NotSupportedEndpoint,
		SoloMode_SupportedEndpoint
	}

	internal enum SoloMode_ProcessingState
	{
		SoloMode_ProcessingState_None = -1,
		/// <summary>
		/// Takes 0, following the explicit -1 before it.
		/// </summary>
		SoloMode_ProcessingState_SnoozeOnProcessing
	}

	internal enum SoloMode_VoiceBlockedState
	{
		SoloMode_VoiceNotBlocked,
		SoloMode_VoiceBlocked
	}

	public enum SurroundAudioChannelsType
	{
		SurroundAudioChannel_Stereo,
		SurroundAudioChannel_Surround,
		SurroundAudioChannel_Surround51,
		SurroundAudioChannel_Surround71
	}

	public enum SurroundChannels
	{
		LeftChannel,
		RightChannel,
		CenterChannel,
		LfeChannel,
		RearLeftChannel,
		RearRightChannel,
		SidesLeftChannel,
		SidesRightChannel,
		/// <summary>
		/// Holds 8, one past the last channel, so it can serve as the channel count or an array
		/// length.
		/// </summary>
		SurroundChannelsCount
	}

	public enum TrackingModes
	{
		eTrackCamera = 1,
		/// <summary>
		/// Takes 2, following eTrackCamera at 1.
		/// </summary>
		eTrackIMU
	}

	public enum VisibleStateType
	{
		VisibleStateHide,
		VisibleStateVisible
	}

	public enum VoiceInputType
	{
		InternalMicrophone,
		ExternalMicrophone,
		HeadsetMicrophone,
		LineInMicrophone
	}

	internal enum VoiceQualityMonitor_NotifyingState
	{
		VQM_NotifyingState_None = -1,
		/// <summary>
		/// Takes 0 and the snooze state 1, following the -1 none value.
		/// </summary>
		VQM_NotifyingState_ContinueNotifying,
		VQM_NotifyingState_SnoozeOnNotifying
	}

	internal enum VoiceQualityMonitor_OverlayStyle
	{
		VQM_OverlayStyle_None = -1,
		/// <summary>
		/// Takes 0, and the next two styles take 1 and 2.
		/// </summary>
		VQM_OverlayStyle_ComeClose,
		VQM_OverlayStyle_Continue_To_Be_Notified,
		VQM_OverlayStyle_Turned_Off_For_Current_Call
	}

	public enum VoipCallActivationState
	{
		eVoipCallActivationState_None,
		eVoipCallActivationState_BySubtype,
		eVoipCallActivationState_BySoundMode
	}

	internal enum VoipCallState
	{
		eVoipCallState_Stopped,
		eVoipCallState_Started,
		eVoipCallState_Browser_Started
	}
	#endregion

	#region Delegates

	/// <summary>
	/// Each call delivers one APIValueType parameter together with its numeric value as a double.
	/// </summary>
	public delegate void ValueCallbackFromAPIToLayerHandler(
		APIValueType parameter,
		double value);

	#endregion
}
