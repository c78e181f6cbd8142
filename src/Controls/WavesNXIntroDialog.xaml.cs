/*
 * Displays the WavesNX intro panel with an enable button and a demo-movie launcher, plus a
 * temporary message panel that can take its place. Clicks on the enable button are passed on
 * through EnableClick.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows;

namespace AlriNo.Controls
{
    public partial class WavesNXIntroDialog : UserControl, IWavesControl
    {
        public event EnableClickDelegate EnableClick;
        public delegate void EnableClickDelegate();

        public WavesNXIntroDialog()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Swaps to the message panel; Hidden keeps the content panel's layout space, and
        /// TempMsgHid swaps back.
        /// </summary>
        public void TempMsgShow(string text)
        {
            txtTemp.Text = text;
            pnlCont.Visibility = Visibility.Hidden;
            pnlTemp.Visibility = Visibility.Visible;
        }
        public void TempMsgHid()
        {
            pnlTemp.Visibility = Visibility.Hidden;
            pnlCont.Visibility = Visibility.Visible;
        }
        public void OpenDemoMovie()
        {
            try
            {
                string path = RegProperties.AppNXMovieUrl;
                if (!string.IsNullOrEmpty(path))
                {
                    // Strips any quotes from the configured path and wraps it in one pair, so a
                    // path with spaces reaches wmplayer as a single argument. If the program fails
                    // to start, the error goes to ErrorHandler.
                    Process.Start(new ProcessStartInfo("wmplayer", "\"" + path.Replace("\"", string.Empty) + "\""));
                }
            }
            catch (System.Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void cmdEnable_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Exceptions thrown by subscribers are caught and reported here.
                if (EnableClick != null)
                {
                    EnableClick();
                }
            }
            catch (System.Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        
        private double m_Resolution = 1;

        public double Resolution
        {
            get
            {
                return m_Resolution;
            }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                    AppHelper.SetResolution(pnlTemp, value, true);
                    // The button padding is scaled once, together with both panels: padding 10 at
                    // resolution 1.5 becomes 15.
                    cmdEnable.Padding = new System.Windows.Thickness(
                        cmdEnable.Padding.Left * m_Resolution, 
                        cmdEnable.Padding.Top * m_Resolution, 
                        cmdEnable.Padding.Right * m_Resolution, 
                        cmdEnable.Padding.Bottom * m_Resolution);
                }
            }
        }
    }
}
