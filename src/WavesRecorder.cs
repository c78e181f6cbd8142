/*
 * Implements the media-recorder interface by driving a native camera, recorder and player through
 * APIConnector. Commands go out with SetValue and structured requests with SetChunk, while status
 * changes come back through the APIValueChanged event subscribed in the constructor. The handler
 * caches each preview, recorder and playback status and re-raises it as this class's own events,
 * and those cached values drive IsCameraOn, IsRecording and PlayerStatus. Initialize must run
 * after the video control is shown in a window, because it sends the window handle and the
 * control's position. Player calls follow an order: OpenPlayer caches the duration and range end,
 * PlayerRange may narrow the range, and StartPlayer then checks the range length.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using AlriNo.MediaRecorder;

namespace AlriNo    
{
    public class WavesRecorder : AlriNo.MediaRecorder.IMediaRecorder
    {
        private System.Windows.FrameworkElement m_VideoControl;
        private PreviewStatusType m_VideoStatus;
        private RecorderStatusType m_RecorderStatus;
        private PlaybackStatusType m_PlayStatus;
        private string m_RecordingFile = "";
        private bool m_IsCameraOn = false;
        private string m_PlayerFile = "";
        private DateTime m_RecorderStartTime;

        /// <summary>
        /// Player duration and range bounds use the same units as the position values the API
        /// reports, which TicksToStringTime formats as time.
        /// </summary>
        private long m_PlayerDuration = 0;
        private long m_PlayerRangeStartPostion = 0;
        private long m_PlayerRangeEndPostion = 0;

        private bool m_PlayerVideoVisible = true;
        private bool m_RecorderVideoVisible = true;


        public event PlayerStatusChangedDelegate PlayerStatusChanged;
        public event RecorderStatusChangedDelegate RecorderStatusChanged;
        public event SwitchCameraChangedDelegate SwitchCameraChanged;
        public event VideoStatusChangedDelegate VideoStatusChanged;

        
        public WavesRecorder(FrameworkElement videoControl)
        {
            m_VideoControl = videoControl;

            APIConnector.APIValueChanged += APIConnector_APIValueChanged;
        }

        private void APIConnector_APIValueChanged(APIValueType type, double value)
        {
            PreviewStatusType status;
            RecorderStatusType rstatus;
            PlaybackStatusType pstatus;
            switch (type)
            {
                case APIValueType.PreviewStatus:
                    // Status values arrive as doubles and are cast through int to the enum, so any
                    // fractional part is truncated.
                    status = (PreviewStatusType)(int)value;
                    OnVideoStatusChanged(status);
                    break;
                case APIValueType.RecorderStatus:
                    rstatus = (RecorderStatusType)(int)value;
                    OnRecorderStatusChanged(rstatus);
                    break;

                case APIValueType.PlaybackStatus:
                    pstatus = (PlaybackStatusType)(int)value;
                    OnPlayerStatusChanged(pstatus);
                    break;
                case APIValueType.SwitchCameraEnabled:
                    bool bEnabled = (value > 0);
                    OnCameraSwitchChanged(bEnabled);
                    break;
                // Duration, position and camera-switch changes are ignored here. Duration is read
                // once in OpenPlayer, and position is read live on each PlayerPosition access.
                case APIValueType.PlayerDuration:
                    break;
                case APIValueType.PlayerPosition:
                    break;
                case APIValueType.SwitchCamera:
                    break;
            }
        }

        private void OnCameraSwitchChanged(bool bIsCameraSwitchEnabled)
        {
            if (SwitchCameraChanged != null)
                SwitchCameraChanged(bIsCameraSwitchEnabled);
        }

        private void OnVideoStatusChanged(PreviewStatusType status)
        {
            m_VideoStatus = status;
            // Only the listed states change m_IsCameraOn; any other preview status keeps the
            // previous value.
            switch (m_VideoStatus)
            {
                
                case PreviewStatusType.CameraOn:
                    m_IsCameraOn = true;
                    break;
                case PreviewStatusType.CameraOff:
                case PreviewStatusType.NoCamera:
                case PreviewStatusType.CameraInUse:
                case PreviewStatusType.CameraDisconnected:
                    m_IsCameraOn = false;
                    break;

            }

            if (VideoStatusChanged != null)
                VideoStatusChanged(status);
        }

        private void OnRecorderStatusChanged(RecorderStatusType status)
        {
            m_RecorderStatus = status;
            if (RecorderStatusChanged != null)
                RecorderStatusChanged(status);
        }

        private void OnPlayerStatusChanged( PlaybackStatusType status)
        {
            m_PlayStatus = status;
            if (PlayerStatusChanged != null)
                PlayerStatusChanged(status);
        }

        public void Initialize()
        {
            
            FrameworkElement ctl = m_VideoControl;
            Window w = Application.Current.MainWindow;
            // Gives the position of the control's top-left corner relative to the main window, in
            // device-independent units.
            Point point = ctl.TranslatePoint(new Point(0, 0), w);

            // M11 is the horizontal scale from device-independent units to physical pixels; for
            // example, 1.5 at 144 DPI turns a point X of 100 into a left of 150.
            double density = HandleSource.CompositionTarget.TransformToDevice.M11;
            int left = (int)(point.X * density);

			// When the main window is a MainWindow, left ignores the measured position and is
			// derived from a fixed base scaled by the window's m_Resolution and the DPI factor.
			// With a resolution of 1.0 and a factor of 1.5, left is (int)538.5, which is 538.
			if (w.GetType() == typeof(MainWindow))
			{
				const double BASE_LEFT = 359.0; 
				double resolution = (w as MainWindow).m_Resolution;
				left = (int)(BASE_LEFT * resolution * density);
			}

			int top = (int)(point.Y * density);
            // Uses the control's declared Width and Height, so the control must set them
            // explicitly. They are scaled by the same factor; for example, 200 at 1.5 gives 300.
            int width = (int)(ctl.Width * density);
            int height = (int)(ctl.Height * density);

            // WPF elements share the handle of the window that hosts them, so Handle is that
            // window's HWND, sent to the API with the rectangle in physical pixels.
            MediaProperty mediaProperty = new MediaProperty
            {
                hWnd = this.Handle,
                Left = left,
                Top = top,
                Width = width,
                Height = height
            };

            APIConnector.SetChunk(ChunkValueType.WindowProperty, mediaProperty);
        }

        /// <summary>
        /// Видео-Окно
        /// </summary>
        public HwndSource HandleSource
        {
            get
            {
                // Returns null while the control is not connected to a presentation source; in
                // that case Handle and Initialize throw.
                return PresentationSource.FromVisual(m_VideoControl) as HwndSource;
            }
        }

        /// <summary>
        /// HandleWin32
        /// </summary>
        public IntPtr Handle
        {
            get
            {
                return this.HandleSource.Handle;
            }
        }

        /// <summary>
        /// Вкл\Выкл камеры
        /// </summary>
        public bool IsCameraOn
        {
            get
            {
                return m_IsCameraOn;
            }
        }
        /// <summary>
        /// Старт превью камеры
        /// </summary>
        /// <returns></returns>
        public bool StartCamera()
        {
            return APIConnector.SetValue(APIValueType.Preview, PreviewCommand.PreviewStart);
        }
        /// <summary>
        /// Стоп превью камеры
        /// </summary>
        /// <returns></returns>
        public bool StopCamera()
        {
            return APIConnector.SetValue(APIValueType.Preview, PreviewCommand.PreviewStop);
        }

        /// <summary>
        /// Смена камеры
        /// </summary>
        /// <returns></returns>
        public bool SwitchCamera()
        {
            return APIConnector.SetValue(APIValueType.SwitchCamera, 0);
        }

        public bool SwitchCameraEnabled
        {
            get
            {

                // Queries the API on each access rather than using the value last raised through
                // SwitchCameraChanged.
                if (APIConnector.GetValue(APIValueType.SwitchCameraEnabled) > 0)
                    return true;
                else
                    return false;
            }
        }

        /// <summary>
        /// Записи
        /// </summary>
        public RecordFiles GetRecordFiles(string recordingDirectory="")
        {
            RecordFiles recordFiles = new RecordFiles();
            FilePath filePath = new FilePath { strFilePath = recordingDirectory };
            // An empty directory skips setting one and lists whatever directory the native side
            // already uses. A non-empty directory must be accepted by SetChunk, or an empty result
            // is returned.
            if (string.IsNullOrEmpty(recordingDirectory) || APIConnector.SetChunk(ChunkValueType.RecordingDirectory, filePath))
            {

                ChunkValueType chunkValueType = ChunkValueType.GetFileMetaDataList;
                IntPtr ptrDataOut = IntPtr.Zero;
                ulong length = 0;
                // The first call passes a null buffer and zero length only to learn the required
                // size, which GetChunk writes into length. The second call then fills a buffer of
                // that size.
                bool bIsSuccessful = APIConnector.GetChunk(chunkValueType, ptrDataOut, ref length);
                int recordsLength = (int)length;
                if (bIsSuccessful && recordsLength > 0)
                {
                    ptrDataOut = Marshal.AllocHGlobal(recordsLength);
                    if (APIConnector.GetChunk(chunkValueType, ptrDataOut, ref length))
                    {
                        // The buffer starts with an int count followed by that many RecordFile
                        // structures packed back to back. With a count of 3 and a structure size
                        // of S, they sit at offsets 4, 4+S and 4+2S.
                        int count = (int)Marshal.PtrToStructure(ptrDataOut, typeof(int));
                        int recordSize = Marshal.SizeOf(new AlriNo.MediaRecorder.RecordFile());
                        recordFiles.Count = count;
                        recordFiles.Buffer = new AlriNo.MediaRecorder.RecordFile[count];
                        for (int i = 0; i < count; i++)
                        {
                            int offset = sizeof(int) + recordSize*i;
                            IntPtr ptr = new IntPtr(ptrDataOut.ToInt64() + offset);
                            recordFiles.Buffer[i] = (AlriNo.MediaRecorder.RecordFile)Marshal.PtrToStructure(ptr, typeof(AlriNo.MediaRecorder.RecordFile));
                        }

                    }
                    Marshal.FreeHGlobal(ptrDataOut);
                }
            }

            return recordFiles;
        }

        public bool IsRecording
        {
            get
            {
                // True only while the last recorder status received from the API is
                // RecorderStarted, not as soon as StartRecord returns.
                return m_RecorderStatus == RecorderStatusType.RecorderStarted;
            }
        }

        public string RecordFile
        {
            get
            {
                return m_RecordingFile;
            }
        }

        public string RecordingTime
        {
            get
            {
                string duration = "";
                if (this.IsRecording)
                {
                    // Wall-clock time elapsed since StartRecord succeeded, formatted by
                    // TicksToStringTime; empty when not recording.
                    duration = APIConnector.TicksToStringTime((DateTime.Now - m_RecorderStartTime).Ticks);
                }
                return duration;
            }
        }

        /// <summary>
        /// The getter returns the cached flag; the setter also pushes the flag to the API through
        /// BoolToValue, ignoring whether that call succeeds.
        /// </summary>
        public bool RecorderVideoVisible
        {
            get
            {
                return m_RecorderVideoVisible;
            }
            set
            {
                m_RecorderVideoVisible = value;
                APIConnector.SetValue(APIValueType.RecorderVideoVisibleState, APIConnector.BoolToValue(value));
            }
        }

        public bool StartRecord(string fileName, int fileIndex)
        {
            RecordingFileData fileData = new RecordingFileData() { FileName = fileName, FileIndex = fileIndex };
            // The capture file name and index must be accepted before the start command is sent.
            // If either call fails, the start time and file name stay unchanged.
            bool bRes = APIConnector.SetChunk(ChunkValueType.SetCaptureFileName, fileData);
            if (bRes)
            {
                // The recording type follows the last preview status: video while the camera is
                // on, audio otherwise.
                if (this.IsCameraOn)
                {
                    bRes = APIConnector.SetValue(APIValueType.Recorder, RecorderCommand.StartVideoRecording);
                }
                else
                {
                    bRes = APIConnector.SetValue(APIValueType.Recorder, RecorderCommand.StarAudioRecording);
                }
                if (bRes)
                {
                    m_RecorderStartTime = DateTime.Now;
                    m_RecordingFile = fileName;
                }
            }
            return bRes;
        }

        public bool StopRecord()
        {
            bool bRes = APIConnector.SetValue(APIValueType.Recorder, RecorderCommand.StopRecording);
            if (bRes)
            {
                m_RecorderStartTime = new DateTime(0);
            }
            return bRes;
        }
        public bool RemoveRecord(string fileName)
        {
            FilePath filePath = new FilePath() { strFilePath = fileName };
            return APIConnector.SetChunk(ChunkValueType.RemoveFile, filePath);
        }

        public long PlayerDuration
        {
            get
            {
                return m_PlayerDuration;
            }
        }
        public string PlayerDurationString
        {
            get
            {
                return APIConnector.TicksToStringTime(this.PlayerDuration);
            }
        }

        public long PlayerPosition
        {
            get
            {
                // Read from the API on each access and truncated from double to long. The setter
                // sends the new position without checking it against the cached range.
                return (long)APIConnector.GetValue(APIValueType.PlayerPosition);
            }

            set
            {
                APIConnector.SetValue(APIValueType.PlayerPosition, value);
            }
        }

        public string PlayerPositionString
        {
            get
            {
                return APIConnector.TicksToStringTime(this.PlayerPosition);
            }
        }

        public string PlayerFile
        {
            get
            {
                return m_PlayerFile;
            }
        }

        /// <summary>
        /// Works like RecorderVideoVisible, but for the playback video.
        /// </summary>
        public bool PlayerVideoVisible
        {
            get
            {
                return m_PlayerVideoVisible;
            }
            set
            {
                m_PlayerVideoVisible = value;
                APIConnector.SetValue(APIValueType.PlabackVideoVisibleState, APIConnector.BoolToValue(value));
            }
        }

        public PlaybackStatusType PlayerStatus
        {
            get
            {
                return m_PlayStatus;
            }
        }

        public bool PlayerRange(long FromPosition, long ToPosition)
        {
            // The unclamped positions are sent to the API, while the cached bounds that
            // StartPlayer uses clamp negatives to zero; for example, -5 and 300 are stored as 0
            // and 300.
            MediaPlayRange playRange = new MediaPlayRange() { StartPostion = FromPosition, EndPostion = ToPosition };
            if(APIConnector.SetChunk(ChunkValueType.PlayRange, playRange))
            {
                m_PlayerRangeStartPostion = FromPosition>=0? FromPosition:0;
                m_PlayerRangeEndPostion = ToPosition >= 0 ? ToPosition : 0;
                return true;
            }
            return false;
        }
        public bool OpenPlayer(string fileName)
        {
            bool bRes = false;
            // Duration is reset first, so a failed open leaves it at zero. On success the range
            // end becomes the file's duration, but the range start keeps any earlier PlayerRange
            // value.
            m_PlayerDuration = 0;
            if (!string.IsNullOrEmpty(fileName))
            {
                FilePath filePath = new FilePath() { strFilePath = fileName };
                bRes = APIConnector.SetChunk(ChunkValueType.SetPlayerFileName, filePath);
                if (bRes)
                {
                    m_PlayerDuration = (long)APIConnector.GetValue(APIValueType.PlayerDuration);
                    m_PlayerRangeEndPostion = (m_PlayerDuration >= 0) ? m_PlayerDuration : 0;
                    m_PlayerFile = fileName;
                }
            }

            return bRes;
        }

        public bool StartPlayer()
        {
            // Refuses to play unless the cached range spans more than 10 units: start 0 and end 10
            // returns false, while end 11 sends the start command. Because the end starts at 0,
            // this also blocks playback before any file has been opened.
            if ((m_PlayerRangeEndPostion - m_PlayerRangeStartPostion) <= 10)
                return false;

            return APIConnector.SetValue(APIValueType.Playback, PlaybackCommand.StartPlaying);
        }
        public bool PausePlayer()
        {
            return APIConnector.SetValue(APIValueType.Playback, PlaybackCommand.PausePlaying);
        }
        public bool StopPlayer()
        {
            return APIConnector.SetValue(APIValueType.Playback, PlaybackCommand.StopPlaying);
        }

        public string GetMediaDuration(string FilePath)
        {
            return "00:00";
        }
        public bool UpdateFileMetadata(string fileName)
        {
            FilePath filePath = new FilePath() { strFilePath = fileName };
            return APIConnector.SetChunk(ChunkValueType.UpdateFileMetadata, filePath);
        }
        public bool ExportFile(RecordFile Record, string ToFile)
        {
            string SourceFile = Record.FileName;

            long FromPosition = Record.Metadata.StartPostion;
            long ToPosition = Record.Metadata.EndPostion;

            // Compares against the duration of the file currently open in the player, and an end
            // at or past it is sent as 0. For example, with a duration of 5000, an end of 5000
            // becomes 0 while 4000 is kept.
            if (ToPosition >= PlayerDuration)
                ToPosition = 0;

            AlriNo.MediaRecorder.ExportFile exportFile = new MediaRecorder.ExportFile()
            {
                SourceFile = SourceFile,
                DestFile = ToFile,
                StartPostion = FromPosition,
                EndPostion = ToPosition,
                ParameterIndexes = Record.Metadata.ParameterIndexes,
                ParameterValues = Record.Metadata.ParameterValues
            };
            return APIConnector.SetChunk(ChunkValueType.ExportFile, exportFile);
        }
        public bool RenameFile(string OldFileName, string NewFileName)
        {
            RenameFileData renameFileData = new RenameFileData() { OldFileName = OldFileName, NewFileName = NewFileName };
            return APIConnector.SetChunk(ChunkValueType.RenameFile, renameFileData);
        }

    }
}
