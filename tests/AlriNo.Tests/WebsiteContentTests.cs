/*
 * Tests that WebsiteContent fetches a page over HTTP and saves it as MHT, and that LoadContent
 * returns false when the URL cannot be reached. A one-shot local HttpListener plays the dashboard.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace AlriNo.Tests
{
    [Collection("Engine")]
    public class WebsiteContentTests : IDisposable
    {
        /// <summary>
        /// The local-machine copy of the program's key is put back on Dispose, after the test
        /// stores a dashboard URL through RegProperties.
        /// </summary>
        private readonly SavedRegistryKey m_Registry = new SavedRegistryKey(Registry.LocalMachine);
        private const string Page = "<html><body>dashboard</body></html>";

        public void Dispose()
        {
            m_Registry.Dispose();
        }

        [Fact]
        public void LoadContent_DashboardFromRegistry_SavesPageToCache()
        {
            // The trailing slash is needed for the HttpListener prefix and appears in the saved
            // Content-Location.
            string url = "http://127.0.0.1:" + FreePort() + "/dashboard/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Only one request is answered, which is all that LoadContent is expected to make.
            listener.BeginGetContext(result =>
            {
                HttpListenerContext context = listener.EndGetContext(result);
                byte[] body = Encoding.UTF8.GetBytes(Page);
                context.Response.ContentType = "text/html; charset=utf-8";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }, null);
            string cache = Path.GetTempFileName();
            try
            {
                // The URL goes through the registry and is read back, as the program would read
                // it.
                RegProperties.AppPrimaryDashboardUrl = url;
                WebsiteContent content = new WebsiteContent(RegProperties.AppPrimaryDashboardUrl);

                Assert.True(content.LoadContent());
                content.SaveAsMHT(cache);

                // Line breaks are removed so that a base64 body wrapped across lines still matches
                // as one string.
                string saved = File.ReadAllText(cache).Replace("\r\n", "");
                Assert.Contains("Content-Location: " + url, saved);
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes(Page)), saved);
            }
            finally
            {
                listener.Close();
                File.Delete(cache);
            }
        }

        [Fact]
        public void LoadContent_UnreachableUrl_ReturnsFalse()
        {
            // Nothing listens on the released port, so loading fails without any server being set
            // up.
            Assert.False(new WebsiteContent("http://127.0.0.1:" + FreePort() + "/").LoadContent());
        }

        private static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
