/*
 * A dialog window whose OK button sets DialogResult to true. A second command activates a packaged
 * app by its application user model ID and then reuses the OK path, so both ways out end with the
 * same result. Activation errors go to AppHelper.ErrorHandler instead.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Security.Cryptography;
using Microsoft.Win32;
using System.Windows.Interop;

namespace AlriNo.Dialogs
{
    /// <summary>
    /// Interaction logic for LaunchDODialog.xaml
    /// </summary>
    public partial class LaunchDODialog : Window
    {
        //***************************** CONSTRUCTOR ************************************
        public LaunchDODialog()
        {
            InitializeComponent();
        }

        //***************************** EVENTS *****************************************

        // Dialog Ok Clicked
        private void BtnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        // User wants to launch the UI directly
        private void cmdLaunchDoUI_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Win32Api.ApplicationActivationManager appActiveManager = new Win32Api.ApplicationActivationManager();
                // ActivateApplication requires an out argument for the process id, which is then
                // ignored.
                uint unusedpid;
                appActiveManager.ActivateApplication("TorritixInc.TorritixOptimizer_htrsf667h5kn2!App", null, Win32Api.ActivateOptions.None, out unusedpid);

                // The OK button's Click is raised only if activation did not throw, so a failed
                // launch leaves the dialog open.
                btnDialogOk.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
    }
}
