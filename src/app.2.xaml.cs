using System;
using System.Collections.Generic;
using System.IO;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using ToastNotifications;
using Microsoft.Win32;
using System.Management;
using System.Runtime;
using System.Windows.Threading;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Globalization;
using System.Resources;

namespace AlriNo
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        private static Mutex m_Mutex;
        private static Mutex m_JackMutex;
        private static bool m_AppIsAlreadyRunning = false;

        private bool IsActivatedByCom()
        {
            var args = Environment.GetCommandLineArgs();
            // The executable path is always the first element, so Last never fails. Only the final
            // argument is checked for the COM flag.
            if (args.Last() == "-Embedding")
            {
                return true;
            }
            return false;
        }

        private bool IsShellDLLExistInCurrentDirectory()
        {
            var strShellDLL = WavesFXHelper.GetShellDLL();
            if (string.IsNullOrEmpty(strShellDLL))
            {
                return false;
            }

            // Looks in the current directory, which may differ from the executable's directory.
            var result = File.Exists(Directory.GetCurrentDirectory() + "\\" + strShellDLL);
            return result;
        }

        private bool SetDLLDirectory()
        {
            try
            {
                if (IsShellDLLExistInCurrentDirectory())
                {
                    return false;
                }

                RegistryKey key = Registry.LocalMachine.OpenSubKey(WavesFXHelper.GetSettingsRegKey());
                if (key == null)
                {
                    return false;
                }

                string dir = (string)key.GetValue(WavesFXHelper.GetDirPathKey());
                if (string.IsNullOrEmpty(dir))
                {
                    return false;
                }

                if (!Directory.Exists(dir))
                {
                    return false;
                }

                if (Win32Api.SetDllDirectory(dir) == 0)
                {
                    return false;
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
                // Runs before base.OnStartup because that call raises Startup, and App_Startup may
                // create windows that load native DLLs.
                SetDLLDirectory();

                base.OnStartup(e);
                NotificationActivator.RegisterComType(typeof(NotificationActivator), OnNotificationActivatedByCom);
                // A normal launch re-registers the COM server with this executable's path,
                // replacing any earlier registration, so a notification click starts this file
                // with -Embedding.
                if (!IsActivatedByCom())
                {
                    string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
                    NotificationHelper.UnregisterComServer(typeof(NotificationActivator));
                    NotificationHelper.RegisterComServer(typeof(NotificationActivator), location, null);
                }
            }
            catch(Exception ex)
            {
                AppHelper.LogAppend(ex);
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            base.OnExit(e);
            try
            {
                NotificationActivator.UnregisterComType();
            }
            catch(Exception ex)
            {
                AppHelper.LogAppend(ex);
            }
        }

        private void OnNotificationActivatedByCom(string arguments, Dictionary<string, string> data)
        {
            try
            {
                var user = UserNotification.GetRequestUserNotification();
                if (user != null)
                {
                    string strUrl = "http://www.audiovendor.example";
                    if (!string.IsNullOrEmpty(strUrl))
                    {
                        Process.Start(strUrl);
                    }
                }

                // A process started only by COM exits after handling the click. Shutdown is
                // marshalled to the UI thread through the Dispatcher.
                if (IsActivatedByCom())
                {
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        Current.Shutdown();
                    }));
                }
            }
            catch(Exception ex)
            {
                AppHelper.LogAppend(ex);
            }
        }

        private string[] GetProcessCommandArgument(Process process)
        {
            StringBuilder commandLine = new StringBuilder();
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(
                "SELECT CommandLine FROM Win32_Process WHERE ProcessId = " + process.Id))
            {
                foreach (ManagementBaseObject @object in searcher.Get())
                {
                    commandLine.Append(@object["CommandLine"]);
                    commandLine.Append(" ");
                }
            } 
            // Splitting on spaces breaks quoted paths that contain spaces into several tokens, and
            // the trailing space adds an empty token.
            string[] setCmdString = commandLine.ToString().Split(' ');
            return setCmdString;
        }

        private int ParseProcessJackArg(string[] astrCmd)
        {
            int iJackIndex = -1;
            bool bFoundJacxArg = false, bFoundJackArgValue = false;

            foreach (string arg in astrCmd)
            {
                if (!bFoundJacxArg && arg.ToUpper().CompareTo("/JACK") == 0)
                {
                    bFoundJacxArg = true;
                    continue;
                }

                // Takes the first token that parses as an integer, wherever it appears; /JACK need
                // not come before it. For "app.exe /JACK 2" the result is 2. The flag stops
                // further TryParse calls, which would reset the value to 0 on failure.
                if (!bFoundJackArgValue && arg != "" && int.TryParse(arg, out iJackIndex))
                {
                    bFoundJackArgValue = true;
                    continue;
                }
            }

            if (!bFoundJackArgValue)
            {
                return -1;
            }

            return iJackIndex;
        }

        private void App_Startup(object sender, StartupEventArgs e)
        {
            bool bHoldMutex = false;

            try
            {
                if (IsActivatedByCom())
                {
                    return;
                }

                /*
                 * LOAD RESOURCES
                 */
                string strTestCulture = RegProperties.AppTestCulture; //debug testing only - to support multilingual strings based upon .NET string.Format statements
                CultureInfo mUiCulture = Thread.CurrentThread.CurrentUICulture;
                // With no test culture set, tries the full UI culture name, then the two-letter
                // language, e.g. "de-DE" then "de". The thread cultures stay unchanged.
                if (string.IsNullOrEmpty(strTestCulture) && mUiCulture != null)
                {
                    strTestCulture = mUiCulture.Name;
                    bool bRet = AppHelper.LoadResourceDictionary(strTestCulture); //try again
                    if (!bRet)
                    {
                        strTestCulture = mUiCulture.TwoLetterISOLanguageName;
                        bRet = AppHelper.LoadResourceDictionary(strTestCulture); //try again
                    }
                }
                else
                {
                    // The thread cultures switch to the test culture only when its dictionary
                    // loaded.
                    bool bRet = AppHelper.LoadResourceDictionary(strTestCulture);
                    if (bRet)
                    {
                        Thread.CurrentThread.CurrentCulture = new CultureInfo(strTestCulture);
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(strTestCulture);
                    }
                }

                /*
                 * RESOURCES LOADED
                 */
                mUiCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
                // Reads the culture again so the flow direction follows any switch above.
                FlowDirection enDirection = AppHelper.CultureFlowDirection(mUiCulture);

                bool bStartAsMinimized = false;
                bool bUseLegacyFxWindow = false;
                bool bSetCloseProcess = false;
                bool bTestWindow = false;
                bool bOpenNxPageAsStartupPage = false;
                bool bUseDoGui = false;
                uint uiSetJackDevices = 0;
                int iSetJackIndex = -1;

                for (int i = 0; i < e.Args.Length; ++i)
                {
                    string strArg = e.Args[i].ToUpper();
                    if (strArg == "/STARTNXPAGE")
                    {
                        bOpenNxPageAsStartupPage = true;
                    }
                    else if (strArg == "/MINIMIZED")
                    {
                        bStartAsMinimized = true;
                    }
                    else if (strArg == "/JACKDO")
                    {
                        bUseLegacyFxWindow = true;
                        bUseDoGui = true;
                    }
                    else if (strArg == "/JACK")
                    {
                        bUseLegacyFxWindow = true;
                    }
                    else if (strArg == "/CLOSE")
                    {
                        bSetCloseProcess = true;
                    }
                    else if (strArg == "/TEST")
                    {
                        bTestWindow = true;
                    }
                    else if (strArg.StartsWith("0X"))
                    {
                        UInt32.TryParse(
                            strArg.Substring(2),
                            NumberStyles.HexNumber,
                            CultureInfo.CurrentCulture,
                            out uiSetJackDevices);
                    }
                    else
                    {
                        // Any other argument is read as the jack index. A non-numeric one sets the
                        // index to 0, since TryParse writes 0 on failure, and later arguments
                        // overwrite earlier ones.
                        Int32.TryParse(strArg, out iSetJackIndex);
                    }
                }

                string strUITitle = "";
                bool bFirstInstanceFound = false;
                // Jack mode takes precedence over /TEST when choosing the title.
                if (bUseLegacyFxWindow)
                {
                    strUITitle = "AlriNo Jack";
                }
                else if (bTestWindow)
                {
                    strUITitle = "AlriNo Test";
                }
                else
                {
                    strUITitle = "AlriNo";
                }
                bool bCreatedMutex1 = false, bCreatedMutex2 = false;

                // /CLOSE creates no mutex, so bCreatedMutex1 stays false.
                if (!bSetCloseProcess)
                {
                    m_Mutex = new Mutex(true, strUITitle, out bCreatedMutex1);
                }

                // Jack mode with an index gets a per-jack name and title, for example
                // "AlriNo Jack - 2", so one copy runs per jack and the title search below
                // finds that jack's window.
                if (bUseLegacyFxWindow && iSetJackIndex != -1 && !bSetCloseProcess) //only allow one instance per jackindex
                {
                    strUITitle = String.Format("{0} - {1:d}", strUITitle, iSetJackIndex); //JackIndex {=null or >=0}
                    m_JackMutex = new Mutex(true, strUITitle, out bCreatedMutex2);
                }

                // Execution continues past Shutdown, so the search below still runs; this is how
                // /CLOSE, which creates no mutex, reaches the close logic. With a jack index, only
                // the per-jack mutex decides whether another copy is already open.
                if ((iSetJackIndex == -1 && !bCreatedMutex1) || (iSetJackIndex != -1 && !bCreatedMutex2))
                {
                    App.Current.Shutdown();
                    m_AppIsAlreadyRunning = true; //needed for Main Window handler
                }
                else if ((iSetJackIndex != -1) && bUseLegacyFxWindow && !bSetCloseProcess)
                {
                    try
                    {
                        // Every jack instance shares the "AlriNo Jack" mutex, so this blocks
                        // until the instance holding it releases it, and popups for different
                        // jacks open one at a time. On an exception bHoldMutex stays false, so
                        // finally does not release.
                        m_Mutex.WaitOne();
                        bHoldMutex = true;
                    }
                    catch (Exception)
                    {
                    }
                }

                /* Search For Other Instances ****************/
                Process currentProcess = Process.GetCurrentProcess();
                foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
                {
                    if (process.Id != currentProcess.Id) // Don't compare itself
                    {
                        int iOtherInstJackIndex = -1;
                        // Other command lines are read only when closing a given jack. Otherwise
                        // iOtherInstJackIndex stays -1 and only the window title can match.
                        if ((iSetJackIndex != -1) && bUseLegacyFxWindow && bSetCloseProcess)
                        {
                            try
                            {
                                string[] astrProcessCmd = GetProcessCommandArgument(process);
                                iOtherInstJackIndex = ParseProcessJackArg(astrProcessCmd);
                            }
                            catch (Exception)
                            {
                            }
                        }

                        if ((iSetJackIndex != -1 && iOtherInstJackIndex == iSetJackIndex) ||
                            (!string.IsNullOrEmpty(strUITitle) && process.MainWindowTitle == strUITitle))
                        {
                            bFirstInstanceFound = true;
                            if (bUseLegacyFxWindow && bSetCloseProcess)
                            {
                                // A process with a window is asked to close it. A windowless one
                                // is killed. Process.Close only frees this handle.
                                if (process.MainWindowTitle != "")
                                {
                                    process.CloseMainWindow();  //operates MAIN WINDOW in PROCESS
                                    process.Close();
                                }
                                else
                                {
                                    try
                                    {
                                        process.Kill();
                                    }
                                    catch(Exception)
                                    {
                                    }
                                }
                            }
                            else
                            {
                                /* Show Current Instance */
                                Win32Api.SetForegroundWindow(process.MainWindowHandle);
                            }
                        }
                    }
                }

                Window window = null;
                if (!bFirstInstanceFound)
                {
                    if (bUseLegacyFxWindow)
                    {
                        if (!bSetCloseProcess)
                            window = GetJackWindow(iSetJackIndex, uiSetJackDevices, bUseDoGui);
                    }
                    else if (!bTestWindow)
                    {
                        // Set when the mutex already existed, so a second main window is not
                        // opened.
                        if (!m_AppIsAlreadyRunning)
                        {
                            window = new MainWindow();
                            if (window != null)
                            {
                                ((MainWindow)window).SetNxPageAsStartupPage = bOpenNxPageAsStartupPage;
                            }
                        }
                    }
                }

                if (window != null)
                {
                    window.Title = strUITitle;
                    window.FlowDirection = enDirection;
                    if (bStartAsMinimized == true)
                    {
                        window.WindowState = WindowState.Minimized;
                    }
                    // ShowDialog blocks until the window closes, so the finally block releases the
                    // mutexes only after that and they are held while the window is open.
                    window.ShowDialog();
                }
                else if (App.Current != null)
                {
                    App.Current.Shutdown();
                }

                return;
            }
            catch (Exception ex1)
            {
                MessageBox.Show(ex1.ToString());
                AppHelper.ErrorHandler(ex1, true);
            }
            finally
            {
                // Releases only what WaitOne acquired. Both handles are closed in every case.
                if (m_Mutex != null)
                {
                    if (bHoldMutex)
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

        private Window GetJackWindow(int jackIndex, uint jackDevices, bool bUseDOGUI)
        {
            Window window = null;
            try
            {
                APIConnector.Initialize(false);

                // Set first so the values read next refer to this jack.
                APIConnector.SetValue(APIValueType.JackIndex, jackIndex);
                AudioInputType audioInput = (AudioInputType)(int)APIConnector.GetValue(APIValueType.AudioInput);
                bool bDoNotShowJackSense = APIConnector.ValueToBool(APIConnector.GetValue(APIValueType.DoNotShowJackSenseDialog));

                // When a device is plugged in and the jack-sense dialog is suppressed, the
                // detected input is applied directly. No window is created, and null is returned.
                if (audioInput != AudioInputType.Unplugged && bDoNotShowJackSense)
                {
                    // Have to enable momemnt out sliders so that audio input detect
                    if (APIConnector.IsCaptureInputType(audioInput) == false)
                    {
                        APIConnector.SetValue(APIValueType.SmoothingMode, 1);
                    }

                    // Set again so that AudioInput is written for this jack.
                    APIConnector.SetValue(APIValueType.JackIndex, jackIndex);
                    APIConnector.SetValue(APIValueType.AudioInput, audioInput);

                    if (APIConnector.IsCaptureInputType(audioInput) == false)
                    {
                        APIConnector.SetValue(APIValueType.SmoothingMode, 0);
                    }

                    // No need to show jack window
                    APIConnector.Uninitialize();
                }
                else if (bUseDOGUI)
                {
                    window = new JackWindowDO(jackIndex, jackDevices);
                }
                else
                {
                    window = new JackWindow(jackIndex, jackDevices);
                }
            }
            catch (Exception ex)
            {
                // Errors produce a null window, which makes App_Startup shut down.
                AppHelper.ErrorHandler(ex, true);
            }

            return window;
        }
    }
}
