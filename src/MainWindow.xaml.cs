/*
 * Main window that slides the home, audio, voice and WavesNX panels in and out by animating their
 * right margin in response to menu commands, and reports the active panel and the minimize state
 * through APIConnector. The constructor scales the window for DPI and marks homePanel as current;
 * Window_Loaded then runs InitVals, which initializes the API, loads configuration and wires panel
 * events, and may start a one-shot timer that opens the NX page. m_CurrentPanelControl and
 * m_CurrentMenuCommand are shared by the navigation, user-guide and animation-completion code. The
 * window also plays a sound-test WAV, extracted once from resources to the app data folder,
 * through a media element, and positions an About dialog over the home panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using AlriNo.Controls;
using System.Windows.Input;
using System.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Resources;
using System.Windows.Markup;
using AlriNo.Dialogs;
using System.ComponentModel;

namespace AlriNo
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reads the toggle control directly, so it always matches what the button shows.
        /// </summary>
        public bool SoundTest { get { return cmdSoundTest.Value; } }
        SoundPlayer m_SoundTestPlayer;
        int m_SoundTestDuration = 64200; //64.2 seconds

        public IMovePanel m_CurrentPanelControl = null;
        private MenuControl.MenuCommand m_CurrentMenuCommand;
        private DispatcherTimer m_SoundTestTimer = null;

        /// <summary>
        /// DPI scale factor set once by SetResolution; it is also passed to the About dialog so the
        /// dialog scales the same way.
        /// </summary>
        public double m_Resolution = 1;
        public double m_AnimationDecelerationRatio = AppHelper.AnimationRatio;
        private AboutBoxDialog m_AboutDialog = null;

        /// <summary>
        /// Cached path of the extracted sound-test WAV. It stays empty until extraction succeeds,
        /// so CopySoundWavFile retries on each play until it does.
        /// </summary>
        string m_strOutputFileName = "";

       //>--------
        // NX-Page setings
        private bool m_bSetNxPageAsStartupPage;
        /// <summary>
        /// One-shot timer that delays the switch to the NX page until after the window has loaded.
        /// </summary>
        private DispatcherTimer m_NxStartupPageTimer;

        public bool SetNxPageAsStartupPage
        {
            get
            {
                return m_bSetNxPageAsStartupPage;
            }
            set
            {
                m_bSetNxPageAsStartupPage = value;
            }
        }
        //<--------

        public MainWindow()
        {
            // Must run first, because SetResolution reads Width, Height and pnlCont, and homePanel
            // only exists once the XAML is loaded.
            InitializeComponent();
            try
            {
                SetResolution();
                // Home counts as the current panel from the start, so the first menu click slides
                // it out like any other panel.
                m_CurrentPanelControl = homePanel;
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception);
            }
        }

       //>--------
        // NX-Page setings
        private void SetNxPageAsStartPage()
        {
            try
            {
                // Any earlier timer is stopped before being replaced, so repeated calls never
                // leave two timers firing.
                if (m_NxStartupPageTimer != null)
                {
                    m_NxStartupPageTimer.Stop();
                    m_NxStartupPageTimer = null;
                }
                m_NxStartupPageTimer = new DispatcherTimer();
                // The handler receives the field rather than the event sender; the tick stops that
                // same field, which makes the timer fire only once.
                m_NxStartupPageTimer.Tick += (a, b) => { NxStartupPageTimer_Tick(m_NxStartupPageTimer, null); };
                // A delay of 1000 ms, i.e. one second after load.
                m_NxStartupPageTimer.Interval = new TimeSpan(0, 0, 0, 0, 1000);
                m_NxStartupPageTimer.Start();
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception, false);
            }
        }

        private void NxStartupPageTimer_Tick(object sender, object e)
        { 
            try
            {
                m_NxStartupPageTimer.Stop();
                // Goes through the menu control, the same route Panel_GotoHome uses, rather than
                // calling ShowPanelControl directly.
                TopMenu.OnMenuClick(MenuControl.MenuCommand.MenuWavesNX);
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception, false);
            }
        }
        //<--------

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            InitVals();
            // The order matters: InitVals calls MAConfig.Load, so IsMA80OrLater is only read after
            // the configuration has been loaded.
            if (AppHelper.MAConfig.IsMA80OrLater && SetNxPageAsStartupPage) SetNxPageAsStartPage();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Cleanup is skipped when an earlier Closing handler has already cancelled the
                // close.
                if (!e.Cancel)
                {
                    // Passes false, the same value Window_StateChanged passes when the window is
                    // minimized.
                    APIConnector.PauseAllMetersProcess(false);
                    if (m_CurrentPanelControl != null)
                    {
                        // The panel is told it is no longer shown before the API is uninitialized.
                        m_CurrentPanelControl.IsShow = false;
                    }
                    APIConnector.Uninitialize();
                }
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception);
            }
        }

        private void Window_StateChanged(Object sender , EventArgs e)
        {
            try
            {
                // Minimized reports AppMinimized and calls the pause with false; Normal and
                // Maximized report AppNormal and call it with true. Any other state is ignored.
                switch (this.WindowState)
                {
                    case WindowState.Minimized:

                        APIConnector.SetValue(APIValueType.MinimizeState, MinimizeStateType.AppMinimized);

                        //hanlde for taskbar auto hide
                        APIConnector.PauseAllMetersProcess(false);
                        break;
                    case WindowState.Normal:
                    case WindowState.Maximized:

                        APIConnector.SetValue(APIValueType.MinimizeState, MinimizeStateType.AppNormal);

                        //hanlde for taskbar auto hide
                        APIConnector.PauseAllMetersProcess(true);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception);
            }
        }

        private void AppHelper_APIValueChanged(APIValueType type, double value)
        {
        }

        private void SetResolution()
        {
            // For example, a factor of 1.5 turns a window declared 800 by 600 into 1200 by 900.
            m_Resolution = AppHelper.GetResolutionByDpi();

            // The size is multiplied in place, so each call compounds the scaling; the constructor
            // calls this once.
            Width *= m_Resolution;
            Height *= m_Resolution;
            AppHelper.SetResolution(pnlCont, m_Resolution);
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            CloseMe();
        }
        private void cmdMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Swaps panels with no animation: the old panel is parked off to the right, the new one is
        /// placed at margin zero and marked shown.
        /// </summary>
        private void SetDefaultPanelControl(IMovePanel control)
        {
            if (m_CurrentPanelControl != null)
            {
                // A right margin of minus the window width pushes the panel one full window width
                // past the right edge.
                m_CurrentPanelControl.Margin = new Thickness(0, m_CurrentPanelControl.Margin.Top, -Width, 0);
            }
            control.Margin = new Thickness(0, control.Margin.Top, 0, 0);
            m_CurrentPanelControl = control;
            SetCurrentPanelControlAsShow();
        }

        private void HidePanelControl(IMovePanel control)
        {
            // Both the guide and its show button are hidden whenever a panel slides out.
            ShowUserGuide(false, false);

            // Slides from right margin 0 to -Width while keeping the top margin. IsShow is cleared
            // at once rather than when the animation finishes.
            Thickness fromMargin = new Thickness(0, control.Margin.Top, 0, 0);
            Thickness toMargin = new Thickness(0, control.Margin.Top, -Width, 0);
            beginStoryboard(control, fromMargin, toMargin);
            control.IsShow = false;
        }

        private void ShowPanelControl(IMovePanel control)
        {
            // Clears m_CurrentPanelControl, which is reassigned just below.
            hideCurrentPanel();

            Thickness fromMargin = new Thickness(0, control.Margin.Top, -Width, 0);
            Thickness toMargin = new Thickness(0, control.Margin.Top, 0, 0);
            // The panel becomes current before its animation starts, so oStoryboard_Completed can
            // match the finished storyboard against it by name.
            m_CurrentPanelControl = control;
            // Only the incoming panel asks for completion handling, so only it is marked shown,
            // and only when its slide finishes.
            beginStoryboard(control, fromMargin, toMargin, true);
        }

        private void hideCurrentPanel()
        {
            if (m_CurrentPanelControl != null)
            {
                HidePanelControl(m_CurrentPanelControl);
                m_CurrentPanelControl = null;
            }
        }

        private void beginStoryboard(IMovePanel control, Thickness from, Thickness to, bool gotoCompleted = false)
        {
            try
            {
                // The control is expected to be a UserControl; its Name labels the storyboard, and
                // it is the target the storyboard is started on.
                UserControl userControl = control as UserControl;

                ThicknessAnimation oPanelMargingAnimation = new ThicknessAnimation();
                oPanelMargingAnimation.From = from;
                oPanelMargingAnimation.To = to;
                // Each slide takes one second and decelerates by the ratio taken from AppHelper.
                oPanelMargingAnimation.Duration = new Duration(TimeSpan.FromSeconds(1));
                oPanelMargingAnimation.DecelerationRatio = m_AnimationDecelerationRatio;

                //Create a storyboard to apply the animation.
                Storyboard oStoryboard = new Storyboard();
                // Naming the storyboard after the control is how the Completed handler tells which
                // panel finished.
                oStoryboard.Name = userControl.Name;
                oStoryboard.Children.Add(oPanelMargingAnimation);
                Storyboard.SetTargetProperty(
                oPanelMargingAnimation,
                new PropertyPath(UserControl.MarginProperty));

                if (gotoCompleted)
                {
                    oStoryboard.Completed += oStoryboard_Completed;
                }

                // Start the storyboard.
                oStoryboard.Begin(userControl);
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception);
            }
        }

        private void oStoryboard_Completed(object sender, EventArgs e)
        {
            try
            {
                // The Completed sender is the storyboard's ClockGroup, and its Timeline.Name is
                // the control name set in beginStoryboard.
                string userControlName = ((ClockGroup)sender).Timeline.Name;
                if (m_CurrentPanelControl != null)
                {
                    UserControl userControl = m_CurrentPanelControl as UserControl;
                    // If another menu command changed the current panel during the one-second
                    // slide, the names differ and the stale completion does not mark the wrong
                    // panel as shown.
                    if (userControl.Name == userControlName)
                    {
                        // LocationCompleted returns true for any x, so matching the name is the
                        // only check that takes effect.
                        Point locationAfterAnimation = userControl.TranslatePoint(new Point(0, 0), this);
                        if (LocationCompleted(locationAfterAnimation.X))
                        {
                            SetCurrentPanelControlAsShow();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception);
            }
        }

        private void SetCurrentPanelControlAsShow()
        {
            // On the home panel the guide button is collapsed; every other panel shows it.
            m_CurrentPanelControl.IsShow = true;
            if (m_CurrentPanelControl.GetType() != typeof(HomePanel))
            {
                cmdGuideShow.Visibility = Visibility.Visible;
            }
            else
            {
                cmdGuideShow.Visibility = Visibility.Collapsed;
            }
        }

        private bool LocationCompleted(double x)
        {
            return true;
        }

        /// <summary>
        /// Each known command slides its panel in and reports it as the active panel. Any other
        /// command changes no panel, but the guide type is still recomputed and the command is
        /// still stored.
        /// </summary>
        private void TopMenu_MenuClick(MenuControl.MenuCommand command)
        {
            switch (command)
            {
                case MenuControl.MenuCommand.MenuHome:
                    ShowPanelControl(homePanel);
                    APIConnector.SetValue(APIValueType.CurrentActivePanel, ActivePanel.ActivePanel_Home);
                    break;
                case MenuControl.MenuCommand.MenuAudio:
                    ShowPanelControl(audioPanel);
                    APIConnector.SetValue(APIValueType.CurrentActivePanel, ActivePanel.ActivePanel_Audio);
                    break;
                case MenuControl.MenuCommand.MenuVoice:
                    ShowPanelControl(voicePanel);
                    APIConnector.SetValue(APIValueType.CurrentActivePanel, ActivePanel.ActivePanel_Voice);
                    break;
                case MenuControl.MenuCommand.MenuWavesNX:
                    ShowPanelControl(wavesNXPanel);
                    APIConnector.SetValue(APIValueType.CurrentActivePanel, ActivePanel.ActivePanel_WavesNX);
                    break;
            }
            // The guide type is worked out after the panel switch, and m_CurrentMenuCommand is
            // updated last, so later recalculations use this command.
            SetUserGuideType(command);
            m_CurrentMenuCommand = command;
        }

        private void SetUserGuideType(MenuControl.MenuCommand command)
        {
            // Stays None for Home and for any audio panel type that is not listed below.
            UserGuides.UserGuideType type = UserGuides.UserGuideType.None;
            switch (command)
            {
                case MenuControl.MenuCommand.MenuHome:
                    // Home hides both the guide and its show button before the guide is reset to
                    // None.
                    ShowUserGuide(false, false);
                    break;
                case MenuControl.MenuCommand.MenuAudio:
                    switch (audioPanel.PanelType)
                    {
                        case AudioPanel.ShowPanelType.Intspeakers:
                            type = UserGuides.UserGuideType.AudioIntspeakers;
                            break;
                        case AudioPanel.ShowPanelType.Headphones:
                            type = UserGuides.UserGuideType.AudioHeadphones;
                            break;
                        case AudioPanel.ShowPanelType.Surround:
                            type = UserGuides.UserGuideType.AudioSurround;
                            break;
                        case AudioPanel.ShowPanelType.DSPIntspeakers:
                            type = UserGuides.UserGuideType.AudioDSPIntspeakers;
                            break;
                        case AudioPanel.ShowPanelType.DSPHeadphones:
                            type = UserGuides.UserGuideType.AudioDSPHeadphones;
                            break;
                    }
                    break;
                case MenuControl.MenuCommand.MenuVoice:
                    type = UserGuides.UserGuideType.Voice;
                    break;
                case MenuControl.MenuCommand.MenuWavesNX:
                    // The WavesNX panel's Dimension flag selects which of the two guides applies.
                    if (wavesNXPanel.Dimension)
                    {
                        type = UserGuides.UserGuideType.Dimension;
                    }
                    else
                    {
                        type = UserGuides.UserGuideType.WavesNX;
                    }
                    break;
            }

            userGuids.SetUserGuide(type);
        }
        
        /// <summary>
        /// Lets the user drag the window by pressing on the panel area.
        /// </summary>
        private void MovePanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Panel_GotoHome()
        {
            // Routed through the menu control, the same way the NX startup timer opens its page.
            TopMenu.OnMenuClick(MenuControl.MenuCommand.MenuHome);
        }


        private void InitVals()
        {
            try
            {
                // Initialization is skipped when the connector is already initialized.
                if (!APIConnector.IsInitialized)
                {
                    APIConnector.Initialize(true);
                }
           
                // Window_Loaded relies on this load having happened before it checks
                // IsMA80OrLater.
                AppHelper.MAConfig.Load();

                //disable UI
                if (APIConnector.ObjectToBool(APIConnector.GetValue(APIValueType.IsDOPlatform)))
                {
                    throw new InvalidOperationException("Waves MaxxAudio GUI is not supported in Torritix Optimizer platform");
                }
                audioPanel.EnableDisableFeature();

                // The JJP variant swaps the background image and replaces the logo with its own
                // header.
                if (AppHelper.IsJJPApp)
                {
                    Uri uriSoure = new Uri(@"pack://application:,,,/AlriNo;component/Images/Background/background_jjp.png", UriKind.RelativeOrAbsolute);
                    appBackground.ImageSource = new BitmapImage(uriSoure);

                    //hide MaxxPro logo
                    MaxxproLogo.Visibility = Visibility.Collapsed;
                    JJPHeader.Visibility = Visibility.Visible;
                }

                //Load the configure
                APIConnector.LoadControlValueType(audioPanel, APIValueType.AudioInput);
                APIConnector.LoadControlValueType(voicePanel, APIValueType.VoiceInput);

                // Handlers are attached here, once per Loaded event, and not in the constructor.
                audioPanel.AudioInputChanged += AudioPanel_AudioInputChanged;
                wavesNXPanel.TrackingStateChanged += WavesNXPanel_TrackingStateChanged;
                audioPanel.GotoHome += Panel_GotoHome;
                voicePanel.GotoHome += Panel_GotoHome;
                wavesNXPanel.GotoHome += Panel_GotoHome;

                UserNotification.GetUserNotification();

                // Before any menu click, m_CurrentMenuCommand still holds the enum's default
                // value.
                SetUserGuideType(m_CurrentMenuCommand);
            }
            catch (Exception exception)
            {
                // Any failure during startup closes the window; Window_Closing then uninitializes
                // the API.
                AppHelper.ErrorHandler(exception);
                CloseMe();
            }
        }

        private void WavesNXPanel_TrackingStateChanged(NxTrackingState state)
        {
            // Passes the new tracking state to the WavesNX menu command so it can reflect it; the
            // cast expects that command to be a WavesNXMenuCmd.
            try
            {
                ((TopMenu.GetMenuCmd(MenuControl.MenuCommand.MenuWavesNX)) as WavesNXMenuCmd).TrackingState = state;
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception);
            }
        }

        private void AudioPanel_AudioInputChanged(AudioInputType type)
        {
            // A change of audio input can change audioPanel.PanelType, so the guide is recomputed
            // for the current command.
            SetUserGuideType(m_CurrentMenuCommand);
        }

        /// <summary>
        /// Both overloads pass the changed control and its value on to APIConnector.
        /// </summary>
        void Control_ValueChanged(IWavesControlInt sender, int value)
        {
            APIConnector.SetValueByControlAPI(sender, value);
        }

        void Control_ValueChanged(IWavesControlBool sender, bool value)
        {
            APIConnector.SetValueByControlAPI(sender, value);
        }

        private void CloseMe()
        {
            try
            {
                Close();
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception);
            }
        }

        private void cmdHome_Click(object sender, RoutedEventArgs e)
        {
            Panel_GotoHome();
        }

        private void lblSoundTest_Click(object sender, RoutedEventArgs e)
        {
            // Flips the toggle and then acts on its new value.
            cmdSoundTest.Value = !cmdSoundTest.Value;
            PlaySoundTest();
        }

        private void cmdSoundTest_ValueChanged(IWavesControlBool sender, bool value)
        {
            PlaySoundTest();
        }
        
        void PlaySoundTest()
        {
            try
            {
                // When on, the WAV is extracted if needed and played; when off, playback stops and
                // the Source is cleared.
                if (cmdSoundTest.Value)
                {
                    string fullPath = CopySoundWavFile();

                    // An empty path means extraction failed, so nothing is played and the toggle
                    // stays on.
                    if (fullPath.Length > 0)
                    {
                        m_MediaElement.Source = new Uri(fullPath);
                        m_MediaElement.Play();
                    }
                }
                else
                {
                    m_MediaElement.Stop();
                    m_MediaElement.Source = null;
                }
            }
            catch (Exception Err)
            {
                AppHelper.ErrorHandler(Err);
            }
        }

        private void cmdGuideShow_Click(object sender, RoutedEventArgs e)
        {
            ShowUserGuide(true);
        }

        private void cmdGuideHide_Click(object sender, RoutedEventArgs e)
        {
            ShowUserGuide(false);
        }

        /// <summary>
        /// show=true displays the guide and collapses its show button. show=false hides the guide
        /// and sets the show button's visibility from showCmd.
        /// </summary>
        private void ShowUserGuide(bool show, bool showCmd = true)
        {
            try
            {
                if (show)
                {
                    userGuids.Visibility = Visibility.Visible;
                    cmdGuideShow.Visibility = Visibility.Collapsed;
                }
                else
                {
                    userGuids.Visibility = Visibility.Collapsed;
                    if (showCmd)
                    {
                        cmdGuideShow.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        cmdGuideShow.Visibility = Visibility.Collapsed;
                    }
                }

                // The hide button follows the guide's visibility. The panel's IsShow is toggled
                // only when that visibility actually changes, so repeating the same call does not
                // flip it twice. For example, show=true makes the hide button visible and sets
                // IsShow to false.
                if (cmdGuideHide.Visibility != userGuids.Visibility)
                {
                    cmdGuideHide.Visibility = userGuids.Visibility;

                    if (m_CurrentPanelControl != null)
                    {
                        m_CurrentPanelControl.IsShow = !show;
                    }
                }
            }
            catch (Exception exception)
            {
                AppHelper.ErrorHandler(exception);
            }
        }

        private void TopMenu_MenuMouseEnter(MenuControl.MenuCommand command)
        {
            // Hover expansion only applies while the home panel is showing.
            if (homePanel.IsShow)
            {
                homePanel.ExpendedShortParagraph(command, true);
            }
        }

        private void TopMenu_MenuMouseLeave(MenuControl.MenuCommand command)
        {
            if (homePanel.IsShow)
            {
                homePanel.ExpendedShortParagraph(command, false);
            }
        }

        private void ShowAbout(bool show)
        {
            try
            {
                if (show)
                {
                    // The owner and position reference is the application's main window, which
                    // need not be this instance.
                    Window mainWindow = Application.Current.MainWindow;

                    // The dialog is given the home panel's size so that it covers that panel.
                    m_AboutDialog = new AboutBoxDialog(homePanel.Width, homePanel.Height);
                    m_AboutDialog.Resolution = m_Resolution;
                    m_AboutDialog.FlowDirection = this.FlowDirection;
                    m_AboutDialog.Owner = mainWindow;
                    SetAboutDialogLocation(mainWindow);
                    // The dialog follows the main window while it is open. ShowDialog blocks until
                    // the dialog closes, and the handler is removed then.
                    EventHandler followMainWindow = (sender, args) => { SetAboutDialogLocation((Window)sender); };
                    mainWindow.LocationChanged += followMainWindow;
                    m_AboutDialog.ShowDialog();

                    mainWindow.LocationChanged -= followMainWindow;
                }
                else
                {
                    // Closes and forgets any open dialog; with no dialog open this does nothing.
                    if (m_AboutDialog != null)
                    {
                        m_AboutDialog.Close();
                        m_AboutDialog = null;
                    }
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }
      
        private void SetAboutDialogLocation(Window mainWindow)
        {
            try
            {
                if (m_AboutDialog != null)
                {
                    // Adds this window's offset within the main window and the home panel's top
                    // margin. For example, a main window at Left 100, Top 50 with a zero offset
                    // and a top margin of 40 places the dialog at 100, 90.
                    Point location = this.TranslatePoint(new Point(0, 0), mainWindow);
                    double dialogLeft = mainWindow.Left + location.X;
                    double dialogTop = mainWindow.Top + location.Y + homePanel.Margin.Top;
                    m_AboutDialog.Left = dialogLeft;
                    m_AboutDialog.Top = dialogTop;
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }

        private void cmdAbout_Click(object sender, RoutedEventArgs e)
        {
            ShowAbout(true);
        }

        private string CopySoundWavFile()
        {
            try
            {
                // The resource is written out only once; later calls reuse the cached path.
                if (m_strOutputFileName.Length == 0)
                {
                    if (Properties.Resources.SoundTest.Length > 0)
                    {
                        byte[] audioBytes = new byte[Properties.Resources.SoundTest.Length];
                        if (audioBytes != null)
                        {
                            Properties.Resources.SoundTest.Read(audioBytes, 0, (int)Properties.Resources.SoundTest.Length);
                            string fileFolder = AppHelper.GetAppDataFolder();
                            // Written as SoundTest.wav in the app data folder, replacing any
                            // existing file of that name.
                            string fullPath = fileFolder + "\\SoundTest.wav";
                            System.IO.File.WriteAllBytes(fullPath, audioBytes);
                            m_strOutputFileName = fullPath;
                        }
                    }
                }
            }
            catch (Exception )
            {
                //ignore errors
            }
            // Errors are swallowed, so on failure this returns the empty string, which
            // PlaySoundTest treats as nothing to play.
            return m_strOutputFileName;
        }

        /// <summary>
        /// Failure and normal end both turn the toggle off and then stop playback and clear the
        /// source through PlaySoundTest.
        /// </summary>
        private void MediaElement_MediaFailed(object sender, EventArgs e)
        {
            cmdSoundTest.Value = false;
            PlaySoundTest();
        }

        private void MediaElement_MediaEnded(object sender, EventArgs e)
        {
            cmdSoundTest.Value = false;
            PlaySoundTest();
        }
    }
}
