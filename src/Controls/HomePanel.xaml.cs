/*
 * Home screen with collapsible sections and an embedded web browser that shows a dashboard page.
 * After the first render, two background threads race. One navigates to a local file: the cached
 * MHT in the app-data folder, else the bundled HTML, else the bundled MHT. The other downloads the
 * primary dashboard URL, falls back to the secondary, navigates to it and saves it as the cache,
 * while m_NavigateLock and m_OnlineNavigated keep the local load from replacing an online page.
 * Each loaded document gets a handler that suppresses the browser's context menu, and hiding the
 * panel hides the browser and collapses every section.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

using mshtml;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for HomePanel.xaml
    /// </summary>
    public partial class HomePanel : UserControl, IMovePanel
    {
        public event GotoHomeDelegate GotoHome;

        private double m_Resolution = 1.0;
        private bool m_IsShow = true;

        /// <summary>
        /// These are file and folder names. The constructor turns the three file names into full
        /// paths.
        /// </summary>
        private string m_LocalWebFolder = "Web";
        private string m_LocalDashboard = "LocalDashboard.mht";
        private string m_LocalDashboardHtml = "LocalDashboard.html";
        private string m_CacheDashboard = "CacheDashboard.mht";
        /// <summary>
        /// Guards m_OnlineNavigated between the two loader threads. StartLocalBrowser holds the
        /// lock across both its check and its navigation.
        /// </summary>
        private readonly object m_NavigateLock = new object();
        private bool m_OnlineNavigated = false;

        #region Property

        Thickness IMovePanel.Margin
        {
            get { return this.Margin; }
            set { this.Margin = value; }
        }

        /// <summary>
        /// Setting false hides the browser and collapses all four sections. Setting true only shows
        /// the browser again.
        /// </summary>
        public bool IsShow
        {
            get { return m_IsShow; }
            set
            {
                m_IsShow = value;
                ShowBrowser(m_IsShow);
            }
        }

        /// <summary>
        /// Only the first assignment away from 1 is applied, and later ones are ignored.
        /// </summary>
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        #endregion
        #region Ctor

        public HomePanel()
        {
            try
            {
                InitializeComponent();

                // Local pages are looked up, whatever the working directory, under the
                // executable's folder.
                string appfolder = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\" + m_LocalWebFolder;
                // The app-data folder is created here so that SaveAsMHT later has a folder for the
                // cache file.
                string userfolder = AppHelper.GetAppDataFolder();
                
                if (!System.IO.Directory.Exists(userfolder))
                {
                    System.IO.Directory.CreateDirectory(userfolder);
                }

                m_LocalDashboard = appfolder + "\\" + m_LocalDashboard;
                m_LocalDashboardHtml = appfolder + "\\" + m_LocalDashboardHtml;
                m_CacheDashboard = userfolder + "\\" + m_CacheDashboard;

                // Subscribed once. The handler attaches the context-menu hook to each document
                // that finishes loading.
                wbBrowser.LoadCompleted += WbBrowser_LoadCompleted;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
       }

        #endregion

        #region Public Methods

        /// <summary>
        /// Expands or collapses the section for a menu command. Waves NX goes to whichever of
        /// spDimension and spWavesNX UserControl_Loaded made visible, and commands not listed are
        /// ignored.
        /// </summary>
        public void ExpendedShortParagraph(MenuControl.MenuCommand command, bool expend)
        {
            switch (command)
            {
                case MenuControl.MenuCommand.MenuAudio:
                    spAudio.IsExpended = expend;
                    break;

                case MenuControl.MenuCommand.MenuWavesNX:
                    if (spDimension.Visibility == Visibility.Visible)
                    {
                        spDimension.IsExpended = expend;
                    }
                    else
                    {
                        spWavesNX.IsExpended = expend;
                    }
                    break;

                case MenuControl.MenuCommand.MenuVoice:
                    spVoice.IsExpended = expend;
                    break;
            }
        }

        #endregion

        private void ShowBrowser(bool visible)
        {
            if (visible)
            {
                wbBrowser.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the browser's layout space, so showing it again does not reflow the
                // panel.
                wbBrowser.Visibility = Visibility.Hidden;
                spAudio.IsExpended = false;
                spWavesNX.IsExpended = false;
                spDimension.IsExpended = false;
                spVoice.IsExpended = false;
            }
        }

        /// <summary>
        /// Returning false from the oncontextmenu handler cancels the event, so right-clicking the
        /// page shows no menu.
        /// </summary>
        private bool Document_oncontextmenu(IHTMLEventObj pEvtObj)
        {
            return false;
        }

        /// <summary>
        /// Each loaded page gets its own document, so the context-menu handler is attached to it
        /// on every load, by the event interface's GUID and oncontextmenu's DispId, 1023.
        /// </summary>
        private void WbBrowser_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            try
            {
                System.Runtime.InteropServices.ComEventsHelper.Combine(wbBrowser.Document, typeof(HTMLDocumentEvents2).GUID, 1023,
                    new HTMLDocumentEvents2_oncontextmenuEventHandler(Document_oncontextmenu));
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        #region Browser Operation

        private void StartLocalBrowser()
        {
            try
            {
                // The file lookup runs outside the lock. Only the flag check and the navigation
                // are serialized with StartBrowser.
                string source = GetLocalBrowserSource();
                lock (m_NavigateLock)
                {
                    // An empty source means none of the three files exists, and nothing is shown
                    // until the online load succeeds.
                    if (!string.IsNullOrEmpty(source) && !m_OnlineNavigated)
                    {
                        BrowserNavigate(source);
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Runs on a worker thread. The secondary URL is tried only when the primary's content
        /// fails to load, and if both fail, the local page, if any, stays.
        /// </summary>
        private void StartBrowser()
        {
            try
            {
                string source = RegProperties.AppPrimaryDashboardUrl;
                WebsiteContent content = new WebsiteContent(source);

                bool htmlLoaded = content.LoadContent();
                if (!htmlLoaded)
                {
                    source = RegProperties.AppSecondaryDashboardUrl;
                    content = new WebsiteContent(source);

                    htmlLoaded = content.LoadContent();
                }

                if (htmlLoaded)
                {
                    // The flag is set before navigating, so a local load that has not yet taken
                    // the lock sees it and skips. If the local page navigated first, this
                    // navigation replaces it. The saved MHT is the first file
                    // GetLocalBrowserSource looks for, so the next start shows this page while the
                    // online load runs.
                    lock (m_NavigateLock) m_OnlineNavigated = true;
                    BrowserNavigate(source);

                    //save the cache
                    content.SaveAsMHT(m_CacheDashboard);
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Called from both worker threads. Invoke blocks the caller until the navigation has been
        /// started on the UI thread, and failures such as a malformed source go to ErrorHandler.
        /// </summary>
        private void BrowserNavigate(string source)
        {
            try
            {
                Dispatcher dispatcher = Dispatcher;
                if (dispatcher.CheckAccess())
                {
                    // Collapses doubled backslashes left by path joining, e.g.
                    // C:\Data\\CacheDashboard.mht becomes C:\Data\CacheDashboard.mht. Forward
                    // slashes in URLs are untouched.
                    source = source.Replace("\\\\", "\\");
                    wbBrowser.Navigate(new Uri(source));
                }
                else
                {
                    dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        BrowserNavigate(source);
                    }));
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        #endregion

        /// <summary>
        /// Looks first for the cache from the last successful online load, then the bundled HTML,
        /// then the bundled MHT. Returns an empty string when none of them exists.
        /// </summary>
        private string GetLocalBrowserSource()
        {
            string source = "";

            if (System.IO.File.Exists(m_CacheDashboard))
            {
                source = m_CacheDashboard;
            }
            else if (System.IO.File.Exists(m_LocalDashboardHtml))
            {
                source = m_LocalDashboardHtml;
            }
            else if (System.IO.File.Exists(m_LocalDashboard))
            {
                source = m_LocalDashboard;
            }

            return source;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The value comes back as a double. Zero shows the Waves NX section; any other
                // value shows the dimension section.
                if ((int)APIConnector.GetValue(APIValueType.NXDimensionState) == 0)
                {
                    spDimension.Visibility = Visibility.Collapsed;
                    spWavesNX.Visibility = Visibility.Visible;
                }
                else
                {
                    spDimension.Visibility = Visibility.Visible;
                    spWavesNX.Visibility = Visibility.Collapsed;
                }

                // Reads the default of IsInDesignMode, so inside the designer no page load is
                // scheduled.
                bool isInDesignMode =
                    (bool) DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof (DependencyObject)).DefaultValue;
                if (!isInDesignMode)
                {
                    // The loads are deferred to the hosting window's first ContentRendered, so the
                    // panel is drawn before any page work begins. With no PresentationSource,
                    // nothing is loaded.
                    PresentationSource source = PresentationSource.FromVisual(sender as Visual);
                    if (source != null)
                    {
                        source.ContentRendered += UserControl_ContentRendered;
                        processingBar.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Unsubscribes first, so the page is loaded only on the first render. The local and online
        /// loads run on two separate threads. Once the online one navigates, no slow local load can
        /// replace the online page.
        /// </summary>
        private void UserControl_ContentRendered(object sender, EventArgs e)
        {
            try
            {
                (sender as PresentationSource).ContentRendered -= UserControl_ContentRendered;

                // Background threads do not keep the process alive if the app exits while a
                // download is still pending.
                System.Threading.Thread workThread = new System.Threading.Thread(new System.Threading.ThreadStart(StartLocalBrowser));
                workThread.IsBackground = true;
                workThread.Start();

                System.Threading.Thread workThread2 = new System.Threading.Thread(new System.Threading.ThreadStart(StartBrowser));
                workThread2.IsBackground = true;
                workThread2.Start();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
    }
}
