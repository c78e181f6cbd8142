/*
 * Drives UserNotification against a local HttpListener dashboard on a free loopback port and reads
 * the result back from the static toast history. Each test first stores version 3 as the last seen
 * notification. Serve stores the dashboard URL and starts a background thread that answers the
 * updates JSON with a chosen version. A newer version must produce a toast and be stored. An equal
 * version or an unreachable dashboard must produce neither. Both registry hives and the Start-menu
 * shortcut are put back on Dispose.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Win32;
using Windows.UI.Notifications;
using Xunit;

namespace AlriNo.Tests
{
    /// <summary>
    /// UserNotification end to end: the dashboard is an HttpListener on 127.0.0.1 whose URL is
    /// stored encrypted in the registry, and shown toasts are read back from the toast history.
    /// </summary>
    [Collection("Engine")]
    public class UserNotificationTests : IDisposable
    {
        /// <summary>
        /// Toasts are read back from the history under this application id.
        /// </summary>
        private const string AppId = "TelteLix.MaxxAudio.AlriNo";
        private readonly HttpListener m_Dashboard = new HttpListener();
        private readonly string m_DashboardUrl = "http://127.0.0.1:" + FreePort() + "/dashboard";
        /// <summary>
        /// Field initializers run before the constructor body, so both hives are saved before
        /// version 3 is written and are restored on Dispose.
        /// </summary>
        private readonly SavedRegistryKey m_UserRegistry = new SavedRegistryKey(Registry.CurrentUser);
        private readonly SavedRegistryKey m_MachineRegistry = new SavedRegistryKey(Registry.LocalMachine);
        private readonly string m_Shortcut = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), "AlriNo.lnk");
        /// <summary>
        /// True only when this test created the shortcut, so Dispose deletes only a file it made.
        /// </summary>
        private readonly bool m_ShortcutMade;
        /// <summary>
        /// Incremented by the serving thread with Interlocked once a response is closed, and polled
        /// by the tests.
        /// </summary>
        private int m_Requests;

        public UserNotificationTests()
        {
            // HttpListener prefixes must end in a slash.
            m_Dashboard.Prefixes.Add(m_DashboardUrl + "/");
            m_Dashboard.Start();
            // The Start-menu shortcut is already installed, as after the first run: installing it
            // needs the Windows shell.
            m_ShortcutMade = !File.Exists(m_Shortcut);
            if (m_ShortcutMade) File.WriteAllText(m_Shortcut, "");
            // 3 is the baseline: Serve(4) offers a newer version and Serve(3) an equal one.
            RegProperties.UserNotificationVersion = 3;
        }

        public void Dispose()
        {
            // Closing the listener makes the serving thread's GetContext throw, which ends its
            // loop.
            m_Dashboard.Close();
            if (m_ShortcutMade) File.Delete(m_Shortcut);
            m_UserRegistry.Dispose();
            m_MachineRegistry.Dispose();
        }

        [Fact]
        public void NewerVersionIsShownAsToastAndStored()
        {
            // The history is static and keeps toasts from earlier tests, so only entries past this
            // count are new.
            int shown = ToastNotificationManager.History.GetHistory(AppId).Count;
            Serve(4);

            UserNotification.GetUserNotification();

            // WaitFor polls for up to about ten seconds, because the toast is shown off the
            // calling thread.
            Assert.True(WaitFor(() => ToastNotificationManager.History.GetHistory(AppId).Count > shown));
            string toast = ToastNotificationManager.History.GetHistory(AppId)[shown].Content.GetXml();
            Assert.Contains(">New driver<", toast);
            Assert.Contains(">Better sound<", toast);
            Assert.True(WaitFor(() => RegProperties.UserNotificationVersion == 4));
        }

        [Fact]
        public void EqualVersionIsNotShown()
        {
            int shown = ToastNotificationManager.History.GetHistory(AppId).Count;
            Serve(3);

            UserNotification.GetUserNotification();

            // A non-zero count means a full answer was sent; the extra second gives a toast that
            // should not appear time to show up.
            Assert.True(WaitFor(() => m_Requests > 0));
            Thread.Sleep(1000);
            Assert.Equal(shown, ToastNotificationManager.History.GetHistory(AppId).Count);
        }

        [Fact]
        public void UnreachableDashboardShowsNothing()
        {
            int shown = ToastNotificationManager.History.GetHistory(AppId).Count;
            // Nothing listens on a freshly released port, so the connection fails.
            RegProperties.AppPrimaryDashboardUrl = "http://127.0.0.1:" + FreePort();

            UserNotification.GetUserNotification();

            Thread.Sleep(1000);
            Assert.Equal(shown, ToastNotificationManager.History.GetHistory(AppId).Count);
            // A failed fetch leaves the stored version unchanged.
            Assert.Equal(3, RegProperties.UserNotificationVersion);
        }

        /// <summary>
        /// Stores the dashboard URL as the program does (encrypted with Encryption) and answers its
        /// TorritixUpdates.json with a notification of the given version.
        /// </summary>
        private void Serve(int version)
        {
            // The URL has no trailing slash, and the update file is expected under /dashboard/.
            RegProperties.AppPrimaryDashboardUrl = m_DashboardUrl;
            string json = "{\"Notification\":{\"Version\":" + version + ",\"Title\":\"New driver\",\"Text\":\"Better sound\","
                + "\"Action_Url\":\"http://127.0.0.1/\",\"Image_Url\":\"\",\"Button_Text\":\"Open\"}}";
            // A background thread, so it cannot keep the test process alive.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = m_Dashboard.GetContext();
                        if (context.Request.Url.AbsolutePath == "/dashboard/TorritixUpdates.json")
                        {
                            byte[] body = Encoding.UTF8.GetBytes(json);
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                        else context.Response.StatusCode = 404;
                        context.Response.Close();
                        Interlocked.Increment(ref m_Requests);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose an unused loopback port; the listener is stopped
        /// and only the number is kept.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool WaitFor(Func<bool> done)
        {
            // Checks every 50 ms for up to 200 tries, then returns the final state.
            for (int i = 0; i < 200 && !done(); i++) Thread.Sleep(50);
            return done();
        }
    }
}
