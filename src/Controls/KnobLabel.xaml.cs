/*
 * Pairs a knob control (cmdKnob) with a text label (lblKnob) and presents them as one int-valued
 * control. Apart from Resolution and Text, every property reads or writes the knob directly, and
 * Text goes to the label. The knob's value changes are re-raised from this control. Resolution is
 * the only state kept here.
 */
using System.Windows.Controls;

namespace AlriNo.Controls
{
    public partial class KnobLabel : UserControl, IWavesControlInt
    {
        public event IntValueChangedDelegate ValueChanged;

        public KnobLabel()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// Applies a display scale to pnlCont only while the stored scale is still 1, so the first
        /// non-1 value sticks. Setting 1.5 scales the panel and a later 2 is ignored, while setting
        /// 1 leaves the gate open.
        /// </summary>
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
        public bool ShowValueLable
        {
            get
            {
                return cmdKnob.ShowValueLable;
            }
            set
            {
                cmdKnob.ShowValueLable = value;
            }
        }
        public double KnobWidth
        {
            get
            {
                return cmdKnob.Width;
            }
            set
            {
                cmdKnob.Width = value;
            }
        }
        public double KnobHeight
        {
            get
            {
                return cmdKnob.Height;
            }
            set
            {
                cmdKnob.Height = value;
            }
        }
        public int Value
        {
            get
            {
                return cmdKnob.Value;
            }
            set
            {
                cmdKnob.Value = value;
            }
        }
        public string Text
        {
            get
            {
                return lblKnob.Text;
            }
            // Turns the two-character sequence backslash-n into a real line break, so "Gain\nLeft"
            // shows on two lines. The getter returns the converted text, and value must not be
            // null since Replace is called on it.
            set
            {
                lblKnob.Text = value.Replace(@"\n", System.Environment.NewLine);
            }
        }
        public System.Collections.Generic.List<System.Windows.Media.Imaging.BitmapImage> ImagesList
        {
            get
            {
                return cmdKnob.ImagesList;
            }
            set
            {
                cmdKnob.ImagesList = value;
            }
        }
        public bool LoadPitchShiftImages
        {
            get
            {
                return cmdKnob.LoadPitchShiftImages;
            }
            set
            {
                cmdKnob.LoadPitchShiftImages = value;
            }
        }        
        public System.Windows.Media.ImageSource ImageSource
        {
            get
            {
                return cmdKnob.ImageSource;
            }
            set
            {
                cmdKnob.ImageSource = value;
            }
        }
        public System.Windows.Media.ImageSource ImageDisabled
        {
            get
            {
                return cmdKnob.ImageDisabled;
            }
            set
            {
                cmdKnob.ImageDisabled = value;
            }
        }
        public bool Disabled
        {
            get
            {
                return cmdKnob.Disabled;
            }
            set
            {
                cmdKnob.Disabled = value;
            }
        }
        
        /// <summary>
        /// Scale gate for Resolution; 1 means no scale has been applied yet.
        /// </summary>
        private double m_Resolution = 1;
                
        /// <summary>
        /// Re-raises the knob's change with this control as sender, so listeners see the KnobLabel
        /// rather than the inner knob. With no subscribers the change is dropped.
        /// </summary>
        private void cmdKnob_ValueChanged(IWavesControlInt sender, int value)
        {
            if (ValueChanged != null)
            {
                ValueChanged(this, value);
            }
        }
    }
}
