using System;
using System.Net;
using System.Text;

namespace AlriNo
{
    /// <summary>
    /// One web page: LoadContent fetches it and SaveAsMHT writes what was fetched to a single-file
    /// web archive that the browser can open offline.
    /// </summary>
    public class WebsiteContent
    {
        #region Fields

        private string m_Url;
        private string m_Html = null;

        #endregion
        #region Ctor

        public WebsiteContent(string url)
        {
            m_Url = url;
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Fetches the page. An empty or unreachable address, or an error status from the server,
        /// gives false and leaves nothing loaded.
        /// </summary>
        public bool LoadContent()
        {
            m_Html = null;
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    m_Html = client.DownloadString(m_Url);
                }
            }
            catch (Exception)
            {
                //unreachable page
            }
            return m_Html != null;
        }

        /// <summary>
        /// Writes the loaded page as a MIME multipart/related archive with the page as its one
        /// part, base64 encoded. Content-Location keeps the page's address, so relative links in
        /// it still resolve against the site. Call it only after LoadContent returned true.
        /// </summary>
        public void SaveAsMHT(string path)
        {
            string boundary = "----=_NextPart_" + Guid.NewGuid().ToString("N");
            StringBuilder mht = new StringBuilder();
            mht.Append("MIME-Version: 1.0\r\n");
            mht.AppendFormat("Content-Type: multipart/related; type=\"text/html\"; boundary=\"{0}\"\r\n\r\n", boundary);
            mht.AppendFormat("--{0}\r\n", boundary);
            mht.Append("Content-Type: text/html; charset=\"utf-8\"\r\n");
            mht.Append("Content-Transfer-Encoding: base64\r\n");
            mht.AppendFormat("Content-Location: {0}\r\n\r\n", m_Url);
            mht.Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(m_Html), Base64FormattingOptions.InsertLineBreaks));
            mht.AppendFormat("\r\n\r\n--{0}--\r\n", boundary);
            System.IO.File.WriteAllText(path, mht.ToString(), Encoding.ASCII);
        }

        #endregion
    }
}
