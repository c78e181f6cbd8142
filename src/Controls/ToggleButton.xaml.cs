/*
 * A wrapper around an inner toggle control, cmdToggle, and a label, lblToggle. Value, the three
 * images and Disabled read and write straight through to cmdToggle, and Text goes to the label.
 * The constructor subscribes to the inner control's Click and ValueChanged and re-raises both,
 * with ValueChanged naming this wrapper as its sender so listeners see the outer control.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AlriNo.Controls
{
    public partial class ToggleButton : UserControl, IWavesControlBool, IWavesControl
    {
        #region Events Declaration


        public event BoolValueChangedDelegate ValueChanged;


        public event RoutedEventHandler Click;

        #endregion Events Declaration

        #region Members Declaration

        private double m_Resolution = 1;

        #endregion

        #region Properties Handlers

        public double Resolution
        {
            get
            {
                return m_Resolution;
            }
            set
            {
                // The panel is scaled once, by the first value other than 1; later assignments are
                // ignored.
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
                return cmdToggle.Value; ;
            }
            set
            {
                cmdToggle.Value = value;
            }
        }

        public string Text
        {
            get
            {
                return lblToggle.Text;
            }
            set
            {
                // The two-character sequence backslash-n, for example as typed in a XAML
                // attribute, becomes a real line break; a null value throws here.
                lblToggle.Text = value.Replace("\\n", Environment.NewLine); ;
            }
        }

        public ImageSource ImageOn
        {
            get { return cmdToggle.ImageOn; }
            set { cmdToggle.ImageOn = value; }
        }

        public ImageSource ImageOff
        {
            get { return cmdToggle.ImageOff; }
            set { cmdToggle.ImageOff = value; }
        }

        public ImageSource ImageDisabled
        {
            get { return cmdToggle.ImageDisabled; }
            set { cmdToggle.ImageDisabled = value; }
        }

        public bool Disabled
        {
            get
            {
                return cmdToggle.Disabled;
            }
            set
            {
                cmdToggle.Disabled = value;
            }
        }
        #endregion

        #region Constructor

        public ToggleButton()
        {
            InitializeComponent();

            cmdToggle.Click += new RoutedEventHandler(CmdToggle_Click);
            // Both inner events are re-raised through the handlers below, so subscribers attach to
            // this wrapper and not to cmdToggle.
            cmdToggle.ValueChanged += new BoolValueChangedDelegate(CmdToggle_ValueChanged);
        }

        private void CmdToggle_ValueChanged(IWavesControlBool sender, bool value)
        {
            if (ValueChanged != null)
            {
                // The sender is replaced with this wrapper and the boolean is passed on unchanged.
                ValueChanged(this, value);
            }
        }

        private void CmdToggle_Click(object sender, RoutedEventArgs e)
        {
            if (Click != null)
            {
                // Unlike ValueChanged, Click passes on the inner control's sender unchanged.
                Click(sender, e);
            }
        }

        #endregion

    }

}
