/*
 * Image button wrapped in a user control: it swaps between a normal, a pressed and a disabled
 * image, shows an optional text, and re-raises the inner button's click as its own Click event
 * with itself as sender. The image and text elements are captured in their Initialized handlers,
 * so Text, TextAlignment and image values set before then are kept in fields and applied when
 * those elements appear. Disabled drives the inner button's IsEnabled, and SetDisabled then picks
 * the image, the cursor and the text colour for that state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for ButtonControl.xaml
    /// </summary>
    public partial class ButtonControl : UserControl, IWavesControl
    {
        public event RoutedEventHandler Click;

        /// <summary>
        /// These two are set by the Initialized handlers and stay null until the template elements
        /// are created, so the setters and SetDisabled check for null before using them.
        /// </summary>
        private Image m_ImageCommand = null;
        private TextBlock m_TextCommand = null;
        private double m_Resolution = 1.0;
        private ImageSource m_ImageNormal = null;
        private ImageSource m_ImageDown = null;
        private ImageSource m_ImageDisabled = null;
        private TextAlignment m_TextAlignment = TextAlignment.Left;
        
        private string m_Text = null;

        #region IWavesControl

        /// <summary>
        /// Takes effect only while the field is still 1. The first other value scales pnlCont
        /// through AppHelper and later assignments are ignored, e.g. setting 1.5 then 2 leaves 1.5.
        /// </summary>
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        #endregion


        #region Properies

        public ImageSource ImageNormal
        {
            get { return m_ImageNormal; }
            set
            {
                m_ImageNormal = value;

                // While the button is disabled the new normal image is only stored. SetDisabled
                // shows it once the button is enabled again.
                if (cmdButton.IsEnabled)
                {
                    SetImage(m_ImageNormal);
                }
            }
        }

        /// <summary>
        /// Read only on mouse down. SetImage skips null, so without a pressed image the current
        /// image stays while the button is held.
        /// </summary>
        public ImageSource ImageDown
        {
            get { return m_ImageDown; }
            set { m_ImageDown = value; }
        }

        /// <summary>
        /// Shown by SetDisabled when the button is disabled. Assigning it does not redraw, so set
        /// it before Disabled or before the image element is initialized.
        /// </summary>
        public ImageSource ImageDisabled
        {
            get { return m_ImageDisabled; }
            set { m_ImageDisabled = value; }
        }

        public string Text
        {
            get { return m_Text; }
            set
            {
                m_Text = value;
                if (m_TextCommand != null)
                {
                    m_TextCommand.Text = m_Text;
                }
            }
        }

        public TextAlignment TextAlignment
        {
            get { return m_TextAlignment; }
            set
            {
                m_TextAlignment = value;
                if (m_TextCommand != null)
                {
                    m_TextCommand.TextAlignment = m_TextAlignment;
                }
            }
        }
        
        public bool Disabled
        {
            // Disabled is the inverse of the inner button's IsEnabled, so it needs no field of its
            // own.
            get { return !cmdButton.IsEnabled; }
            set
            {
                cmdButton.IsEnabled = !value;
                SetDisabled();
            }
        }

        #endregion

        public ButtonControl()
        {
            InitializeComponent();

            cmdButton.Width = Width;
            cmdButton.Height = Height;
        }


        /// <summary>
        /// Applies the visual state for the current IsEnabled: the image, the cursor and the text
        /// brush. Errors go to AppHelper.ErrorHandler instead of propagating out of the Disabled
        /// setter.
        /// </summary>
        private void SetDisabled()
        {
            try
            {
                if (cmdButton.IsEnabled && m_ImageNormal != null)
                {
                    SetImage(m_ImageNormal);
                }
                else if (m_ImageDisabled != null)
                {
                    SetImage(m_ImageDisabled);
                }

                if (cmdButton.IsEnabled)
                {
                    cmdButton.Cursor = Cursors.Hand;
                    if (m_TextCommand != null)
                    {
                        // Re-enabling puts the control's own Foreground back over the disabled
                        // brush.
                        m_TextCommand.Foreground = Foreground;
                    }
                }
                else
                {
                    cmdButton.Cursor = Cursors.Arrow;
                    if (m_TextCommand != null)
                    {
                        object resource = null;

                        // FindResource throws when the key is not found in the element tree or the
                        // application resources. The empty catch leaves resource null, so the text
                        // keeps its current brush.
                        try
                        {
                            resource = FindResource("Disable_TextColor");
                        }
                        catch { }

                        if (resource != null)
                        {
                            m_TextCommand.Foreground = resource as Brush;
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                AppHelper.ErrorHandler(exc, true);
            }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        /// <summary>
        /// A null image and an image element that does not exist yet are both ignored, and the
        /// current picture stays.
        /// </summary>
        private void SetImage(ImageSource image)
        {
            if (image != null)
            {
                if (m_ImageCommand != null)
                {
                    m_ImageCommand.Source = image;
                }
            }
        }

        private void cmdButton_Click(object sender, RoutedEventArgs e)
        {
            // Raised with this control as sender, so handlers see the ButtonControl rather than
            // the inner button.
            if (Click != null)
                Click(this, e);
        }

        /// <summary>
        /// A press on a disabled button changes nothing. On an enabled one, mouse up restores
        /// ImageNormal.
        /// </summary>
        private void cmdButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (cmdButton.IsEnabled)
            {
                SetImage(m_ImageDown);
            }
        }

        private void cmdButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (cmdButton.IsEnabled)
            {
                SetImage(m_ImageNormal);
            }
        }


        private void cmdImg_Initialized(object sender, EventArgs e)
        {
            m_ImageCommand = sender as Image;
            // The self-assignment runs the Disabled setter, which applies the image, cursor and
            // text colour now that the image element exists.
            Disabled = Disabled;
        }

        private void txtButton_Initialized(object sender, EventArgs e)
        {
            m_TextCommand = sender as TextBlock;
            // Text assigned before this element existed was kept in m_Text and is copied here.
            // Alignment is applied unconditionally because its field has a default.
            if (!string.IsNullOrEmpty(m_Text))
            {
                m_TextCommand.Text = m_Text;
            }
            m_TextCommand.TextAlignment = m_TextAlignment;
        }
    }
}
