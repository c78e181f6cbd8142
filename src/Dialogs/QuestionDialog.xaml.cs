/*
 * Shows a yes/no style question and returns true from ShowDialog when the OK button is clicked.
 * The window can be dragged by clicking on it, and Resolution scales it once.
 */
using System;

namespace AlriNo.Dialogs
{
    /// <summary>
    /// Interaction logic for QuestionDialog.xaml
    /// </summary>
    public partial class QuestionDialog
    {
        #region --- Constructor & Property ---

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

        public QuestionDialog(string question)
        {
            InitializeComponent();
            lblQuestion.Content = question;
        }
        #endregion

        #region --- Events ---

        private void btnDialogOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Only this path sets true. Closing the window any other way leaves the result false
            // or null.
            DialogResult = true;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs during a left-button press, as DragMove requires.
            DragMove();
        }
        #endregion
    }
}
