/*
 * Shows text in a content panel whose size the caller passes to the constructor, with Text reading
 * and writing the text box directly.
 */
using System.Windows;

namespace AlriNo.Dialogs
{
    /// <summary>
    /// Interaction logic for ShortParagraphsDialog.xaml
    /// </summary>
    public partial class ShortParagraphsDialog
    {
        #region --- Constructor & property ---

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

        public string Text
        {
            get { return txtText.Text; }
            set { txtText.Text = value; }
        }

        public ShortParagraphsDialog(double width, double height)
        {
            InitializeComponent();
            // The size is set before the caller can assign Resolution, so the later scaling
            // applies on top of these values.
            pnlCont.Width = width;
            pnlCont.Height = height;
        }
        #endregion
    }
}
