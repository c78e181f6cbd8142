/*
 * Wraps ten vertical band sliders and exposes them by the EQValue enum. Each enum name is looked
 * up as an element name, so the two must match. Callers read and set band values, disable all
 * bands at once, and subscribe to ValueChanged, which relays slider changes. Resolution scales the
 * panel once, like the other controls.
 */
using System.Windows;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for AudioEqualizer.xaml
    /// </summary>
    public partial class AudioEqualizer : IWavesControl
    {
        #region --- Value type ---

        /// <summary>
        /// Member names must equal the slider element names, because GetSliderVControl looks them
        /// up with ToString.
        /// </summary>
        public enum EQValue
        {
            EQ31,
            EQ63,
            EQ125,
            EQ250,
            EQ500,
            EQ1K,
            EQ2K,
            EQ4K,
            EQ8K,
            /// <summary>
            /// DisableAllSliders loops from EQ31 to EQ16K, so a new member outside that range would
            /// be skipped.
            /// </summary>
            EQ16K
        }
        #endregion

        #region --- SetEqValue ---

        /// <summary>
        /// Does nothing if no matching slider is found.
        /// </summary>
        public void SetEQValue(EQValue type, int value)
        {
            SliderVControl control = GetSliderVControl(type);
            if (control != null)
            {
                control.Value = value;
            }
        }
        #endregion

        #region --- GetEqValue ---

        public int GetEQValue(EQValue type)
        {
            // A missing slider returns 0, which looks the same as a band set to 0.
            int value = 0;
            SliderVControl control = GetSliderVControl(type);
            if (control != null)
            {
                value = control.Value;
            }
            return value;
        }
        #endregion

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

        public AudioEqualizer()
        {
            InitializeComponent();
        }

        public event IntValueChangedDelegate ValueChanged;

        private void OnMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        public void OnMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
        }

        public SliderVControl GetSliderVControl(EQValue type)
        {
            SliderVControl control = null;

            string sControlName = type.ToString();

            object controlObj = FindName(sControlName);
            // Only an element of exactly this type is returned. A missing name or a different type
            // gives null.
            if (controlObj != null && controlObj.GetType() == typeof(SliderVControl))
            {
                control = controlObj as SliderVControl;
            }

            return control;
        }



        public void DisableAllSliders(bool disable)
        {
            // The loop relies on the enum values being consecutive.
            for (EQValue type = EQValue.EQ31; type <= EQValue.EQ16K; type++)
            {
                SliderVControl control = GetSliderVControl(type);
                if (control != null)
                {
                    // The flag is inverted: true disables the slider.
                    control.Enable = !disable;
                }
            }
        }

        private void Control_ValueChanged(IWavesControlInt sender, int value)
        {
            // The event is relayed only if someone has subscribed. The original slider is passed
            // on as the sender.
            if (ValueChanged != null)
            {
                ValueChanged(sender, value);
            }
        }
        #endregion
    }
}
