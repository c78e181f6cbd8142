/*
 * Handles two launch paths. When COM starts the exe with "-Embedding" to deliver a toast
 * activation, startup only registers the activator. On a normal launch it registers the COM
 * server, loads culture resources and parses switches. Named mutexes and a scan of same-named
 * processes then decide whether to show a window, raise an existing one or close a jack instance.
 * OnStartup may point the native DLL search at an install directory read from the registry. That
 * directory, or the working directory, is watched so the process exits when the shell DLL
 * disappears.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using System.Windows;
using System.Diagnostics;
using System.Text;
using System.Globalization;
using AlriNo.Dialogs;
using ToastNotifications;

namespace AlriNo
{
    public partial class App : Application
    {
        /// <summary>
        /// m_Mutex is named after the launch mode. m_JackMutex adds the jack index, for example
        /// "AlriNo Jack - 2".
        /// </summary>
        private static Mutex m_Mutex;
        private static Mutex m_JackMutex;
        /// <summary>
        /// Set when another instance already holds the mode or jack mutex; it stops App_Startup
        /// from creating the main window even though execution continues after Shutdown is
        /// requested.
        /// </summary>
        private static bool m_AppIsAlreadyRunning;
        /// <summary>
        /// Held in a field so the watcher stays referenced, and keeps raising Deleted, for the life
        /// of the app.
        /// </summary>
        private FileSystemWatcher m_shellDLLWatcher;
        /// <summary>
        /// Starts as the working directory at construction and is replaced only when
        /// SetDLLDirectory succeeds; the watcher and OnFileDeleted both build their paths from it.
        /// </summary>
        private String m_shellDLLDirectory = Directory.GetCurrentDirectory();

        #region Processing Arguments

        /// <summary>
        /// GetCommandLineArgs always includes the exe path, so Last never fails; only an exact,
        /// case-sensitive "-Embedding" as the final argument counts as a COM launch.
        /// </summary>
        private bool IsActivatedByCom()
        {
            if ("-Embedding".Equals(Environment.GetCommandLineArgs().Last()))
            {
                // launched by system to handle toast notification
                return true;
            }

            return false;
        }

        /// <summary>
        /// An empty DLL name from GetShellDLL returns false without touching the disk.
        /// </summary>
        private bool IsShellDLLExistInCurrentDirectory()
        {
            var shellDLL = WavesFXHelper.GetShellDLL();

            if (!string.IsNullOrEmpty(shellDLL))
            {
                string currentDirectory = Directory.GetCurrentDirectory();
                if (File.Exists(currentDirectory + "\\" + shellDLL))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns true only when it redirected the DLL search path. It returns false both when a
        /// step fails and when the shell DLL already sits in the working directory; in that case
        /// m_shellDLLDirectory keeps the working directory.
        /// </summary>
        private bool SetDLLDirectory()
        {
            try
            {
                if (IsShellDLLExistInCurrentDirectory() == false)
                {
                    using var regKey = Registry.LocalMachine.OpenSubKey(WavesFXHelper.GetSettingsRegKey());
                    if (regKey == null)
                    {
                        return false;
                    }

                    var strPath = (string)regKey.GetValue(WavesFXHelper.GetDirPathKey());
                    if (string.IsNullOrEmpty(strPath))
                    {
                        return false;
                    }

                    // Check directory that exists on computer.
                    if (Directory.Exists(strPath) == false)
                    {
                        return false;
                    }

                    // set DLL directory in order to find install location first.
                    if (Win32Api.SetDllDirectory(strPath) == 0)
                    {
                        return false;
                    }
                    // Recorded so the file watcher and the deletion check look in the install
                    // directory rather than the working directory.
                    m_shellDLLDirectory = strPath;
                    return true;
                }
            }
            catch (Exception ex)
            {
                AppHelper.LogAppend(ex);
            }
            return false;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // Runs before base.OnStartup raises the Startup event, so native libraries loaded
                // afterwards are searched in the install directory.
                SetDLLDirectory();
                base.OnStartup(e);

                // Registered on every launch, including COM launches, so an activation callback
                // reaches OnNotificationActivatedByCom.
                NotificationActivator.RegisterComType(typeof(NotificationActivator), OnNotificationActivatedByCom);
                if (!IsActivatedByCom())
                {
                    string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    // Only normal launches re-register the COM server, unregistering first so the
                    // registration points at this assembly's current location.
                    NotificationHelper.UnregisterComServer(typeof(NotificationActivator));
                    NotificationHelper.RegisterComServer(typeof(NotificationActivator), location, null);
                }
            }
            catch (Exception ex)
            {
                AppHelper.LogAppend(ex);
            }
        }

        /// <summary>
        /// A failure to unregister is logged and base.OnExit still runs.
        /// </summary>
        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                NotificationActivator.UnregisterComType();
            }
            catch(Exception ex)
            {
                AppHelper.LogAppend(ex);
            }
            base.OnExit(e);
        }

        private void OnNotificationActivatedByCom(string arguments, Dictionary<string, string> data)
        {
            try
            {
                UserNotification.UserNotificationRoot? request = UserNotification.GetRequestUserNotification();
                if (request != null)
                {
                    string strLaunch = "http://www.audio-vendor.example";
                    if (!string.IsNullOrEmpty(strLaunch))
                    {
                        Process.Start(strLaunch);
                    }
                }

                // A process started only to deliver this activation has no other work, so it shuts
                // itself down; Dispatcher.Invoke runs Shutdown on the application's dispatcher
                // thread.
                if (IsActivatedByCom())
                {
                    Dispatcher.Invoke(
                        delegate ()
                        {
                            Application.Current.Shutdown();
                        }
                        );
                }
            }
            catch (Exception ex)
            {
                AppHelper.LogAppend(ex);
            }
        }

        /// <summary>
        /// Reads the command line of another process through WMI, joins the results and splits them
        /// on single spaces. For "app.exe /JACK 2" this gives ["app.exe", "/JACK", "2", ""], with a
        /// trailing empty token. A null CommandLine becomes an empty string, and quoted arguments
        /// containing spaces are split apart.
        /// </summary>
        private string[] GetProcessCommandArgument(Process process)
        {
            StringBuilder sb = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id))
            {
                foreach (ManagementObject @object in searcher.Get())
                {
                    sb.Append(@object["CommandLine"] + " ");
                }
            }

            return sb.ToString().Split(' ');
        }

        /// <summary>
        /// Returns -1 when neither /JACK nor /JACKDO (any case) is followed by a token. Otherwise
        /// it parses the next token. ["x", "/jack", "3"] gives 3 and ["x", "/JACK", "abc"] gives 0.
        /// Once a switch is seen, later switches are ignored. A switch as the last token leaves -1.
        /// </summary>
        private int ParseProcessJackIndexFromArg(string[] astrCmd)
        {
            int iJackIndex = -1; // if the param is not exist, return -1
            bool bIsFindJackArg = false;
            for (int i = 0; i < astrCmd.Length; i++)
            {
                if (!bIsFindJackArg && ((astrCmd[i].ToUpper().CompareTo("/JACK") == 0) || (astrCmd[i].ToUpper().CompareTo("/JACKDO") == 0)))
                {
                    bIsFindJackArg = true;
                    if ((i + 1) < astrCmd.Length)
                    {
                        string strValue = astrCmd[++i];
                        if (!int.TryParse(strValue, out iJackIndex))
                        {
                            iJackIndex = 0; // if the value is not exist, return 0
                        }
                        break;
                    }
                }
            }
            return iJackIndex;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            bool bLockedMutex = false;
            try
            {
                // COM launches skip all window and mutex handling; the activation callback deals
                // with them.
                if (IsActivatedByCom())
                {
                    return;
                }

                var locStrCode = RegProperties.AppTestCulture;
                CultureInfo locCuInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
                // With no override, the full UI culture name such as "fr-CA" is tried, then the
                // two-letter name "fr"; the thread cultures are left as they are.
                if (string.IsNullOrEmpty(locStrCode) && locCuInfo != null)
                {
                    locStrCode = locCuInfo.Name;
                    if (AppHelper.LoadResourceDictionary(locStrCode) == false)
                    {
                        locStrCode = locCuInfo.TwoLetterISOLanguageName;
                        if (AppHelper.LoadResourceDictionary(locStrCode))
                        {
                            // do nothing
                        }
                    }
                }
                else
                {
                    // An override changes both thread cultures only when its resource dictionary
                    // loads.
                    if (AppHelper.LoadResourceDictionary(locStrCode) == true)
                    {
                        System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo(locStrCode);
                        System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo(locStrCode);
                    }
                }

                // Re-read because the override branch may have replaced the UI culture; the flow
                // direction derived here is applied to every window shown below.
                locCuInfo = System.Threading.Thread.CurrentThread.CurrentUICulture;
                FlowDirection locFlowDirection = AppHelper.CultureFlowDirection(locCuInfo); // Right to Left FlowDirection


                bool bMinimizedArgFlag = false;
                bool bJackFlag = false;
                bool closeFlag = false;
                bool testFlag = false;
                bool bOpenNxPageAsStartupPage = false;
                bool bUseDoGui = false;
                uint jackDevices = 0;
                int iJackIndex = -1;
                string jackEndpointIdString = "";

                // Switches are matched case-insensitively through ToUpper, and arguments may come
                // in any order.
                for (int i = 0; i < e.Args.Length; ++i)
                {
                    switch (e.Args[i].ToUpper())
                    {
                        case "/STARTNXPAGE":
                            bOpenNxPageAsStartupPage = true;
                            break;
                        case "/MINIMIZED":
                            bMinimizedArgFlag = true;
                            break;
                        case "/JACKDO":
                            bUseDoGui = true;
                            bJackFlag = true;
                            break;
                        case "/JACK":
                            bJackFlag = true;
                            break;
                        case "/CLOSE":
                            closeFlag = true;
                            break;
                        case "/TEST":
                            testFlag = true;
                            break;
                        default:
                            {
                                // Any other argument is read as data. "0x1F" parses as hex into
                                // the device mask 31, and a failed hex parse leaves the mask 0. A
                                // plain integer becomes the jack index even without /JACK. Any
                                // other text sets index 0 and is kept, upper-cased, as the
                                // endpoint ID string.
                                var strArg = e.Args[i].ToUpper();
                                if (strArg.StartsWith("0X"))
                                {
                                    uint.TryParse(strArg.Substring(2), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out jackDevices);
                                }
                                else if (!int.TryParse(strArg, out iJackIndex))
                                {
                                    iJackIndex = 0;
                                    jackEndpointIdString = strArg;
                                }
                            }
                            break;
                    }
                }

                string strMutex = "";
                bool bMutexCreated = false;
                bool bExistProcess = false;
                bool bJackMutexCreated = false;

                // The mutex name picks the mode; /JACK takes precedence over /TEST.
                if (bJackFlag)
                {
                    strMutex = "AlriNo Jack";
                }
                else if (testFlag)
                {
                    strMutex = "AlriNo Test";
                }
                else
                {
                    strMutex = "AlriNo";
                }

                // A /CLOSE launch takes no mutex, so it neither blocks nor owns the running
                // instances.
                if (closeFlag == false)
                {
                    // initiallyOwned is true, but ownership is granted only when this call creates
                    // the mutex; bMutexCreated reports which case happened.
                    m_Mutex = new Mutex(true, strMutex, out bMutexCreated);
                }

                // Index 2 gives "AlriNo Jack - 2". From here strMutex holds the per-jack name,
                // which becomes the window title and the match key in the process scan.
                if (bJackFlag && (iJackIndex != -1) && (closeFlag == false))
                {
                    strMutex += String.Format(" - {0:d}", iJackIndex);
                    m_JackMutex = new Mutex(true, strMutex, out bJackMutexCreated);
                }

                // if another maxxaudio process is running, shut it down
                if ((iJackIndex == -1 && !bMutexCreated) || (iJackIndex != -1 && !bJackMutexCreated && !closeFlag))
                {
                    Application.Current.Shutdown();
                    m_AppIsAlreadyRunning = true;
                }
                else if (iJackIndex != -1 && bJackFlag && closeFlag == false)
                {
                    // if Nx-Av2 is opening, then opening Jack gui process are waiting here,
                    // because the Nx-Av2 mutex object is already created.
                    try
                    {
                        // If this process created the mutex it already owns it, so WaitOne returns
                        // at once; otherwise this waits for the owner to release it in its finally
                        // block.
                        m_Mutex.WaitOne(); // wait on Nx-Av2 mutex object to release. When this returns (got the object), it is not blocked any more.
                        // Marks that the finally block must call ReleaseMutex; after an exception
                        // it stays false and no release is attempted.
                        bLockedMutex = true;
                    }
                    catch (Exception)
                    {
                        // Warning - this exception could cause this to create a new Nx-Av2 GUI instance...
                        //  
                        // the only way to hit this exception is if trying to lock mutex escalated to some difficult state that we ended
                        // up needing to exit out and not proccessing this mutex at all.
                    }
                }

                // detect maxxaudio gui is running, force to show gui up
                Process currentProcess = Process.GetCurrentProcess();
                // Every other process with this exe name is checked; the current one is skipped by
                // Id.
                var arrayProcesses = Process.GetProcessesByName(currentProcess.ProcessName);
                foreach (Process process in arrayProcesses)
                {
                    if (process.Id != currentProcess.Id)
                    {
                        int iJackProcessIndex = -1;
                        // Only a jack close request reads other processes' command lines to find
                        // their jack index; a failure leaves -1, so that process can match only by
                        // title.
                        if ((iJackIndex != -1) && bJackFlag && closeFlag)
                        {
                            try
                            {
                                var astrCmd = GetProcessCommandArgument(process);
                                iJackProcessIndex = ParseProcessJackIndexFromArg(astrCmd);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        // A process matches by jack index or by a main window title equal to
                        // strMutex, the titles being set further down when windows are shown.
                        if (((iJackIndex != -1) && (iJackProcessIndex == iJackIndex)) || ((strMutex != "") && (process.MainWindowTitle == strMutex)))
                        {
                            bExistProcess = true;
                            // close or kill detected maxxaudio process
                            if (bJackFlag && closeFlag)
                            {
                                if (process.MainWindowTitle != "")
                                {
                                    process.CloseMainWindow();
                                    process.Close();
                                }
                                else
                                {
                                    try
                                    {
                                        process.Kill();
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                            else // Allow multiple instances of Nx-Av2 GUI
                            {
                                // Any other match is raised to the foreground instead of starting
                                // a second copy of the same window.
                                Win32Api.SetForegroundWindow(process.MainWindowHandle);
                            }
                        }
                    }
                }

                if (bJackFlag && closeFlag)
                {
                    // Environment.Exit skips the finally block below, so its cleanup does not run
                    // on this path.
                    Environment.Exit(0);
                }

                InitializeShellDLLFileSystemWatcher();

                // Initialized before the project type is read; each path that ends in
                // Environment.Exit uninitializes first, because the finally block does not run on
                // those paths.
                APIConnector.Initialize(false);

                ProjectType projType = GetProjectType();

                // An undefined project type is treated as the optimizer type.
                if (projType == ProjectType.ProjectType_Undefined)
                {
                    projType = ProjectType.ProjectType_TorritixOptimizer; // set to default
                }

                Window mainWindow = null;

                // A window is created only when no matching process was found.
                if (bExistProcess == false)
                {
                    if (bJackFlag)
                    {
                        if (closeFlag == false)
                        {
                            mainWindow = GetJackWindow(iJackIndex, jackDevices, projType, jackEndpointIdString, bUseDoGui);
                        }
                    }
                    else if ((testFlag == false) && (m_AppIsAlreadyRunning == false))
                    {
                        if (ProjectType.ProjectType_TorritixOptimizer == projType)
                        {
                            // Display dialog to instruct users to select a tab
                            var dlg = new LaunchDODialog();
                            dlg.FlowDirection = locFlowDirection;
                            dlg.ShowDialog();

                            // Called here because Environment.Exit on the next line skips the
                            // finally block.
                            APIConnector.Uninitialize();

                            Environment.Exit(0);
                        }
                        else if (ProjectType.ProjectType_NextGen == projType)
                        {
                            APIConnector.Uninitialize();

                            Environment.Exit(0);
                        }
                        else if (ProjectType.ProjectType_Default == projType)
                        {
                            mainWindow = new MainWindow();
                            ((MainWindow)mainWindow).SetNxPageAsStartupPage = bOpenNxPageAsStartupPage;
                        }
                    }
                }

                // Jack mode and the default project's main mode produce a window. Every other
                // path ends in Shutdown or Exit.
                if (mainWindow != null)
                {
                    // Setting the title to the mutex name is what lets later launches find this
                    // process by MainWindowTitle.
                    mainWindow.Title = strMutex;
                    mainWindow.FlowDirection = locFlowDirection;
                    if (bMinimizedArgFlag)
                    {
                        mainWindow.WindowState = WindowState.Minimized;
                    }
                    // ShowDialog blocks until the window closes, so the mutexes stay held for as
                    // long as the window is open.
                    mainWindow.ShowDialog();
                }
                else if (Application.Current != null)
                {
                    Application.Current.Shutdown();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                AppHelper.ErrorHandler(ex, true);
            }
            finally
            {
                // Uninitialize runs on every path that returns normally. The shared mutex is
                // released only if WaitOne took it, and both handles are then closed.
                APIConnector.Uninitialize();

                if (m_Mutex != null)
                {
                    if (bLockedMutex)
                    {
                        m_Mutex.ReleaseMutex();
                    }
                    m_Mutex.Close();
                }
                if (m_JackMutex != null)
                {
                    m_JackMutex.Close();
                }
            }
        }

        private ProjectType GetProjectType()
        {
            // The connector value is converted to int and cast to the enum; a number with no
            // matching member passes through unchanged.
            return (ProjectType)(int)APIConnector.GetValue(APIValueType.ProjectType);
        }

        /// <summary>
        /// Returns null when the connector has an input device and the jack-sense dialog is
        /// suppressed, and also when an error occurs or the project type has no case. In those
        /// cases App_Startup shuts down instead of showing a window.
        /// </summary>
        private Window GetJackWindow(int jackIndex, uint jackDevices, ProjectType projType, string jackEndpointIdString, bool bUseDOGUI)
        {
            Window jack = null;
            try
            {
                APIConnector.SetValue(APIValueType.JackIndex, jackIndex);

                AudioInputType inputType = (AudioInputType)(int)APIConnector.GetValue(APIValueType.AudioInput);

                bool suppressDialog = APIConnector.ValueToBool(APIConnector.GetValue(APIValueType.DoNotShowJackSenseDialog));

                // Equivalent to "an input device exists and the dialog is suppressed": the jack
                // settings are applied directly without opening a window.
                if (!(AudioInputType.NoDevice == inputType || !suppressDialog))
                {
                    // For non-capture inputs SmoothingMode is 1 while the index, endpoint ID and
                    // current AudioInput are written back, and 0 afterwards.
                    if (!APIConnector.IsCaptureInputType(inputType))
                    {
                        APIConnector.SetValue(APIValueType.SmoothingMode, 1);
                    }
                    APIConnector.SetValue(APIValueType.JackIndex, jackIndex);
                    if (jackEndpointIdString.Length > 0)
                    {
                        APIConnector.SetChunk(ChunkValueType.JackEndpointIDString, jackEndpointIdString);
                    }
                    APIConnector.SetValue(APIValueType.AudioInput, inputType);
                    if (!APIConnector.IsCaptureInputType(inputType))
                    {
                        APIConnector.SetValue(APIValueType.SmoothingMode, 0);
                    }
                }
                else
                {
                    if (jackEndpointIdString.Length > 0)
                    {
                        APIConnector.SetChunk(ChunkValueType.JackEndpointIDString, jackEndpointIdString);
                    }
                    // For the default project type, /JACKDO chooses JackWindowDO and plain /JACK
                    // chooses JackWindow.
                    switch (projType)
                    {
                        case ProjectType.ProjectType_TorritixOptimizer:
                            jack = new JackWindowDO(jackIndex, jackDevices);
                            break;
                        case ProjectType.ProjectType_NextGen:
                            jack = new JackWindow(jackIndex, jackDevices);
                            break;
                        case ProjectType.ProjectType_Default:
                            jack = bUseDOGUI ? (Window)new JackWindowDO(jackIndex, jackDevices) : new JackWindow(jackIndex, jackDevices);
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
            return jack;
        }

        private void InitializeShellDLLFileSystemWatcher()
        {
            // A missing directory means no watcher, so deleting the DLL then goes unnoticed.
            if (Directory.Exists(m_shellDLLDirectory))
            {
                m_shellDLLWatcher = new FileSystemWatcher(m_shellDLLDirectory);

                m_shellDLLWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName |
                                              NotifyFilters.Attributes |
                                              NotifyFilters.Size |
                                              NotifyFilters.LastWrite |
                                              NotifyFilters.LastAccess |
                                              NotifyFilters.CreationTime |
                                              NotifyFilters.Security;

                m_shellDLLWatcher.EnableRaisingEvents = true;
                m_shellDLLWatcher.Filter = "*.dll";

                // Only deletions are handled, and with the "*.dll" filter any DLL removed from the
                // directory triggers the check.
                m_shellDLLWatcher.Deleted += new FileSystemEventHandler(OnFileDeleted);
            }
        }

        private void OnFileDeleted(Object sender, FileSystemEventArgs e)
        {
            // The handler runs on a thread-pool thread. It ends the process only when the shell
            // DLL itself is gone, so removing other DLLs is harmless.
            if (File.Exists(m_shellDLLDirectory + "\\" + WavesFXHelper.GetShellDLL()) == false)
            {
                Environment.Exit(0);
            }
        }

        #endregion
    }

}
