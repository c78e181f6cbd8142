/*
 * Hosts a WPF panel that records audio or video into a folder under the user profile, lists the
 * recordings there, and plays back, trims, renames, deletes and exports them. Most heavy work goes
 * through recordingControl. Its async calls (listing files, opening the player, stopping a
 * recording, exporting) finish in completion handlers, which marshal back to the UI thread and
 * hide the processing overlay the caller showed. The selected record is kept in
 * m_LastSelectedRecord. Its effect settings and playback range are loaded from its metadata on
 * open, and written back when m_RecordFileMetadataChanged is set, on selection change, closing or
 * export. Two dispatcher timers drive the position display during playback or recording, and the
 * remaining-time label while the panel is shown.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media.Animation;

using AlriNo.MediaRecorder;
using System.Windows.Threading;
using System.Threading;
using Microsoft.VisualBasic.FileIO;
using System.Windows.Input;
using System.Diagnostics;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for RecordingPanel.xaml
    /// </summary>

    public partial class RecordingPanel : UserControl, IMovePanel, IWavesControl, IWavesControlAPIValue
    {
        /// <summary>
        /// Raised by the cmdBack button; nothing is raised when no handler is attached.
        /// </summary>
        public event GotoHomeDelegate GotoHome;

        /// <summary>
        /// Backs IsShow; the player handlers also read it to keep video hidden while the panel is
        /// not shown.
        /// </summary>
        private bool m_IsShow = false;
        /// <summary>
        /// Maps each record type to its file extension, upper case and without the dot. Listing
        /// compares it against the upper-cased extension of a file found on disk. New recordings,
        /// the save dialog filter and file names use the lower-case form, so "WMV" becomes ".wmv".
        /// </summary>
        private Dictionary<RecordItem.recordType, string> m_FileExtension = new Dictionary<RecordItem.recordType, string>() { { RecordItem.recordType.audio, "WMA" }, { RecordItem.recordType.video, "WMV" } };
        /// <summary>
        /// Set on the first show, when the recorder is initialized and records are loaded, and
        /// cleared by OnClosing. While false, file-list results are ignored and selections close
        /// the player.
        /// </summary>
        private bool m_IsRecorderInit = false;
        /// <summary>
        /// Last capture-device availability reported through SetAPIValue.
        /// </summary>
        private bool m_IsCaptureDevice = false;
        /// <summary>
        /// Backing field for PlayerInProcess; true from OpenPlayer until the open completes.
        /// </summary>
        private bool m_PlayerInProcess = false;
        /// <summary>
        /// Status-bar state handed to StatusBar.SetStatusBar, one flag per message type; None
        /// starts on and NoCaptureDevice starts off.
        /// </summary>
        private Dictionary<StatusBar.StatusBarType, bool> m_StatusBarState = new Dictionary<StatusBar.StatusBarType, bool>()
        {
            {StatusBar.StatusBarType.None,true },
            {StatusBar.StatusBarType.NoCaptureDevice,false }
        };
        /// <summary>
        /// Disable mode returned by the last status-bar update; reset to false before each update.
        /// </summary>
        private bool m_StatusBarDisableMode = false;

        /// <summary>
        /// Created lazily by MediaPositionTimer; ticks every m_MediaPositionTimerInterval
        /// milliseconds while media plays or a recording runs.
        /// </summary>
        private DispatcherTimer m_MediaPositionTimer;
        private int m_MediaPositionTimerInterval = 500;

        /// <summary>
        /// Created lazily by AvailableSpaceTimer; runs while the panel is shown, once per
        /// m_AvailableSpaceTimerInterval milliseconds.
        /// </summary>
        private DispatcherTimer m_AvailableSpaceTimer;
        private int m_AvailableSpaceTimerInterval = 1000;
        /// <summary>
        /// Remaining recording time; written by a background thread started on each tick and read
        /// on the UI thread.
        /// </summary>
        private double m_AvailableTime = 0;
        /// <summary>
        /// True when a waveform drag paused running playback, so that releasing the mouse resumes
        /// it.
        /// </summary>
        private bool m_PausePlayerByPlaybackWaveform = false;

        /// <summary>
        /// The record whose metadata is loaded into the controls; used by save, by export
        /// completion and by metadata write-back.
        /// </summary>
        private RecordItem m_LastSelectedRecord=null;

        /// <summary>
        /// Folder "Videos\Waves" under the user profile. Records are listed from here, new
        /// recordings are written here, and the open-location command opens it.
        /// </summary>
        private string m_FilesDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.UserProfile) + "\\Videos\\Waves";

        /// <summary>
        /// Dirty flag for the selected record's effect settings and playback range. Control changes
        /// and range edits set it; it is cleared when metadata is written and when a recording
        /// starts.
        /// </summary>
        private bool m_RecordFileMetadataChanged = false;

        public bool IsShow
        {
            get { return m_IsShow; }
            // Setting the property always runs OnShowChanged, even when the value is unchanged.
            set
            {
                m_IsShow = value;
                OnShowChanged(value);
            }
        }
        private double m_Resolution = 1;

        public double Resolution
        {
            get { return m_Resolution; }
            // Scaling is applied only while the stored value is still 1. Once it has been changed
            // to another value, later assignments are ignored.
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value);
                    AppHelper.SetResolution(pnlCommands, value, false);
                    AppHelper.SetResolution(processingGrid, value);
                }
            }
        }

        /// <summary>
        /// Reports the recorder's own state rather than a local flag.
        /// </summary>
        public bool IsRecording
        {
            get { return recordingControl.IsRecording; }
        }

        /// <summary>
        /// True only in the PlayerStarted state; a paused or stopped player counts as not playing.
        /// </summary>
        public bool IsPlaying
        {
            get { return (recordingControl.PlayerStatus == PlaybackStatusType.PlayerStarted); }
        }

        /// <summary>
        /// Setting it also disables the record list while a player open is pending, so no other
        /// record can be picked until the open completes.
        /// </summary>
        private bool PlayerInProcess
        {
            get { return m_PlayerInProcess; }
            set { m_PlayerInProcess = value; recordingList.Enable = !value; }
        }

        /// <summary>
        /// Play-button states passed to SetPlayCmdIamges; None is used when no record is open.
        /// </summary>
        public enum PlayImage
        {
            None,
            Play,
            Pause
        }

        public RecordingPanel()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads the current API values into the panel and its effect controls once the control has
        /// loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            InitVals();
        }


        #region IMovePanel Members     

        /// <summary>
        /// Explicit interface member that forwards to the element's own Margin, so IMovePanel
        /// callers can move the panel.
        /// </summary>
        Thickness IMovePanel.Margin
        {
            get
            {
                return this.Margin;
            }
            set
            {
                this.Margin = value;
            }
        }
        #endregion

        #region IWavesControl Members
        /// <summary>
        /// Receives pushed API values; types other than the two handled here are ignored.
        /// </summary>
        public void SetAPIValue(APIValueType type, object value)
        {
            switch (type)
            {
                case APIValueType.PreviewStatus:
                    recordingControl.SetVideoIconDisable(AppHelper.IsNoCamera(value));
                    break;
                case APIValueType.CaptureDeviceState:
                    m_IsCaptureDevice = AppHelper.IsCaptureDeviceAvailable(value);
                    SetStatusBar(StatusBar.StatusBarType.NoCaptureDevice, !m_IsCaptureDevice);
                    // A running camera is stopped when its capture device is lost.
                    if (!m_IsCaptureDevice && recordingControl.IsCameraOn)
                        recordingControl.StopCamera();
                    break;
            }
        }

        /// <summary>
        /// Returns a boxed 0 for every type.
        /// </summary>
        public object GetAPIValue(APIValueType type)
        {
            return 0;
        }

        /// <summary>
        /// Clearing m_IsRecorderInit first has two effects: a later show initializes the recorder
        /// again, and any file list still loading is ignored. Pending effect or range changes of
        /// the selected record are then written to its file.
        /// </summary>
        public void OnClosing()
        {
            m_IsRecorderInit = false;

            UpdateRecordFileMetadata();   
        }
        #endregion

        #region Events
        /// <summary>
        /// On the first show the recorder is initialized and the folder is listed; hiding stops the
        /// camera. In both cases video visibility and the remaining-time timer follow the shown
        /// state, and any exception goes to AppHelper.ErrorHandler.
        /// </summary>
        private void OnShowChanged(bool isShow)
        {
            try
            {
                if (isShow)
                {
                    // The flag is set before initializing, so LoadRecords_Process accepts the list
                    // when it arrives, and later shows skip initialization.
                    if (!m_IsRecorderInit)
                    {
                        m_IsRecorderInit = true;
                        recordingControl.Initialize();
                        LoadRecords("", m_FilesDirectory);
                    }
                }
                else
                {
                    if (recordingControl.IsCameraOn)
                        recordingControl.StopCamera();
                }

                SetVideoVisible(isShow);
                AvailableSpaceTimer(isShow);

            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Video is shown only when the panel is visible and a record is selected: the recorder's
        /// view while recording, otherwise the player's. Hiding always hides the player view, and
        /// hides the recorder view only during a recording.
        /// </summary>
        private void SetVideoVisible(bool visible)
        {
            if (visible && recordingList.SelectedIndex >= 0)
            {
                if (recordingControl.IsRecording)
                {
                    recordingControl.RecorderVideoVisible = true;
                }
                else
                {
                    recordingControl.PlayerVideoVisible = true;
                }
            }
            else
            {
                if (recordingControl.IsRecording)
                {
                    recordingControl.RecorderVideoVisible = false;
                }
                recordingControl.PlayerVideoVisible = false;
            }
        }

        #endregion

        #region Files operations
        /// <summary>
        /// Item type for the listFormat drop-down; ToString returns Name, so the list displays the
        /// extension text.
        /// </summary>
        private class RecordExtension
        {
            public string Name;
            public RecordItem.recordType Type;

            public RecordExtension(string name, RecordItem.recordType type)
            {
                this.Name = name;
                this.Type = type;
            }
            public override string ToString()
            {
                return Name;
            }
        }

        /// <summary>
        /// Rebuilds the format list from m_FileExtension after closing the drop-down, and selects
        /// the second entry when there is more than one.
        /// </summary>
        private void LoadFormats()
        {
            listFormat.IsDropDownOpen = false;
            listFormat.Items.Clear();
            foreach (KeyValuePair<RecordItem.recordType, string> f in m_FileExtension)
            {
                listFormat.Items.Add(new RecordExtension(f.Value, f.Key));
            }
            if (listFormat.Items.Count > 1)
                listFormat.SelectedIndex = 1;
        }

        /// <summary>
        /// Starts an asynchronous listing of filesDirectory. The result arrives in
        /// recordingControl_GetRecordFilesAsyncCompleted, which hides the loading overlay shown
        /// here. defaultFile is passed through so the matching record can be selected once the list
        /// is built. If the call throws, the overlay is hidden at once.
        /// </summary>
        public void LoadRecords(string defaultFile = "", string filesDirectory="")
        {
                try
                {
                    ShowProcessing(ProcessingType.Loading);
                    recordingControl.GetRecordFilesAsync(filesDirectory, defaultFile);
                }
                catch(Exception ex)
                {
                    HidProcessing();
                    AppHelper.ErrorHandler(ex);
                }
         }

        /// <summary>
        /// Builds the record list from a completed listing. Entries whose file can't be read are
        /// skipped, and the rest are sorted newest first by creation time. The record whose path
        /// equals selectedFile is selected, falling back to the top item. An empty listing closes
        /// the player; a null listing only leaves the list cleared.
        /// </summary>
        private void LoadRecords_Process(RecordFiles? recordFiles, string selectedFile)
         {
             try
             {  
                 if (m_IsRecorderInit)
                 {
                     string defaultFile = selectedFile;
                     // Cleared before rebuilding so stale items never remain, even when the
                     // listing is null.
                     recordingList.SetRecordsSource(null);
                     if (recordFiles != null)
                     {
                         if (recordFiles.Value.Count > 0)
                         {
                             List<RecordingListItem> listItems = new List<RecordingListItem>();
                             for (int id = 0; id < recordFiles.Value.Count; id++)
                             {
                                 // id is the index in the buffer, so after sorting it no longer
                                 // matches the record's position in the list.
                                 RecordFile recordFile = recordFiles.Value.Buffer[id];
                                 string filePath = GetFilePath(recordFile);
                                 RecordingListItem item = GetRecordFromFile(recordFile, id);
                                 if (item != null)
                                 {
                                     listItems.Add(item);
                                 }
                             }

                             // Descending comparison (b against a), so a record created later
                             // comes first.
                             listItems.Sort((a, b) => { return (b.Record.CreationTime.CompareTo(a.Record.CreationTime)); });
                             recordingList.SetRecordsSource(listItems);

                             if (!string.IsNullOrEmpty(defaultFile))
                             {
                                 // The list is re-enabled before selecting, as PlayerInProcess or
                                 // a running recording may have left it disabled.
                                 if (!recordingList.Enable)
                                     recordingList.Enable = true;
                                 // FindIndex gives -1 when no record matches, and the next check
                                 // turns that into the first item.
                                 recordingList.SelectedIndex = listItems.FindIndex(p => p.Record.FilePath == defaultFile);
                             }
                             if (recordingList.SelectedIndex == -1)
                                 recordingList.SelectedIndex = 0;
                         }
                         else
                         {
                             OpenPlayer(null);
                         }
                     }
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

         /// <summary>
         /// Cuts the name at the first NUL character, then trims whitespace. For "C:\a.wma"
         /// followed by NULs, the result is "C:\a.wma". A NUL at index 0 is not cut, since only
         /// positive indexes are.
         /// </summary>
         private string GetFilePath(RecordFile recordFile)
         {
             string filePath = recordFile.FileName;
             int end = filePath.IndexOf('\0');
             if (end > 0)
             {
                 filePath = filePath.Substring(0, end);
             }
             if (!string.IsNullOrEmpty(filePath))
                filePath=filePath.Trim();

             return filePath;
         }

         /// <summary>
         /// Returns null when the file no longer exists or reading it throws; the error is reported
         /// and the listing goes on.
         /// </summary>
         private RecordingListItem GetRecordFromFile(RecordFile recordFile, int id)
         {
             RecordingListItem item = null;
             try
             {
                 FileInfo info = new FileInfo(GetFilePath(recordFile));
                 if (info.Exists)
                 {
                     // Upper-casing means ".wmv" and ".WMV" both give "WMV" once the dot is
                     // removed below.
                     string format = info.Extension.ToUpper();
                     RecordItem record = new RecordItem();
                     record.ID = id;
                     record.Name = Path.GetFileNameWithoutExtension(info.Name);
                     record.Duration = APIConnector.TicksToStringTime(recordFile.Metadata.Duration);
                     var creationTime = info.CreationTime;
                     record.CreationTime = creationTime;
                     // Date in the current culture's short date format followed by 24-hour time,
                     // for example a date then "14:05:09".
                     record.Creation = creationTime.Date.ToShortDateString() + " " + creationTime.ToString("HH:mm:ss");
                     record.Format = format.Length > 0 ? format.Substring(1) : "";
                     record.Size = AppHelper.GetFileSize(info.Length);

                     // Format decides the type: "WMV" is video and "WMA" is audio. Any other
                     // extension leaves Type at RecordItem's default.
                     if (record.Format == m_FileExtension[RecordItem.recordType.video])
                         record.Type = RecordItem.recordType.video;
                     else
                         if (record.Format == m_FileExtension[RecordItem.recordType.audio])
                         record.Type = RecordItem.recordType.audio;

                     record.FilePath = info.FullName;
                     record.RecordFile = recordFile;

                     item = new RecordingListItem(record);

                     item.Resolution = m_Resolution;
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
             return item;
         }

         /// <summary>
         /// New recordings are video while the camera is on and audio otherwise, so this yields
         /// ".wmv" or ".wma".
         /// </summary>
         private string GetFileExtension()
         {
             string extension = "";
             if (recordingControl.IsCameraOn)
             {
                 string videoF = m_FileExtension[RecordItem.recordType.video];
                 extension = "." + videoF.ToLower();
             }
             else
             {
                 string audioF = m_FileExtension[RecordItem.recordType.audio];
                 extension = "." + audioF.ToLower();
             }
             return extension;
         }
        #endregion

         /// <summary>
         /// Pulls current API values into the panel (capture device, preview status) and into the
         /// effect controls. It then enables the effect sub-controls only if the effects switch is
         /// on.
         /// </summary>
         private void InitVals()
         {
             try
             {   //Load data
                 APIConnector.LoadControlValueType(this, APIValueType.CaptureDeviceState);
                 APIConnector.LoadControlValueType(cmdEffects, APIValueType.RecordPower);
                 APIConnector.LoadControlValueType(cmdReverb, APIValueType.RecordReverb);
                 APIConnector.LoadControlValueType(cmdLouder, APIValueType.RecordLouder);
                 APIConnector.LoadControlValueType(cmdBrighter, APIValueType.RecordBrighter);
                 APIConnector.LoadControlValueType(cmdPitchShift, APIValueType.RecordPitchShift);
                 APIConnector.LoadControlValueType(this, APIValueType.PreviewStatus);
                 DisableEffects(!cmdEffects.Value);
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

         #region Device
         /// <summary>
         /// Playback is paused only when the camera actually started.
         /// </summary>
         private void StartCamera()
         {
             if (recordingControl.StartCamera())
                 PausePlayer();
         }

         private void StopCamera()
         {
             recordingControl.StopCamera();
         }
         #endregion
         #region Recorder
         /// <summary>
         /// Picks a free name "Recording N" with the current extension. N starts one above the
         /// list's highest index and rises while a file with that name exists. With a highest index
         /// of 3 and "Recording 4.wma" present, the file becomes "Recording 5.wma". RecordingMode
         /// is set to 1 before starting and back to 0 if the recorder refuses to start.
         /// </summary>
         private void StartRecord()
         {
             try
             {
                 string recordingFolder = m_FilesDirectory;
                 string recordingDevPath = recordingFolder + "\\Recording ";
                 string extension = GetFileExtension();

                 int id = recordingList.RecordsMaxIndex + 1;
                 string filePath = recordingDevPath + id + extension;

                 while (File.Exists(filePath))
                 {
                     id++;
                     filePath = recordingDevPath + id + extension;
                 }

                 // Created here because the folder may not exist before the first recording.
                 if (!Directory.Exists(recordingFolder))
                     Directory.CreateDirectory(recordingFolder);

                 // A new recording has no pending metadata edits.
                 m_RecordFileMetadataChanged = false;

                 APIConnector.SetValue(APIValueType.RecordingMode, 1);

                 if (!recordingControl.StartRecord(filePath, id))
                     APIConnector.SetValue(APIValueType.RecordingMode, 0);
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }

         }

         /// <summary>
         /// Stopping is asynchronous; the saving overlay shown here is hidden in the
         /// RecorderStopped branch of recordingControl_RecorderStatusChanged.
         /// </summary>
         private void StopRecord()
         {
             try
             {
                 ShowProcessing(ProcessingType.Saving);
                 recordingControl.StopRecordAsync();
             }
             catch (Exception ex)
             {
                 HidProcessing();
                 AppHelper.ErrorHandler(ex);
             }
         }

         private void Recording()
         {
             StartRecord();
         }

         /// <summary>
         /// The Stop button ends a recording when one runs, and otherwise stops playback.
         /// </summary>
         private void OnStop()
         {
             if (recordingControl.IsRecording)
                 StopRecord();
             else
                 StopPlayer();
         }

         /// <summary>
         /// Exports the last selected record through a save dialog whose filter matches its type,
         /// e.g. "video file (*.wmv)|*.wmv". The dialog opens in the last used save folder or in
         /// Documents. Playback is stopped and metadata is forced to the file before the
         /// asynchronous export; its completion reopens the player and hides the overlay.
         /// </summary>
         private void SaveRecord()
         {
             try
             {
                 RecordItem recordItem = m_LastSelectedRecord;
                 if (recordItem != null && new FileInfo(recordItem.FilePath).Exists)
                 {
                     Microsoft.Win32.SaveFileDialog sfd = new Microsoft.Win32.SaveFileDialog();
                     string extension = m_FileExtension[recordItem.Type].ToLower();
                     sfd.Filter = recordItem.Type.ToString() + " file (*." + extension + ")|*." + extension;
                     // The folder is remembered after the export starts and reused next time.
                     string lastFolder = RegProperties.RecordLastSavedFolder;
                     if (string.IsNullOrEmpty(lastFolder))
                         lastFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

                     sfd.InitialDirectory = lastFolder;

                     if (sfd.ShowDialog() == true)
                     {
                         ShowProcessing(ProcessingType.SavingEffects);
                         StopPlayer();
                         // Forced so the exported copy carries the current effects and range even
                         // when nothing was marked changed.
                         UpdateRecordFileMetadata(true);
                         RecordFile recordFile = recordItem.RecordFile;
                         string saveFilePath = sfd.FileName;
                         recordingControl.ExportFileAsync(recordFile, saveFilePath);
                        
                         RegProperties.RecordLastSavedFolder = Path.GetDirectoryName(saveFilePath);
                     }
                 }
             }
             catch (Exception ex)
             {
                 HidProcessing();
                 AppHelper.ErrorHandler(ex);
             }
         }

         /// <summary>
         /// Asks for confirmation, showing the file name, size and duration. A file that exists is
         /// moved to the Recycle Bin and dropped from the recorder. The list entry is removed
         /// either way; then the top record is selected, or the player is closed when none remain.
         /// </summary>
         private void DeleteRecord()
         {
             try
             {
                 // The index is read before the dialog, so the entry removed later is the one
                 // named in the question.
                 int selectedListIndex = recordingList.SelectedIndex;
                 RecordingListItem recordingItem = recordingList.SelectedItem;
                 if (recordingItem != null)
                 {
                     RecordItem recordItem = recordingItem.Record;
                     FileInfo recordFile = new FileInfo(recordItem.FilePath);

                     bool? result = AppHelper.ShowQuestion(string.Format(AppHelper.GetResource("RecordingPanel_DeleteRecord"), recordFile.Name, recordItem.Size, recordItem.Duration));
                     if (result == true)
                     {
                         if (recordFile.Exists)
                         {
                             FileSystem.DeleteFile(recordItem.FilePath, UIOption.OnlyErrorDialogs, RecycleOption.SendToRecycleBin);
                             recordingControl.RemoveRecord(recordItem.FilePath);
                         }
                         recordingList.RemoveRecord(selectedListIndex);
                         if (recordingList.RecordsCount > 0)
                             recordingList.SelectedIndex = 0;
                         else
                             OpenPlayer(null);
                     }
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

         /// <summary>
         /// Asks for a new name, and asks again while a file with that name and the same extension
         /// exists in the folder. FileSystem.RenameFile takes only the new file name, while the
         /// recorder and the list get the full new path. The player is then reopened on the record.
         /// </summary>
         private void RenameRecord()
         {
             try
             {
                 int selectedListIndex = recordingList.SelectedIndex;
                 RecordingListItem recordingItem = recordingList.SelectedItem;
                 if (recordingItem != null)
                 {
                     RecordItem recordItem = recordingItem.Record;
                     FileInfo recordFile = new FileInfo(recordItem.FilePath);

                     string filename = Path.GetFileNameWithoutExtension(recordFile.Name);
                     filename = AppHelper.ShowInput(AppHelper.GetResource("RecordingPanel_EnterRecordName"), filename);
                     
                     if (!string.IsNullOrEmpty(filename) && recordFile.Exists)
                     {

                         string recordFilePath = recordFile.DirectoryName+ "\\"+ filename + recordFile.Extension;
                         // Entering the current name again also matches an existing file, so the
                         // prompt repeats.
                         while (File.Exists(recordFilePath))
                         {
                             filename = AppHelper.ShowInput(AppHelper.GetResource("RecordingPanel_RecordNameAlreadyExists"), filename);
                             recordFilePath = recordFile.DirectoryName + "\\" + filename + recordFile.Extension;
                         }

                         // An empty answer after a name clash skips the rename.
                         if (!string.IsNullOrEmpty(filename))
                         {
                             string fromFilePath = recordFile.FullName;
                             string toFilePath = filename + recordFile.Extension;
                             FileSystem.RenameFile(fromFilePath, toFilePath);
                             recordingControl.RenameFile(fromFilePath, recordFilePath);
                             recordingList.RenameRecord(selectedListIndex, recordFilePath);
                             OpenPlayer(recordItem);
                         }
                     }
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

         /// <summary>
         /// Only one open runs at a time; while PlayerInProcess is set, further calls are dropped.
         /// The camera and any active player are stopped before the new open.
         /// recordingControl_OpenPlayerAsyncCompleted clears the flag and the loading overlay.
         /// Passing null resets the player UI to empty.
         /// </summary>
         private void OpenPlayer(RecordItem recordItem)
         {
             try
             {
                 if (!PlayerInProcess)
                 {
                     PlayerInProcess = true;
                     ShowProcessing(ProcessingType.Loading);

                     if (recordingControl.IsCameraOn)
                         StopCamera();

                     // PlayerUnknown is treated as no player to stop.
                     if (recordingControl.PlayerStatus != PlaybackStatusType.PlayerUnknown)
                         recordingControl.StopPlayer();

                     recordingControl.OpenPlayerAsync(recordItem);
                 }
             }
             catch (Exception ex)
             {
                 // On failure the flag is cleared so that later opens aren't blocked.
                 HidProcessing();
                 PlayerInProcess = false;
                 AppHelper.ErrorHandler(ex);
             }
         }

         /// <summary>
         /// The Play button toggles between pausing and starting.
         /// </summary>
         private void Playing()
         {
             if (IsPlaying)
                 PausePlayer();
             else
                 StartPlayer();
         }

         /// <summary>
         /// The player is started only when the opened media has a positive duration. The camera is
         /// stopped only when that start succeeded while the camera was on.
         /// </summary>
         private void StartPlayer()
         {
             if (recordingControl.PlayerDuration > 0 && recordingControl.StartPlayer() && recordingControl.IsCameraOn)
                 StopCamera();
         }

         private void PausePlayer()
         {
             recordingControl.PausePlayer();
         }

         /// <summary>
         /// When StopPlayer returns false, the position is moved back to the start of the range
         /// here; the PlayerStopped handler does the same rewind when that status arrives.
         /// </summary>
         private void StopPlayer()
         {
             if (!recordingControl.StopPlayer())
             {
                 long start = playbackWaveform.MediaRangeStart;
                 SetMediaPosition(start);
             }
         }
         #endregion

         #region Controls
         /// <summary>
         /// Any effect change marks the selected record's metadata dirty before the value is
         /// forwarded to the API.
         /// </summary>
         private void Control_ValueChanged(IWavesControlInt sender, int value)
         {
             m_RecordFileMetadataChanged = true;
             APIConnector.SetValueByControlAPI(sender, value);
         }

         private void Control_ValueChanged(IWavesControlBool sender, bool value)
         {
             try
             {
                 m_RecordFileMetadataChanged = true;
                 APIConnector.SetValueByControlAPI(sender, value);
                 // The effects switch also enables or disables the four effect sub-controls.
                 string cmd = (sender as Control).Name;
                 if (cmd == "cmdEffects")
                     DisableEffects(!value);
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

         /// <summary>
         /// Covers only the controls that depend on the effects switch; RecordingDisable handles
         /// the switch itself.
         /// </summary>
         private void DisableEffects(bool disable)
         {
             cmdReverb.Disabled = disable;
             cmdLouder.Disabled = disable;
             cmdBrighter.Disabled = disable;
             cmdPitchShift.Disabled = disable;


         }
         #endregion
         #region Buttons
         /// <summary>
         /// Buttons share one handler and are told apart by control name; unknown names do nothing.
         /// </summary>
         private void ButtonControl_Click(object sender, RoutedEventArgs e)
         {
             try
             {
                 switch (AppHelper.GetControlName(sender))
                 {
                     case "cmdBack":
                         {
                             if (GotoHome != null)
                                 GotoHome(); 
                         }break;
                     case "cmdStop":
                         {
                             OnStop();
                         }break;
                     case "cmdPlay":
                         {
                             Playing();
                         }break;
                     case "cmdRec":
                         {
                             Recording();
                         }break;
                     case "cmdDelete":
                         {
                             DeleteRecord();
                         }break;
                     case "cmdSave":
                         {
                             SaveRecord();                             
                         }break;
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }
         #endregion

        #region Record commands
         /// <summary>
         /// Signature of RecordinStatusChanged, which OnRecordinStatusChanged raises before the
         /// panel updates itself.
         /// </summary>
         public delegate void RecordinStatusChangedDelegate(RecorderStatusType status);
         public event RecordinStatusChangedDelegate RecordinStatusChanged;

         /// <summary>
         /// The RecorderStopped case gives the button set used while recording: Rec and Play
         /// disabled, Stop enabled. RecorderStarted enables all three.
         /// recordingControl_RecorderStatusChanged passes RecorderStopped when a recording starts
         /// and RecorderStarted when it stops.
         /// </summary>
         private void SetRecordCmdIamges(RecorderStatusType status)
         {
             try
             {
                 switch (status)
                 {
                     case RecorderStatusType.RecorderStopped:
                         {
                             cmdRec.Disabled = true;
                             cmdStop.Disabled = false;
                             cmdPlay.Disabled = true;
                         } break;
                     case RecorderStatusType.RecorderStarted:
                         {
                             cmdRec.Disabled = false;
                             cmdStop.Disabled = false;
                             cmdPlay.Disabled = false;
                         } break;
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

        /// <summary>
        /// External handlers see the new status first. On stop, the list is enabled, RecordingMode
        /// returns to 0 and controls are restored. On start, controls are locked, the list is
        /// disabled and the player video is hidden.
        /// </summary>
        private void OnRecordinStatusChanged(RecorderStatusType status)
         {
             try
             {
                 if(RecordinStatusChanged!=null)
                     RecordinStatusChanged(status);

                 switch (status)
                 {
                     case RecorderStatusType.RecorderStopped:
                         {
                             recordingList.Enable = true;
                             APIConnector.SetValue(APIValueType.RecordingMode, 0);
                             RecordingDisable(false);
                         } break;
                     case RecorderStatusType.RecorderStarted:
                         {
                             RecordingDisable(true);
                             recordingList.Enable = false;
                             recordingControl.PlayerVideoVisible = false;
                         } break;
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

         /// <summary>
         /// Disabling for a recording switches effects off, zeros the four values and pushes them
         /// to the API. It then disables the effect, save, delete and camera-switch controls.
         /// Enabling only restores the effects switch, and enables camera switching when the camera
         /// is on and switching is allowed. Save and delete are enabled again when a record is
         /// opened.
         /// </summary>
         private void RecordingDisable(bool disable)
         {
             
                     cmdEffects.Disabled = disable;
                     if (disable)
                     {                       
                         cmdEffects.Value = false;
                         cmdReverb.Value = 0;
                         cmdLouder.Value = 0;
                         cmdBrighter.Value = 0;
                         cmdPitchShift.Value = 0;

                         SendEffectsValues();
                         DisableEffects(disable);

                         cmdSave.Disabled = disable;
                         cmdDelete.Disabled = disable;
                         recordingControl.SwitchCameraDisabled = disable;
                     }
                     else
                         recordingControl.SwitchCameraDisabled = !(recordingControl.IsCameraOn && recordingControl.SwitchCameraEnabled);
         }
         #endregion
        #region Player commands

        /// <summary>
        /// Pushes the current values of all five effect controls to the API, in the same order
        /// InitVals reads them.
        /// </summary>
        private void SendEffectsValues()
        {
            APIConnector.SetValueByControlAPI(cmdEffects, cmdEffects.Value);
            APIConnector.SetValueByControlAPI(cmdReverb, cmdReverb.Value);
            APIConnector.SetValueByControlAPI(cmdLouder, cmdLouder.Value);
            APIConnector.SetValueByControlAPI(cmdBrighter, cmdBrighter.Value);
            APIConnector.SetValueByControlAPI(cmdPitchShift, cmdPitchShift.Value);
        }

         /// <summary>
         /// Sets the play button's images and the enabled state of Play, Stop and Rec. Pause shows
         /// the pause image while playing and disables Rec. Play enables all three. None disables
         /// Play and Stop, leaving only Rec.
         /// </summary>
         private void SetPlayCmdIamges(PlayImage status)
         {
             try
             {
                 string normal = null;
                 string down = null;
            
                 switch (status)
                 {
                     case PlayImage.None:
                         {
                             normal = "/AlriNo;component/Images/Recording/recording_play_idle.png";
                             down = "/AlriNo;component/Images/Recording/recording_play_pushed.png";
                             cmdPlay.Disabled = true;
                             cmdStop.Disabled = true;
                             cmdRec.Disabled = false;
                         }break;
                     case PlayImage.Play:
                         {
                             normal = "/AlriNo;component/Images/Recording/recording_play_idle.png";
                             down = "/AlriNo;component/Images/Recording/recording_play_pushed.png";
                             cmdPlay.Disabled = false;
                             cmdStop.Disabled = false;
                             cmdRec.Disabled = false;
                         }break;
                     case PlayImage.Pause:
                         {
                             normal = "/AlriNo;component/Images/Recording/recording_pause_idle.png";
                             down = "/AlriNo;component/Images/Recording/recording_pause_pushed.png";
                             cmdPlay.Disabled = false;
                             cmdStop.Disabled = false;
                             cmdRec.Disabled = true;
                         }break;
                 }

                 // Pack URIs of resources in the AlriNo assembly; images are replaced only when a
                 // case set a path.
                 if (!string.IsNullOrEmpty(normal))
                     cmdPlay.ImageNormal = new System.Windows.Media.Imaging.BitmapImage(new Uri(normal, UriKind.RelativeOrAbsolute));
                 if (!string.IsNullOrEmpty(down))
                     cmdPlay.ImageDown = new System.Windows.Media.Imaging.BitmapImage(new Uri(down, UriKind.RelativeOrAbsolute));
            
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }
         #endregion
         #region MediaPosition
         /// <summary>
         /// The timer is made on first use, with its tick bound to ShowMediaPosition; later calls
         /// only start or stop it.
         /// </summary>
         private void MediaPositionTimer(bool start)
         {
             if (m_MediaPositionTimer == null)
             {
                 m_MediaPositionTimer = new DispatcherTimer();
                 m_MediaPositionTimer.Tick += ShowMediaPosition;
                 m_MediaPositionTimer.Interval = new TimeSpan(0, 0, 0, 0, m_MediaPositionTimerInterval);
             }

             if (start)
                 m_MediaPositionTimer.Start();
             else
                 m_MediaPositionTimer.Stop();
         }

         /// <summary>
         /// While recording, the elapsed recording time is shown; otherwise the waveform follows
         /// the player position.
         /// </summary>
         private void ShowMediaPosition(object sender, EventArgs e)
         {
             if (recordingControl.IsRecording)
             {
                 recordingWaveform.TimeString=recordingControl.RecordingTime;
             }
             else
             {                 
                 long position = recordingControl.PlayerPosition;
                 ShowPlaybackWaveformPosition(position);
             }
         }
         
         /// <summary>
         /// Moves the player and the waveform marker to the same position and refreshes the time
         /// text.
         /// </summary>
         private void SetMediaPosition(long position)
         {
             recordingControl.PlayerPosition = position;
             ShowPlaybackWaveformPosition(position);
         }

         private void ShowPlaybackWaveformPosition(long position)
         {
             playbackWaveform.MediaPosition= position;
             ShowPlaybackPosition();
         }


         /// <summary>
         /// The time text shows the player position against the end of the range.
         /// </summary>
         private void ShowPlaybackPosition()
         {
             playbackWaveform.SetMediaPositionTimeString(recordingControl.PlayerPosition, playbackWaveform.MediaRangeEnd);
         }
   
         #endregion

         private void listFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
         {

         }

         private void recordingControl_VideoStatusChanged(PreviewStatusType status)
         {

         }

         /// <summary>
         /// On RecorderStopped, position updates stop and the list is reloaded with the new file
         /// preselected. The playback waveform replaces the recording one, and the saving overlay
         /// from StopRecord is hidden. On RecorderStarted, the timer starts and the recording
         /// waveform is shown.
         /// </summary>
         private void recordingControl_RecorderStatusChanged(RecorderStatusType status)
         {
             try
             {
                 switch (status)
                 {
                     case RecorderStatusType.RecorderStopped:
                         {
                             MediaPositionTimer(false);
                             SetRecordCmdIamges(RecorderStatusType.RecorderStarted);
                             LoadRecords(recordingControl.RecordFile);
                             OnRecordinStatusChanged(RecorderStatusType.RecorderStopped);
                             recordingWaveform.Visibility = System.Windows.Visibility.Hidden;
                             playbackWaveform.Visibility = System.Windows.Visibility.Visible;
                             recordingWaveform.IsRecording = false;
                             HidProcessing();
                         }break;
                     case RecorderStatusType.RecorderStarted:
                         {
                             MediaPositionTimer(true);
                             SetRecordCmdIamges(RecorderStatusType.RecorderStopped);
                             OnRecordinStatusChanged(RecorderStatusType.RecorderStarted);
                             recordingWaveform.Visibility = System.Windows.Visibility.Visible;
                             playbackWaveform.Visibility = System.Windows.Visibility.Hidden;
                             recordingWaveform.IsRecording = true;
                         } break;
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

         /// <summary>
         /// Maps player states to button images, the position timer and the waveform's playing
         /// flag. A stop also rewinds to the range start, and hides player video if the panel isn't
         /// shown.
         /// </summary>
         private void recordingControl_PlayerStatusChanged(PlaybackStatusType status)
         {
             try
             {
                 switch (status)
                 {
                     case PlaybackStatusType.PlayerStarted:
                         {
                             SetPlayCmdIamges(PlayImage.Pause);
                             MediaPositionTimer(true);
                             playbackWaveform.IsPlaying = true; ;
                         }break;
                     case PlaybackStatusType.PlayerPaused:
                         {
                             SetPlayCmdIamges(PlayImage.Play);
                             MediaPositionTimer(false);
                             playbackWaveform.IsPlaying = false;
                         } break;
                     case PlaybackStatusType.PlayerStopped:
                         {
                             SetPlayCmdIamges(PlayImage.Play);
                             MediaPositionTimer(false);
                             long start = playbackWaveform.MediaRangeStart;
                             SetMediaPosition(start);
                             playbackWaveform.IsPlaying = false;
                             if (!m_IsShow)
                                 recordingControl.PlayerVideoVisible = false;
                         } break;
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

         private void recordingControl_SwitchCameraChanged(bool bIsCameraSwitchEnabled)
         {

         }
        
         /// <summary>
         /// The completion may arrive on a worker thread. It then re-invokes itself synchronously
         /// on the dispatcher, where the list is built and the loading overlay hidden.
         /// </summary>
         private void recordingControl_GetRecordFilesAsyncCompleted(RecordFiles? RecordFiles, string SelectedFile)
         {
             var dispatcher = this.Dispatcher;


             if (dispatcher.CheckAccess())
             {
                LoadRecords_Process(RecordFiles, SelectedFile);
                HidProcessing();
             }
             else
             {
                 dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                 {
                     recordingControl_GetRecordFilesAsyncCompleted(RecordFiles, SelectedFile);
                 }));
             }
         }

         /// <summary>
         /// For a record, the waveform gets the player duration before its metadata loads the
         /// effects and range. The player is then limited to that range, and the save and delete
         /// buttons are enabled. For null, the waveform, range, video and buttons are reset to the
         /// empty state. Off the UI thread, the method re-invokes itself synchronously.
         /// </summary>
         private void recordingControl_OpenPlayerAsyncCompleted(RecordItem recordItem)
         {
             try
             {
                 var dispatcher = this.Dispatcher;

                 if (dispatcher.CheckAccess())
                 {
                     if (recordItem != null)
                     {
                         if (!m_IsShow)
                             recordingControl.PlayerVideoVisible = false;

                         RecordFile recordFile = recordItem.RecordFile;

                         playbackWaveform.MediaDuration = recordingControl.PlayerDuration;

                         LoadFileMetadata(recordFile);

                         long start = playbackWaveform.MediaRangeStart;
                         long end = playbackWaveform.MediaRangeEnd;

                         recordingControl.PlayerRange(start, end);
                         ShowPlaybackWaveformPosition(recordingControl.PlayerPosition);
                         playbackWaveform.Disabled = false;
                         cmdSave.Disabled = false;
                         cmdDelete.Disabled = false;
                     }
                     else
                     {
                         playbackWaveform.MediaDuration = 0;
                         LoadFileMetadata(null);
                         recordingControl.PlayerRange(0, 0);
                         recordingControl.PlayerVideoVisible = false;
                         ShowPlaybackWaveformPosition(0);
                         SetPlayCmdIamges(PlayImage.None);
                         MediaPositionTimer(false);
                         playbackWaveform.Disabled = true;
                         cmdSave.Disabled = true;
                         cmdDelete.Disabled = true;
                     }
                     HidProcessing();
                 }
                 else
                 {
                     dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                     {
                         recordingControl_OpenPlayerAsyncCompleted(recordItem);
                     }));
                 }
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }

             // This runs on whichever thread raised the event, including the call that only
             // marshals to the dispatcher. The flag is cleared on the UI thread once the marshalled
             // body has run.
             if (this.Dispatcher.CheckAccess())
                 PlayerInProcess = false;
         }

         /// <summary>
         /// After an export, the player is reopened on the last selected record, since SaveRecord
         /// stopped playback before exporting; the overlay is then hidden.
         /// </summary>
         private void recordingControl_ExportFileAsyncCompleted(RecordFile Record, string ToFile)
         {
             var dispatcher = this.Dispatcher;

             if (dispatcher.CheckAccess())
             {
                 OpenPlayer(m_LastSelectedRecord);
                 HidProcessing();
             }
             else
             {
                 dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                 {
                     recordingControl_ExportFileAsyncCompleted(Record, ToFile);
                 }));
             }
         }

         private void recordingControl_Loaded(object sender, RoutedEventArgs e)
         {
             LoadFormats();
         }
         /// <summary>
         /// A position picked on the waveform seeks the player there.
         /// </summary>
         private void playbackWaveform_PlaybackPositionChanged(long newPosition)
         {
             SetMediaPosition(newPosition);
         }

         /// <summary>
         /// Applies the new range to the player, marks metadata dirty and clamps the position into
         /// the range. With a range of 2000..5000, position 1000 moves to 2000, 6000 moves to 5000,
         /// and 3000 stays.
         /// </summary>
         private void playbackWaveform_MediaRangeChanged(long start, long end)
         {
             try
             {
                 long position = recordingControl.PlayerPosition;
                 recordingControl.PlayerRange(start, end);
                 m_RecordFileMetadataChanged = true;
                 if (start > position)                 
                     SetMediaPosition(start);
                else
                 if (end < position)
                     SetMediaPosition(end);
                else
                     SetMediaPosition(position);
                     
                 ShowPlaybackPosition();
             }
             catch (Exception ex)
             {
                 AppHelper.ErrorHandler(ex);
             }
         }

        /// <summary>
        /// Pending changes of the previously selected record are written first, while
        /// m_LastSelectedRecord still points at it. The new record is opened only after
        /// initialization; otherwise the selection is forgotten and the player closed.
        /// </summary>
        private void recordingList_SelectionChanged(RecordingListItem item)
        {
            UpdateRecordFileMetadata();

            m_LastSelectedRecord = item.Record;
            if (m_IsRecorderInit && m_LastSelectedRecord != null)
            {
                OpenPlayer(m_LastSelectedRecord);
            }
            else
            {
                m_LastSelectedRecord = null;
                OpenPlayer(null);
            }
        }        

        /// <summary>
        /// Opens the records folder through the shell.
        /// </summary>
        private void OpenRecordFolder()
        {
            Process.Start(m_FilesDirectory);
        }

         /// <summary>
         /// Context-menu commands reuse the button actions, so they act on the list's current
         /// selection or on the open player.
         /// </summary>
         private void recordingList_ContextMenuCommandClick(RecordingListItem item, RecordingList.ContextMenuCommand command)
         {
                  switch (command)
                  {
                    case RecordingList.ContextMenuCommand.cmdDelete:
                        {
                            DeleteRecord();
                        }
                        break;
                      case RecordingList.ContextMenuCommand.cmdOpenLocation:
                        {
                            OpenRecordFolder();
                        }
                        break;
                    case RecordingList.ContextMenuCommand.cmdPlay:
                        {
                            StartPlayer();
                        }
                        break;
                    case RecordingList.ContextMenuCommand.cmdRename:
                        {
                            RenameRecord();
                        }
                        break;
                    case RecordingList.ContextMenuCommand.cmdSave:
                        {
                            SaveRecord();
                        }
                        break;
                        
                  }
         }
        #region Record metadata

        /// <summary>
        /// Reads effect values and the playback range from the record's metadata into the controls
        /// and the waveform, then pushes the effect values to the API. ParameterIndexes and
        /// ParameterValues are matched by position, so the values array must be at least as long;
        /// indexes that name no effect are skipped. Null turns effects off and resets the range to
        /// 0..0.
        /// </summary>
        private void LoadFileMetadata(RecordFile? recordFile)
        {
            if (recordFile != null)
            {
                RecordFileMetadata metadata = recordFile.Value.Metadata;
                if (metadata.ParameterIndexes != null && metadata.ParameterValues != null)
                {
                    for (int i = 0; i < metadata.ParameterIndexes.Length; i++)
                    {
                        uint paramIndex = metadata.ParameterIndexes[i];
                        int value = 0;
                        switch ((APIValueType)paramIndex)
                        {
                            case APIValueType.RecordPower:
                                value = metadata.ParameterValues[i];
                                // The power value is stored as a number and becomes the on/off
                                // state of the effects switch.
                                cmdEffects.Value = APIConnector.ValueToBool(value);
                                break;
                            case APIValueType.RecordReverb:
                                value = metadata.ParameterValues[i];
                                cmdReverb.Value = value;
                                break;
                            case APIValueType.RecordLouder:
                                value = metadata.ParameterValues[i];
                                cmdLouder.Value = value;
                                break;
                            case APIValueType.RecordBrighter:
                                value = metadata.ParameterValues[i];
                                cmdBrighter.Value = value;
                                break;
                            case APIValueType.RecordPitchShift:
                                value = metadata.ParameterValues[i];
                                cmdPitchShift.Value = value;
                                break;
                        }
                    }
                }
                DisableEffects(!cmdEffects.Value);

                playbackWaveform.LoadWavesData(metadata);

                playbackWaveform.MediaRangeStart = metadata.StartPostion;
                playbackWaveform.MediaRangeEnd = metadata.EndPostion;
            }
            else
            {
                cmdEffects.Value = false;
                DisableEffects(!cmdEffects.Value);

                playbackWaveform.LoadWavesData(null);

                playbackWaveform.MediaRangeStart = 0;
                playbackWaveform.MediaRangeEnd = 0;
            }

            SendEffectsValues();
        }

        /// <summary>
        /// Copies the controls' effect values and the waveform range into the cached metadata of
        /// the last selected record. RecordFile is a value type (it is used as RecordFile?), so the
        /// local copy must be assigned back to the record at the end.
        /// </summary>
        private void SetLastSelectedRecordMetadata()
        {
            if (m_LastSelectedRecord != null)
            {
                RecordFile recordFile = m_LastSelectedRecord.RecordFile;
                RecordFileMetadata metadata = recordFile.Metadata;
                if (metadata.ParameterIndexes != null && metadata.ParameterValues != null)
                {
                    for (int i = 0; i < metadata.ParameterIndexes.Length; i++)
                    {
                        uint paramIndex = metadata.ParameterIndexes[i];
                        switch ((APIValueType)paramIndex)
                        {
                            case APIValueType.RecordPower:
                                // The effects switch is stored back as its numeric value.
                                metadata.ParameterValues[i] = (int)APIConnector.BoolToValue(cmdEffects.Value);
                                break;
                            case APIValueType.RecordReverb:
                                metadata.ParameterValues[i]=cmdReverb.Value;
                                break;
                            case APIValueType.RecordLouder:
                                metadata.ParameterValues[i] = cmdLouder.Value;
                                break;
                            case APIValueType.RecordBrighter:
                                metadata.ParameterValues[i] = cmdBrighter.Value;
                                break;
                            case APIValueType.RecordPitchShift:
                                metadata.ParameterValues[i] = cmdPitchShift.Value;
                                break;
                        }
                    }
                }
                metadata.StartPostion = playbackWaveform.MediaRangeStart;
                metadata.EndPostion = playbackWaveform.MediaRangeEnd;
                recordFile.Metadata = metadata;
                m_LastSelectedRecord.RecordFile = recordFile;
            }
        }

        /// <summary>
        /// Writes the selected record's metadata only when forced or dirty, stopping playback
        /// first. The flag is cleared before writing, so a failed write isn't retried until another
        /// change marks it dirty. The file is updated through the recorder, then the cached copy is
        /// refreshed from the controls.
        /// </summary>
        private void UpdateRecordFileMetadata(bool bForceUpdate=false)
        {
            try
            {
                if (m_LastSelectedRecord != null)
                {
                    if (bForceUpdate || m_RecordFileMetadataChanged)
                    {
                        if (recordingControl.PlayerStatus != PlaybackStatusType.PlayerUnknown)
                            recordingControl.StopPlayer();

                        m_RecordFileMetadataChanged = false;
                        string filePath = m_LastSelectedRecord.FilePath;

                        recordingControl.UpdateFileMetadata(filePath);
                        SetLastSelectedRecordMetadata();
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        #endregion

        /// <summary>
        /// A double-click on a different record selects it first; playback then toggles for the
        /// selected record.
        /// </summary>
        private void recordingList_ListDoubleClick(RecordingListItem item, MouseButtonEventArgs e)
        {
            try
            {
                if (m_LastSelectedRecord == null || item.Record != m_LastSelectedRecord)
                {
                    recordingList_SelectionChanged(item);
                }

                if (m_LastSelectedRecord != null)
                {
                    Playing();
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        #region Processing
        /// <summary>
        /// Overlay kinds; CreateProcessing picks a separate localized label for each.
        /// </summary>
        public enum ProcessingType
        {
            Loading,
            Saving,
            SavingEffects
        }

        private void ShowProcessing(ProcessingType type)
        {   
                CreateProcessing(type);
        }
        
        /// <summary>
        /// Invoking an empty delegate at Background priority blocks until the dispatcher has
        /// processed work queued at higher priorities, such as rendering.
        /// </summary>
        private void DoEvents()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new ThreadStart(delegate { }));
        }
        /// <summary>
        /// Shows the processing overlay with the label for the type and starts its bar.
        /// </summary>
        private void CreateProcessing(ProcessingType type)
        {
            try
            {
                string lblText="";
                switch (type)
                {
                    case ProcessingType.Loading: lblText = AppHelper.GetResource("Processing_Loading"); break;
                    case ProcessingType.Saving: lblText = AppHelper.GetResource("Processing_Saving"); break;
                    case ProcessingType.SavingEffects: lblText = AppHelper.GetResource("Processing_SavingEffects"); break;
                }
                processingBar.Start();
                processingGrid.Visibility = Visibility.Visible; ;
                processingText.Content = lblText;
               

            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Hides the overlay whichever operation showed it.
        /// </summary>
        private void HidProcessing()
        {
            processingBar.Stop();
            processingGrid.Visibility = Visibility.Hidden;

        }

        #endregion
        /// <summary>
        /// Updates the status-bar text from the shared state map, re-invoking itself on the
        /// dispatcher when called from another thread. The disable mode is reset before the update
        /// and then set from the returned values.
        /// </summary>
        private void SetStatusBar(StatusBar.StatusBarType type, bool show = false)
        {
            m_StatusBarDisableMode = false;
            var dispatcher = this.Dispatcher;

            if (dispatcher.CheckAccess())
            {
                    StatusBar.StatusBarValues sValues = StatusBar.SetStatusBar(m_StatusBarState, type, show);
                    this.m_StatusBarDisableMode = sValues.DisableMode;
                    lblStatusBar.Text = sValues.StatusText;
            }
            else
            {
                dispatcher.Invoke(DispatcherPriority.Normal, (Action)(() =>
                    {
                        SetStatusBar(type, show);
                    }));
            }
        }
        #region AvailableSpace

        /// <summary>
        /// Same lazy create-then-start/stop pattern as MediaPositionTimer, ticking once a second.
        /// </summary>
        private void AvailableSpaceTimer(bool start)
        {
            if (m_AvailableSpaceTimer == null)
            {
                m_AvailableSpaceTimer = new DispatcherTimer();
                m_AvailableSpaceTimer.Tick += AvailableSpaceTimer_Tick;
                m_AvailableSpaceTimer.Interval = new TimeSpan(0, 0, 0, 0, m_AvailableSpaceTimerInterval);
            }

            if (start)
                m_AvailableSpaceTimer.Start();
            else
                m_AvailableSpaceTimer.Stop();
        }

        /// <summary>
        /// Each tick starts a thread that fetches the remaining recording time. The label below
        /// doesn't wait for it, so it shows the value already in m_AvailableTime, possibly from an
        /// earlier tick. Zero or less clears the label.
        /// </summary>
        private void AvailableSpaceTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                Thread getThread = new Thread(() =>
                    {
                        m_AvailableTime = APIConnector.GetValue(APIValueType.RecordAvailableTime);
                    });
                getThread.Start();

                if (m_AvailableTime > 0)
                    txtTimeLeft.Text = string.Format("{0}: {1}", AppHelper.GetResource("RecordingControl_AvailableTime"), AppHelper.GetAvailableTime((long)m_AvailableTime));
                else
                    txtTimeLeft.Text = "";
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        #endregion

        private void playbackWaveform_WaveformMouseState(PlaybackWaveform.MouseState state)
        {
            switch (state)
            {
                case PlaybackWaveform.MouseState.MeterMouseDown:
                case PlaybackWaveform.MouseState.SliderLeftMouseDown:
                case PlaybackWaveform.MouseState.SliderRightMouseDown:
                    // Remembers whether playback was running when the drag began, so the release
                    // resumes only playback that this drag paused.
                    m_PausePlayerByPlaybackWaveform = IsPlaying;
                    PausePlayer();
                    break;
                case PlaybackWaveform.MouseState.Normal:
                    if (m_PausePlayerByPlaybackWaveform)
                    {
                        m_PausePlayerByPlaybackWaveform = false;
                        StartPlayer();
                    }
                    break;
            }
        }

        /// <summary>
        /// Stops recording directly through the recorder, without the saving overlay that
        /// StopRecord shows.
        /// </summary>
        public void StopRecording()
        {
            recordingControl.StopRecord();
        }

    }
}
