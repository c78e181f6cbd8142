/*
 * A two-state image button. Value holds the state, and SetImageByValue paints cmdBackground with
 * ImageOn, ImageOff or, when Disabled, ImageDisabled, and also enables or disables cmdButton and
 * sets its cursor. A click flips the state, repaints, raises ValueChanged and then Click. Setting
 * Value or Disabled repaints but raises no event, while the image properties only store their
 * value until the next repaint. Text is kept in a field and copied into the text block once
 * txtButton_Initialized has captured it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    public partial class ToggleControl : UserControl, IWavesControlBool, IWavesControl
    {
        #region Events Declaration

        public event BoolValueChangedDelegate ValueChanged;

        public event RoutedEventHandler Click;

        #endregion Events Declaration

        #region Members Declaration

        private Image m_ImageCommand;
        private TextBlock m_TextCommand;
        private ImageSource m_ImageOn;
        private ImageSource m_ImageOff;
        private ImageSource m_ImageDisabled;
        private bool m_Value;
        private double m_Resolution = 1;
        private bool m_ValueTick;
        private bool m_IsDisabled;
        private String m_Text;

        #endregion Members Declaration

        #region Properties Handlers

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
                }
            }
        }

        public bool Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // A value set in code repaints the button but does not raise ValueChanged; only
                // clicks raise it.
                m_Value = m_ValueTick = value;
                SetImageByValue(m_Value);
            }
        }


        public ImageSource ImageOn
        {
            get { return m_ImageOn; }
            // The image setters do not repaint, so a new image shows only after Value or Disabled
            // is next set or the button is clicked.
            set { m_ImageOn = value; }
        }

        public ImageSource ImageOff
        {
            get { return m_ImageOff; }
            set { m_ImageOff = value; }
        }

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
                // Before txtButton_Initialized has run, the text is only stored; that handler
                // copies it in later.
                if (m_TextCommand != null)
                {
                    m_TextCommand.Text = m_Text;
                }
            }
        }

        public bool Disabled
        {
            get
            {
                return m_IsDisabled;
            }
            set
            {
                m_IsDisabled = value;
                // The repaint uses the current state, so re-enabling the button restores its On or
                // Off image.
                SetImageByValue(m_Value);
            }
        }

        #endregion

        #region Constructor

        public ToggleControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Private Methods
        private void SetImageByValue(bool value)
        {
            try
            {
                var dispatcher = this.Dispatcher;

                // Off the UI thread, Invoke runs the same call synchronously on the dispatcher,
                // where CheckAccess then passes and the UI is updated.
                if (dispatcher.CheckAccess())
                {
                    if (m_IsDisabled)
                    {
                        // A disabled button takes no clicks, so the state cannot flip while
                        // Disabled is true.
                        cmdButton.IsEnabled = false;
                        cmdButton.Cursor = Cursors.Arrow;
                        SetImage(m_ImageDisabled);
                    }
                    else
                    {
                        if (value)
                        {
                            SetImage(m_ImageOn);
                        }
                        else
                        {
                            SetImage(m_ImageOff);
                        }
                        // The hand cursor and enabled state are restored here, which undoes the
                        // disabled branch.
                        cmdButton.Cursor = Cursors.Hand;
                        cmdButton.IsEnabled = true;
                    }
                }
                else
                {
                    dispatcher.Invoke(() =>
                    {
                        SetImageByValue(value);
                    }, DispatcherPriority.Normal);
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void SetImage(ImageSource image)
        {
            // The image is painted on cmdBackground; the Image captured in cmdImg_Initialized is
            // not written here.
            cmdBackground.ImageSource = image;
        }

        private void cmdButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The state flips and repaints before any listener runs, and ValueChanged fires
                // before Click, so Click handlers read the new Value.
                m_Value = !m_Value;
                SetImageByValue(m_Value);
                OnValueChanged(m_Value);
                if (Click != null)
                {
                    Click(sender, e);
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void OnValueChanged(bool value)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, value);
            }
        }
        #endregion

        #region Control Events Handlers

        private void cmdImg_Initialized(object sender, EventArgs e)
        {
            try
            {
                m_ImageCommand = sender as Image;
                // Assigning Value to itself runs SetImageByValue, so the button gets its first
                // image at this point.
                Value = m_Value;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void txtButton_Initialized(object sender, EventArgs e)
        {
            try
            {
                m_TextCommand = sender as TextBlock;
                // A null or empty stored text leaves the block's own text as it is.
                if (!String.IsNullOrEmpty(m_Text))
                {
                    m_TextCommand.Text = m_Text;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        #endregion
    }

}
