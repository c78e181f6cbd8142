/*
 * Shows a modal message with an OK button. The window can be dragged by clicking on it, and
 * Resolution scales it once before it is shown.
 */
using System.Windows;

namespace AlriNo.Dialogs
{
    /// <summary>
    /// Interaction logic for InfoDialog.xaml
    /// </summary>
    public partial class InfoDialog
    {
        #region --- Constructor & property ---

        private double m_Resolution = 1;
        public double Resolution
        {
            get => m_Resolution;
            set
            {
                //init default resolution
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    //set dialog fonts and contorls scale
                    AppHelper.SetResolution(pnlCont, value);
                }
            }
        }

        public InfoDialog(string info)
        {
            InitializeComponent();
            // The text is set as Content, so it is shown as given, without a format string.
            lblInfo.Content = info;
        }
        #endregion

        #region --- Events ---

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog, which then returns
            // true.
            DialogResult = true;
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove has to be called while the left button is held down, which is why it runs
            // in this handler.
            DragMove();
        }
        #endregion
    }
}
