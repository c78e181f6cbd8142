using System.Windows;

namespace AlriNo.Dialogs
{
    /// <summary>
    /// Interaction logic for AboutBoxDialog.xaml
    /// </summary>
    public partial class AboutBoxDialog : Window
    {
        #region --- Constructor & property ---

        /// <summary>
        /// Resolution is applied once only. Further sets are ignored once the value is no longer 1.
        /// The hosted about box is scaled with the content grid.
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
                    m_Resolution = value;
                    //set dialog fonts and contorls scale
                    AppHelper.SetResolution(pnlCont, value);
                }
            }
        }

        /// <summary>
        /// The width and height are fixed on the content grid, not on the window. The window then
        /// sizes itself to them through SizeToContent.
        /// </summary>
        public AboutBoxDialog(double width, double height)
        {
            InitializeComponent();
            pnlCont.Width = width;
            pnlCont.Height = height;
        }
        #endregion

        #region --- Events ---

        private void aboutBox_CloseClick()
        {
            // The about box's close button ends the dialog, so ShowDialog returns.
            Close();
        }
        #endregion
    }
}
