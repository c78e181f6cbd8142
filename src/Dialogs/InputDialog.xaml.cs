/*
 * Asks a question and collects one line of text. The caller reads Answer after ShowDialog returns
 * true. Resolution scales the panel once and also scales the answer box's width limits.
 */
using System;

namespace AlriNo.Dialogs
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog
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
                    //fix answer textbox
                    txtAnswer.MinWidth *= m_Resolution;
                    // The width limits are multiplied by the scale. For example, a MinWidth of 200
                    // at a scale of 1.5 becomes 300. This runs only on the first accepted scale,
                    // so the limits are never scaled twice.
                    txtAnswer.MaxWidth *= m_Resolution;
                }
            }
        }

        public InputDialog(string question, string defaultAnswer = "")
        {
            InitializeComponent();
            lblQuestion.Content = question;
            txtAnswer.Text = defaultAnswer;
        }
        #endregion

        #region --- Events ---

        private void btnDialogOk_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // The default answer is selected and focused once the window is drawn, so typing
            // replaces it.
            txtAnswer.SelectAll();
            txtAnswer.Focus();
        }

        public string Answer
        {
            // Reads the box live, so the value holds even if the dialog was cancelled.
            get { return txtAnswer.Text; }
        }

        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }
        #endregion
    }
}
