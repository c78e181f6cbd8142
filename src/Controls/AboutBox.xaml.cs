/*
 * Shows the app version and a clickable web address, and reports a close click to whoever hosts
 * the control. The host sets Resolution once to scale the panels, and that also picks which logo
 * size to show. Every handler sends its exceptions to AppHelper.ErrorHandler instead of letting
 * them escape.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for AboutBox.xaml
    /// </summary>
    public partial class AboutBox : IWavesControl
    {
        #region --- Constructor & property ---

        /// <summary>
        /// A value of 1 means no scale has been applied yet, so the setter below accepts only the
        /// first value other than 1.
        /// </summary>
        private double m_Resolution = 1;
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                //init default resolution
                if (m_Resolution == 1)
                {
                    // Once this is set to something other than 1, later assignments are ignored.
                    // For example, 0.8 followed by 1.2 keeps 0.8, while 1 followed by 0.8 applies
                    // both.
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value);
                    AppHelper.SetResolution(pnlAbout, value, false);
                    AppHelper.SetResolution(scrollViewer, value, false);
                    // A scale below 0.6, such as 0.5, shows the smaller logo and hides the larger
                    // one. A scale of 0.6 or more leaves the layout's default logo choice as it
                    // is.
                    if (m_Resolution < 0.6)
                    {
                        //change to small logo
                        WavesLogo.Visibility = Visibility.Visible;
                        WavesLogo200.Visibility = Visibility.Hidden;
                    }
                }
            }
        }

        public AboutBox()
        {
            try
            {
                // If InitializeComponent fails, the version label is not filled and the error goes
                // to the shared handler.
                InitializeComponent();
                //show version
                var ver = typeof(App).GetTypeInfo().Assembly.GetName().Version;
                // The version comes from the assembly that contains App, not from the assembly
                // calling this code.
                lblVersion.Text = $"Version {ver}";
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }
        #endregion

        #region --- Close event ---

        public delegate void CloseClickDelegate();

        /// <summary>
        /// Raised only when the close button is clicked. The control does not hide itself, so the
        /// subscriber must do that.
        /// </summary>
        public event CloseClickDelegate CloseClick;

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no subscriber the click does nothing. Exceptions thrown by subscribers are
                // caught below.
                if (CloseClick != null)
                {
                    CloseClick();
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        #endregion

        #region --- MaxxAudio control click ---

        private void cmdWeb_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The address is whatever text the web element currently shows, and Process.Start
                // opens it.
                string address = cmdWeb.Text;
                if (!string.IsNullOrEmpty(address))
                {
                    Process.Start(address);
                    // Marking the event handled stops it from bubbling to parent elements. This
                    // happens only when something was launched, so empty text lets the click pass
                    // on.
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        #endregion
    }
}
