/*
 * A WPF user control that wraps an IMediaRecorder (a WavesRecorder drawing into pnlVideo) for
 * camera preview, recording, playback, export and file handling. Most public members forward
 * straight to the recorder. The control adds its own UI state: the camera button text, whether the
 * switch-camera button is enabled, and the caption and text label laid over the video panel. The
 * recorder's four status events are handled here, which update those labels or buttons and then
 * re-raise matching events for the host. The label setters and the recorder-status handler check
 * the Dispatcher and re-invoke themselves on the UI thread. The Async methods run the work on a
 * new thread and raise their completion events from that worker thread, so handlers must marshal
 * to the UI themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Controls;
using AlriNo.MediaRecorder;
using System.Windows.Threading;
using System.Windows;

namespace AlriNo.Controls
{
    public partial class RecordingControl : UserControl, IWavesControl
    {

        /// <summary>
        /// Keys into m_StatusTexts, naming which caption or message goes on the video overlay.
        /// </summary>
        public enum StatusText
        {
            Status,
            NoCamera,
            CameraInUse,
            FileName,
            Recording
        }
        /// <summary>
        /// Filled in the constructor. Status and FileName map to empty strings, so the setters that
        /// use them hide the caption label. NoCamera, CameraInUse and Recording come from
        /// resources.
        /// </summary>
        private Dictionary<StatusText, string> m_StatusTexts;
 
        /// <summary>
        /// Created in the constructor. Every forwarding member and status getter below reads
        /// through it.
        /// </summary>
        private IMediaRecorder m_MediaRecorder = null;

        /// <summary>
        /// The value 1 marks "not yet scaled", and the Resolution setter uses it as its only guard.
        /// </summary>
        private double m_Resolution = 1;

        public RecordingControl()
        {
            try
            {
                // InitializeComponent must run before the recorder is built, because WavesRecorder
                // is handed pnlVideo from the XAML.
                InitializeComponent();
                m_MediaRecorder = new WavesRecorder(pnlVideo);
                // The recorder's events are routed to the private handlers below, which update
                // this control and then re-raise the matching public events.
                m_MediaRecorder.VideoStatusChanged += OnVideoStatusChanged;
                m_MediaRecorder.RecorderStatusChanged += OnRecorderStatusChanged;
                m_MediaRecorder.PlayerStatusChanged += OnPlayerStatusChanged;
                m_MediaRecorder.SwitchCameraChanged += OnSwitchCameraChanged;

                m_StatusTexts = new Dictionary<StatusText, string>(){
                                                    {StatusText.Status, ""},
                                                    {StatusText.NoCamera, AppHelper.GetResource("RecordingControl_NoCamera")},
                                                    {StatusText.CameraInUse, AppHelper.GetResource("RecordingControl_CameraInUse")},
                                                    {StatusText.FileName, ""},
                                                    {StatusText.Recording, AppHelper.GetResource("RecordingControl_Recording")}
                                                    };
            }
            catch (Exception ec)
            {
                // Any failure is only reported, so the control may be left with some fields unset.
                AppHelper.ErrorHandler(ec, true);
            }
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #region Control Property

        /// <summary>
        /// The setter scales the panels and button padding only while m_Resolution is still 1.0.
        /// For example, setting 1.5 scales everything and stores 1.5, and a later set to 2 is
        /// ignored. Setting 1.0 first leaves the guard open, so a later value still applies.
        /// pnlCont is scaled with applyToReference true, while the two video panels use false.
        /// </summary>
        public double Resolution   // to set the resolution only once, i.e. load only time
        {
            get { return (m_Resolution); }
            set {
                if (m_Resolution == 1.0)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                    AppHelper.SetResolution(pnlVideo, value, applyToReference: false);
                    AppHelper.SetResolution(pnlVideoOn, value, applyToReference: false);

                    // Each padding side is multiplied by the factor. For example, with a factor of
                    // 1.5, a padding of 10,4,10,4 becomes 15,6,15,6.
                    cmdVideo.Padding = new Thickness(cmdVideo.Padding.Left * value, cmdVideo.Padding.Top * value,
                                                        cmdVideo.Padding.Right * value, cmdVideo.Padding.Bottom * value);
                }
            }
        }

        /// <summary>
        /// Read live from the recorder, so it reflects preview state even when it was changed
        /// without this control's buttons.
        /// </summary>
        public bool IsCameraOn { get { return (m_MediaRecorder.IsCameraOn); } }
       
        /// <summary>
        /// Writes the button directly. SetCameraCommand and OnSwitchCameraChanged also change this
        /// same flag.
        /// </summary>
        public bool SwitchCameraDisabled { 
            get{ return(cmdSwitchCamera.Disabled); }
            set { cmdSwitchCamera.Disabled = value; }
        }

        /// <summary>
        /// Whether the recorder can switch cameras. SetCameraCommand reads it to decide if the
        /// switch button may be enabled.
        /// </summary>
        public bool SwitchCameraEnabled { get { return (m_MediaRecorder.SwitchCameraEnabled); } }

        #endregion

        #region Control Function

        public void Initialize()
        {
            // Forwards to the recorder. Whatever setup it does is the recorder's own.
            m_MediaRecorder.Initialize();
        }

        /// <summary>
        /// when error occured in start camera process return false
        /// </summary>
        /// <returns></returns>
        public bool StartCamera()
        {
            // Drawing of this control within the main window is suspended while the recorder
            // starts the camera, and resumed right after the call returns.
            Win32Api.SuspendDrawing(this, Application.Current.MainWindow);

            bool ready = m_MediaRecorder.StartCamera();

            Win32Api.ResumeDrawing(this, Application.Current.MainWindow);

            // Start Preview
            if (ready)
            {
                // Only on success does the button change to its stop text and the switch-camera
                // button get enabled. On failure the UI is left as it was.
                SetCameraCommand(true);
            }
            return (ready);
        }

        /// <summary>
        /// when error occured in stop camera process return false
        /// </summary>
        /// <returns></returns>
        public bool StopCamera()
        {
            // Unlike StartCamera, no drawing suspension is done here.
            bool ready = m_MediaRecorder.StopCamera();

            // Stop Preview
            if (ready)
            {
                // On success the button reverts to its start text and the switch-camera button is
                // disabled.
                SetCameraCommand(false);
            }
            return (ready);
        }

        // to avoid 'disconnected gui' we run on other thread

        public delegate void GetRecordFilesAsyncCompletedDelegate(RecordFiles? RecordFiles, string SelectedFile);
        /// <summary>
        /// Raised on the worker thread started by GetRecordFilesAsync, not on the UI thread.
        /// </summary>
        public event GetRecordFilesAsyncCompletedDelegate GetRecordFilesAsyncCompleted;
        /// <summary>
        /// The listing runs on a new thread. The completion event fires even when the listing
        /// threw, in which case record is null. selectedFile is passed through unchanged so the
        /// handler can restore a selection.
        /// </summary>
        public void GetRecordFilesAsync(string recordingDirectory, string selectedFile = "")
        {
            Thread thread = new Thread(new ThreadStart(delegate ()
            {
                RecordFiles? record = null;
                try
                {
                    record = GetRecordFiles(recordingDirectory);
                }
                catch (Exception ex)
                {
                    AppHelper.ErrorHandler(ex, true);
                }

                if (GetRecordFilesAsyncCompleted != null)
                {
                    GetRecordFilesAsyncCompleted(record, selectedFile);
                }
            }));

            thread.Start();
        }
        /// <summary>
        /// Synchronous version. Exceptions propagate to the caller here, whereas the Async wrapper
        /// catches them.
        /// </summary>
        public RecordFiles GetRecordFiles(string recordingDirectory)
        {
            return (m_MediaRecorder.GetRecordFiles(recordingDirectory));
        }

        public string RecordFile { 
            get { return (m_MediaRecorder.RecordFile); }
        }

        public bool IsRecording { 
            get { return (m_MediaRecorder.IsRecording); }
        }

        public string RecordingTime { 
            get { return (m_MediaRecorder.RecordingTime); }
        }

        public bool RecorderVideoVisible {
            get { return (m_MediaRecorder.RecorderVideoVisible); }
            set { m_MediaRecorder.RecorderVideoVisible = value; }
        }

        /// <summary>
        /// The label is written only when recording started and the camera preview is off. For
        /// example, StartRecord("C:\\rec\\a.wav", 0) with the camera off shows "a.wav". With the
        /// preview on, nothing is written here.
        /// </summary>
        public bool StartRecord(string fileName, int fileIndex)
        {
            bool started = m_MediaRecorder.StartRecord(fileName, fileIndex);
            if (started)
            {                
                if (!m_MediaRecorder.IsCameraOn)
                {
                    SetRecordingStatusText(fileName);  // in camera preview, show recording time
                }
            }
            return (started);
        }

        /// <summary>
        /// to be used from recording panel, since it can take a second or two
        /// this method will make the stop record process in different thread and allow continuous recording immediately after 'stop'
        /// there is chance that the continuous 'record' also failed because first thread is not done yet, user need to try again
        /// </summary>
        public void StopRecordAsync()
        {
            // The stop runs on a new thread with no completion event, so the bool from StopRecord
            // is discarded. Exceptions are only reported.
            Thread thread = new Thread(new ThreadStart(delegate ()
            {
                try
                {
                    StopRecord();
                }
                catch (Exception ex)
                {
                    AppHelper.ErrorHandler(ex, true);
                }
                    
            }));

            thread.Start();
        }

        public bool StopRecord()
        {
            // A recording whose time still reads "00:00" delays the stop by a second. When called
            // synchronously from the UI thread, this blocks the UI for that second.
            if (RecordingTime == "00:00")
                Thread.Sleep(1000); //to stop recording immediately will cause problem, so wait 1 second
            
            bool stopped = m_MediaRecorder.StopRecord();
            // preview will be opened all the time allow for monitoring purpose
            // to stop preview, we need to click the start/stop camera button
            return (stopped);
        }

        /// <summary>
        /// Forwards to the recorder and returns its result unchanged.
        /// </summary>
        public bool RemoveRecord(string fileName)
        {
            return (m_MediaRecorder.RemoveRecord(fileName));
        }

        public PlaybackStatusType PlayerStatus {
            get { return (m_MediaRecorder.PlayerStatus); } 
        }

        /// <summary>
        /// Both get and set go straight to the recorder. The units are whatever the recorder uses.
        /// </summary>
        public long PlayerPosition {
            get { return (m_MediaRecorder.PlayerPosition); }
            set { m_MediaRecorder.PlayerPosition = value; }
        }

        public long PlayerDuration {
            get { return (m_MediaRecorder.PlayerDuration); }
        }

        public string PlayerPositionString {
            get { return (m_MediaRecorder.PlayerPositionString); }
        }

        public string PlayerDurationString {
            get { return (m_MediaRecorder.PlayerDurationString); }
        }

        public bool PlayerVideoVisible {
            get { return (m_MediaRecorder.PlayerVideoVisible); }
            set { m_MediaRecorder.PlayerVideoVisible = value; }
        }

        /// <summary>
        /// Forwards both bounds unchanged. Any checking of their order is left to the recorder.
        /// </summary>
        public bool PlayerRange(long FromPosition, long ToPosition)
        {
            return (m_MediaRecorder.PlayerRange(FromPosition, ToPosition));
        }

        /// <summary>
        /// Carries only the item that was requested, with no success flag.
        /// </summary>
        public delegate void OpenPlayerAsyncCompletedDelegate(RecordItem recordItem);
        public event OpenPlayerAsyncCompletedDelegate OpenPlayerAsyncCompleted;

        public void OpenPlayerAsync(RecordItem recordItem)
        {
            // OpenPlayer runs on a worker thread, and OpenPlayerAsyncCompleted is raised on that
            // same thread, also after OpenPlayer threw, so the handler still ends the open.
            Thread thread = new Thread(new ThreadStart(delegate ()
            {
                try
                {
                    OpenPlayer(recordItem);
                }
                catch (Exception ex)
                {
                    AppHelper.ErrorHandler(ex, true);
                }
                
                if (OpenPlayerAsyncCompleted != null)
                {
                    OpenPlayerAsyncCompleted(recordItem);
                }
            }));

            thread.Start();
        }
        /// <summary>
        /// A null item sends a null path to the recorder. The label is updated whether or not the
        /// open succeeded, and SetPlaybackStatusText marshals to the UI thread because
        /// OpenPlayerAsync calls this from a worker.
        /// </summary>
        public bool OpenPlayer(RecordItem recordItem)
        {
            string filePath = null;
            if (recordItem != null)
                filePath = recordItem.FilePath;

            bool opened = m_MediaRecorder.OpenPlayer(filePath);
            SetPlaybackStatusText(filePath);
            return (opened);
        }

        /// <summary>
        /// StartPlayer, PausePlayer and StopPlayer forward directly. Any player status changes come
        /// back through OnPlayerStatusChanged.
        /// </summary>
        public bool StartPlayer()
        {
            return (m_MediaRecorder.StartPlayer());
        }

        public bool PausePlayer()
        {
            return (m_MediaRecorder.PausePlayer());
        }

        public bool StopPlayer()
        {
            return (m_MediaRecorder.StopPlayer());
        }
        
        /// <summary>
        /// Takes any path, not just the currently opened player file.
        /// </summary>
        public string GetMediaDuration(string FilePath)
        {
            return (m_MediaRecorder.GetMediaDuration(FilePath));
        }
        
        /// <summary>
        /// Forwards the path unchanged and returns the recorder's result.
        /// </summary>
        public bool UpdateFileMetadata(string FilePath)
        {
            return (m_MediaRecorder.UpdateFileMetadata(FilePath));
        }

        /// <summary>
        /// Handlers receive the arguments that were passed in but no result, so they cannot tell
        /// from the event whether the export succeeded.
        /// </summary>
        public delegate void ExportFileAsyncCompletedDelegate(RecordFile Record, string ToFile);
        public event ExportFileAsyncCompletedDelegate ExportFileAsyncCompleted;
        
        // to avoid 'disconnected gui' we run on other thread
        public void ExportFileAsync(RecordFile Record, string ToFile)
        {
            // Same pattern as GetRecordFilesAsync. The completion event fires on the worker thread
            // even after a failure.
            Thread thread = new Thread(new ThreadStart(delegate ()
            {
                try
                {
                    ExportFile(Record, ToFile);
                }
                catch (Exception ex)
                {
                    AppHelper.ErrorHandler(ex, true);
                }

                if (ExportFileAsyncCompleted != null)
                {
                    ExportFileAsyncCompleted(Record, ToFile);
                }
            }));

            thread.Start();
        }

        /// <summary>
        /// Synchronous export. Exceptions propagate here, whereas the Async wrapper catches them.
        /// </summary>
        public bool ExportFile(RecordFile Record, string ToFile)
        {
            return (m_MediaRecorder.ExportFile(Record, ToFile));
        }
        
        /// <summary>
        /// Forwards both names unchanged and returns the recorder's result.
        /// </summary>
        public bool RenameFile(string OldFileName, string NewFileName)
        {
            return (m_MediaRecorder.RenameFile(OldFileName, NewFileName));
        }


        #endregion
        
        /// <summary>
        /// These are re-raised by the private handlers. RecorderStatusChanged fires on the UI
        /// thread, while the other three fire on whatever thread the recorder used.
        /// </summary>
        public event VideoStatusChangedDelegate VideoStatusChanged;
        public event RecorderStatusChangedDelegate RecorderStatusChanged;
        public event PlayerStatusChangedDelegate PlayerStatusChanged;
        public event SwitchCameraChangedDelegate SwitchCameraChanged;

        /// <summary>
        /// When the camera is on, the switch button is enabled only if the recorder reports
        /// SwitchCameraEnabled. When the camera is off, it is always disabled.
        /// </summary>
        private void SetCameraCommand(bool onState)
        {
            if (onState)
            {
                cmdVideo.Text = AppHelper.GetResource("RecordingPanel_StopCamera");     // to stop preview, we need to click the start/stop camera button

                if (m_MediaRecorder.SwitchCameraEnabled)
                {
                    cmdSwitchCamera.Disabled = false;
                }
                else cmdSwitchCamera.Disabled = true;
            }
            else
            {
                cmdVideo.Text = AppHelper.GetResource("RecordingPanel_StartCamera");
                cmdSwitchCamera.Disabled = true;
            }
        }

        /// <summary>
        /// The button and its icon are kept in step so that neither can start or stop the camera on
        /// its own.
        /// </summary>
        public void SetVideoIconDisable(bool disabled)
        {
            cmdVideo.Disabled = disabled;
            cmdVideoIcon.Disabled = disabled;
        }

        private void OnVideoStatusChanged(PreviewStatusType status)
        {
            try
            {
                SetVideoStatusText(status);

                if (VideoStatusChanged != null)
                {
                    VideoStatusChanged(status);
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Calls from other threads are re-run through a synchronous Dispatcher.Invoke, so the
        /// recorder's thread waits for the UI update.
        /// </summary>
        private void OnRecorderStatusChanged(RecorderStatusType status)
        {
            try
            {
                Dispatcher dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    switch (status)
                    {
                        // While a recording runs, the camera button is disabled. Stopping
                        // re-enables it.
                        case RecorderStatusType.RecorderStarted:
                            SetVideoIconDisable(true);      // to avoid user stop camera during start recording
                            break;
                        case RecorderStatusType.RecorderStopped:
                            SetVideoIconDisable(false);
                            break;
                        // A disconnect stops the camera and re-enables the button. Subscribers
                        // then see it reported as RecorderStopped, so they never receive
                        // RecorderDisconnected. Any other status passes through unchanged.
                        case RecorderStatusType.RecorderDisconnected:
                            StopCamera();
                            SetVideoIconDisable(false);
                            status = RecorderStatusType.RecorderStopped;
                            break;
                    }

                    if (RecorderStatusChanged != null)
                    {
                        RecorderStatusChanged(status);
                    }
                }
                else
                {
                    dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                    {
                        OnRecorderStatusChanged(status);
                    });
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }

        }

        /// <summary>
        /// Nothing in this control changes on player status. The status is only forwarded, on the
        /// thread the recorder raised it on.
        /// </summary>
        private void OnPlayerStatusChanged(PlaybackStatusType status)
        {
            try
            {
                if (PlayerStatusChanged != null)
                {
                    PlayerStatusChanged(status);
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }

        }

        /// <summary>
        /// The change is applied and forwarded only while the camera is on and not recording.
        /// Otherwise it is dropped entirely and the button keeps its current state.
        /// </summary>
        private void OnSwitchCameraChanged(bool bIsCameraSwitchEnabled)
        {
            try
            {
                if (IsCameraOn && !IsRecording)
                {
                    SwitchCameraDisabled = !bIsCameraSwitchEnabled;
                    if (SwitchCameraChanged != null)
                    {
                        SwitchCameraChanged(bIsCameraSwitchEnabled);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Chooses the overlay message for a preview status. A non-empty message shows it with the
        /// empty Status caption, which is hidden. An empty result hides the overlay and shows the
        /// player file name instead. For example, CameraInUse shows the CameraInUse text. CameraOff
        /// while recording, or any status not listed, leaves sText empty and falls through to the
        /// playback label.
        /// </summary>
        private void SetVideoStatusText(PreviewStatusType status)
        {
            try
            {
                Dispatcher dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    string sText = "";
                    switch (status)
                    {
                        case PreviewStatusType.CameraOff:
                            if (!IsRecording)
                            {                                
                                // On CameraOff the current preview status is read back from
                                // APIConnector, through an int cast. A NoCamera reading shows that
                                // message instead of the player file.
                                if ((PreviewStatusType)(int)APIConnector.GetValue(APIValueType.PreviewStatus) == PreviewStatusType.NoCamera)
                                    sText = m_StatusTexts[StatusText.NoCamera];
                                else
                                    SetPlaybackStatusText(m_MediaRecorder.PlayerFile);
                            }
                            break;
                        case PreviewStatusType.CameraDisconnected:
                            if (!IsRecording)
                            {
                                // A lost camera while not recording stops the preview and resets
                                // the buttons. During a recording this case does nothing, leaving
                                // it to the recorder's own events.
                                StopCamera();
                                SetCameraCommand(false);
                                SetPlaybackStatusText(m_MediaRecorder.PlayerFile);
                            }
                            break;
                        case PreviewStatusType.CameraInUse:
                            sText = m_StatusTexts[StatusText.CameraInUse];
                            break;
                        case PreviewStatusType.NoCamera:
                            sText = m_StatusTexts[StatusText.NoCamera];
                            break;
                    }

                    if (!String.IsNullOrEmpty(sText))
                    {
                        lblVideoCaption.Text = m_StatusTexts[StatusText.Status];
                        if (String.IsNullOrEmpty(lblVideoCaption.Text))
                            lblVideoCaption.Visibility = Visibility.Hidden;
                        else lblVideoCaption.Visibility = Visibility.Visible;

                        lblVideoText.Text = sText;
                        lblVideo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // This branch also runs after the CameraOff and CameraDisconnected cases
                        // above, so the playback label may be set twice in one call.
                        lblVideo.Visibility = Visibility.Hidden;
                        SetPlaybackStatusText(m_MediaRecorder.PlayerFile);
                    }
                }
                else
                {
                    dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                    {
                        SetVideoStatusText(status);
                    });
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Shows the recording file's name under the Recording caption, with a colon appended. For
        /// example, a "Recording" resource and "C:\\rec\\a.wav" give "Recording:" over "a.wav". A
        /// path with no file name part clears both texts and hides the overlay. An empty resource
        /// hides only the caption.
        /// </summary>
        private void SetRecordingStatusText(string FilePath)
        {
            try
            {
                Dispatcher dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    string sFileName = Path.GetFileName(FilePath);                    
                    if (!String.IsNullOrEmpty(sFileName))
                    {
                        lblVideoCaption.Text = m_StatusTexts[StatusText.Recording];
                        if (String.IsNullOrEmpty(lblVideoCaption.Text))
                            lblVideoCaption.Visibility = Visibility.Hidden;
                        else 
                        {
                            lblVideoCaption.Text += ":";
                            lblVideoCaption.Visibility = Visibility.Visible;
                        }

                        lblVideoText.Text = sFileName;
                        lblVideo.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        lblVideoCaption.Text = "";
                        lblVideoText.Text = "";
                        lblVideo.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                    {
                        SetRecordingStatusText(FilePath);
                    });
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Shows the player file's name under the FileName caption, which is empty and so hidden.
        /// Null or empty paths clear and hide the overlay.
        /// </summary>
        private void SetPlaybackStatusText(string FilePath)
        {
            try
            {
                Dispatcher dispatcher = this.Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    string sFileName = ""; 

                    if (!String.IsNullOrEmpty(FilePath))
                        sFileName = Path.GetFileName(FilePath);

                    if (!String.IsNullOrEmpty(sFileName))
                    {
                        lblVideoCaption.Text = m_StatusTexts[StatusText.FileName];
                        if (String.IsNullOrEmpty(lblVideoCaption.Text))
                            lblVideoCaption.Visibility = Visibility.Hidden;
                        else lblVideoCaption.Visibility = Visibility.Visible;

                        // IndexOf finds ".wmv" anywhere in the name, so "a.wmv.bak" counts as
                        // video too.
                        int i = sFileName.IndexOf(".wmv");   // this show it is video file
                        // Non-video names such as "a.mp3" are always shown. Video names are shown
                        // only when the preview is off and recording. Otherwise the caption is
                        // updated but lblVideoText and lblVideo's visibility are left unchanged.
                        if (i == -1)
                        {
                            lblVideoText.Text = sFileName;
                            lblVideo.Visibility = Visibility.Visible;
                        }            
                        else if (!IsCameraOn && IsRecording)
                        {
                            lblVideoText.Text = sFileName;
                            lblVideo.Visibility = Visibility.Visible;
                        }
                    }
                    else
                    {
                        lblVideoCaption.Text = "";
                        lblVideoText.Text = "";
                        lblVideo.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    dispatcher.Invoke(DispatcherPriority.Normal, (Action)delegate ()
                    {
                        SetPlaybackStatusText(FilePath);
                    });
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Only reached through ButtonControl_Click, and the result is ignored there.
        /// </summary>
        private bool SwitchCamera()
        {
            return (m_MediaRecorder.SwitchCamera());
        }

        private void cmdVideo_Click(object sender, RoutedEventArgs e)
        {
            // Toggles the camera based on live recorder state. The results are ignored, and the
            // button text changes only when the start or stop succeeds.
            if (!IsCameraOn)
                StartCamera();
            else StopCamera();
        }

        private void ButtonControl_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // A shared click handler that picks the action by control name. Only
                // cmdSwitchCamera does anything, and any other sender is ignored.
                string controlName = AppHelper.GetControlName(sender);
                if (controlName == "cmdSwitchCamera")
                {
                    SwitchCamera();
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
    }
}
