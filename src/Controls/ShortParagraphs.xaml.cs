/*
 * Shows a short text block that can be expanded into a ShortParagraphsDialog placed just below the
 * control. The dialog is created on the first expand and kept, and a collapse only hides it. The
 * static m_LatsExpended makes expanding one instance collapse the one expanded before it. While
 * expanded, the dialog follows the main window through LocationChanged, and the close button's
 * visibility serves as the expanded state.
 */
using AlriNo.Dialogs;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for ShortParagraphs.xaml
    /// </summary>
    public partial class ShortParagraphs : UserControl, IWavesControl
    {
        /// <summary>
        /// Shared by all instances: the one expanded most recently, which is collapsed when another
        /// expands.
        /// </summary>
        private static ShortParagraphs m_LatsExpended = null;

        private ShortParagraphsDialog m_Dialog = null;
        /// <summary>
        /// Taken in the constructor from the XAML sizes of pnlCont and txtText and passed to the
        /// dialog when it is created.
        /// </summary>
        private Size m_DialogSize;

        private double m_Resolution = 1;
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // Only the first change away from 1 is applied; the dialog receives the value only
                // when it is created.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value);
                }
            }
        }

        public string Title
        {
            get { return txtTitle.Text; }
            set { txtTitle.Text = value; }
        }

        public string Text
        {
            get { return txtText.Text; }
            set { txtText.Text = value; }
        }

        public bool IsExpended
        {
            // There is no separate flag: the close button is visible exactly while the control is
            // expanded.
            get { return cmdClose.Visibility == Visibility.Visible; }
            set
            {
                if (value)
                    ShowExpend(true);
                else
                    ShowExpend(false);
            }
        }

        public ShortParagraphs()
        {
            InitializeComponent();
            m_DialogSize = new Size(pnlCont.Width, txtText.Height);
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The control starts collapsed, whatever visibility the close button has in XAML.
            cmdClose.Visibility = Visibility.Hidden;
        }

        private void cmdExpend_Click(object sender, RoutedEventArgs e)
        {
            if (IsExpended)
                ShowExpend(false);
            else
                ShowExpend(true);
        }

        private void cmdClose_Click(object sender, RoutedEventArgs e)
        {
            ShowExpend(false);
        }

        private void ShowExpend(bool show)
        {
            try
            {
                if (show)
                {
                    if (m_LatsExpended != null && m_LatsExpended != this)
                        m_LatsExpended.ShowExpend(false);

                    Window mainWindow = Application.Current.MainWindow;

                    // The dialog is built once, and Text, FlowDirection and Resolution are copied
                    // only here, so later changes to Text do not reach a dialog that already
                    // exists.
                    if (m_Dialog == null)
                    {
                        m_Dialog = new ShortParagraphsDialog(m_DialogSize.Width, m_DialogSize.Height);
                        m_Dialog.Resolution = m_Resolution;
                        m_Dialog.FlowDirection = FlowDirection;
                        m_Dialog.Text = txtText.Text;
                        m_Dialog.Owner = mainWindow;
                    }

                    // The dialog is positioned before Show, so it opens in place under the
                    // control.
                    SetDialogLocation(mainWindow);

                    m_Dialog.Show();

                    // The handlers are removed before they are attached, so each expand leaves
                    // one repositioning call on the main window.
                    mainWindow.LocationChanged -= MainWindow_LocationChanged;
                    mainWindow.LocationChanged += MainWindow_LocationChanged;

                    mainWindow.StateChanged -= MainWindow_StateChanged;
                    mainWindow.StateChanged += MainWindow_StateChanged;

                    cmdClose.Visibility = Visibility.Visible;
                    m_LatsExpended = this;
                }
                else
                {
                    // Collapsing hides the dialog rather than closing it, so the next expand
                    // reuses it.
                    if (m_Dialog != null)
                        m_Dialog.Hide();
                    cmdClose.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }

        private void MainWindow_LocationChanged(object sender, EventArgs args)
        {
            SetDialogLocation((Window)sender);
        }

        private void MainWindow_StateChanged(object sender, EventArgs args)
        {
        }

        private void SetDialogLocation(Window mainWindow)
        {
            try
            {
                if (m_Dialog != null)
                {
                    // The control's origin in main-window coordinates plus the window's Left and
                    // Top gives a screen position, and adding ActualHeight places the dialog below
                    // the control. Example: window at 100,50 and control at 300,40 with height 30
                    // gives 400,120; in right-to-left flow, a width of 200 moves left to 200.
                    System.Windows.Point p = this.TranslatePoint(new System.Windows.Point(), mainWindow);
                    double dodgeWidth = FlowDirection == System.Windows.FlowDirection.RightToLeft ? this.ActualWidth : 0;
                    double left = mainWindow.Left + p.X - dodgeWidth;
                    double top = mainWindow.Top + p.Y + this.ActualHeight;

                    m_Dialog.Left = left;
                    m_Dialog.Top = top;
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }
    }
}
