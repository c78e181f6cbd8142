/*
 * A two-state image button for the upmix option. A left press shows a pushed image, and the
 * release flips the value, redraws the background image and text style, and raises Click at once.
 * ValueChanged is not raised by the click itself. A 10 ms dispatcher timer compares the value with
 * a shadow copy and raises the event on its next tick, so clicks report a change while assignments
 * to Value, which update both copies, stay silent. Disabled overrides the value when the image,
 * style and cursor are chosen. The timer runs from construction until Unloaded, and the Loaded
 * handler starts it again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for WavesNXUpmix.xaml
    /// </summary>
    public partial class WavesNXUpmix : UserControl, IWavesControlBool
    {
        public event BoolValueChangedDelegate ValueChanged;
        public event RoutedEventHandler Click;
        private double m_Resolution = 1.0;   // we must set one as default value for this class
        public double Resolution
        {
            get
            {
                return m_Resolution;
            }

            set
            {
                // The resolution is applied only while the stored value is still 1. Setting 1.5
                // first stores it and applies it to pnlCont, after which setting 2 is ignored;
                // setting 1 leaves the gate open for a later value.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        bool m_Value = false;
        /// <summary>
        /// Shadow of m_Value as last reported by the timer; whenever the two differ, the next tick
        /// raises ValueChanged.
        /// </summary>
        bool m_ValueTick = false;
        public bool Value
        {
            get
            {
                return m_Value;
            }

            set
            {
                // Both fields are updated together so the timer sees no difference, which means
                // setting Value from code never raises ValueChanged.
                m_Value = m_ValueTick = value;
                SetImageByValue(m_Value);
            }
        }


        bool m_IsDisabled = false;
        /// <summary>
        /// Set by a left press on the button, so a release that follows a press elsewhere does not
        /// toggle it.
        /// </summary>
        bool m_IsPressed = false;

        DispatcherTimer ValueChangedTimer;

        public ImageSource ImageOn
        {
            get
            {
                return imgOn.Source;
            }
        }

        public ImageSource ImageOnPushed
        {
            get
            {
                return imgOnPushed.Source;
            }
        }

        public ImageSource ImageOff
        {
            get
            {
                return imgOff.Source;
            }
        }

        public ImageSource ImageOffPushed
        {
            get
            {
                return imgOffPushed.Source;
            }
        }

        public ImageSource ImageDisabled
        {
            get
            {
                return imgDisabled.Source;
            }
        }


        string m_Text = null;
        public string Text
        {
            get
            {
                return m_Text;

            }

            set
            {
                m_Text = value;
                // Written straight to txtButton; the Loaded handler writes it again when it is
                // non-empty.
                txtButton.Text = m_Text;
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
                // Redraws with the current value so the disabled look, or the value's own look,
                // takes effect immediately.
                SetImageByValue(m_Value);
            }
        }

        public WavesNXUpmix()
        {
            InitializeComponent();
            // The timer starts in the constructor and ticks while the control is loaded;
            // Unloaded stops it and Loaded starts it again.
            StartValueChangedTimer();
            // Unloaded is attached in code so the timer stops when the control leaves the tree.
            Unloaded += ThisControl_Unloaded;
        }


        /// <summary>
        /// Chooses the image, text style and cursor. Disabled wins over the value; otherwise true
        /// gives the On image and style and false the Off ones. Called off the UI thread, it blocks
        /// on Dispatcher.Invoke and reruns itself on the dispatcher thread, where CheckAccess
        /// succeeds. Any exception, such as FindResource not finding a style key, goes to
        /// AppHelper.ErrorHandler instead of propagating.
        /// </summary>
        private void SetImageByValue(bool value)
        {
            try
            {
                Dispatcher disp = this.Dispatcher;

                if (disp.CheckAccess() == true)
                {
                    if (m_IsDisabled)
                    {
                        txtButton.Cursor = Cursors.Arrow;
                        txtButton.Style = this.FindResource("WavesNXUpmix_Disabled_Style") as Style;
                        SetImage(ImageDisabled);
                    }
                    else
                    {
                        if (value == true)
                        {
                            SetImage(ImageOn);
                            txtButton.Style = this.FindResource("WavesNXUpmix_On_Style") as Style;
                        }
                        else
                        {
                            SetImage(ImageOff);
                            txtButton.Style = this.FindResource("WavesNXUpmix_Off_Style") as Style;
                        }

                        txtButton.Cursor = Cursors.Hand;
                    }
                }
                else
                {
                    disp.Invoke(DispatcherPriority.Normal, new Action(() =>
                    {
                        SetImageByValue(value);
                    }));
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Every image change, pushed images included, goes through this one assignment to
        /// cmdBackground.
        /// </summary>
        private void SetImage(ImageSource image)
        {
            cmdBackground.ImageSource = image;
        }

        /// <summary>
        /// Shows the pushed variant of the current state without changing Value. A press while
        /// disabled leaves m_IsPressed false, so the release that follows does nothing.
        /// </summary>
        private void cmdButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (m_IsDisabled == false)
            {
                m_IsPressed = true;
                if (Value == true)
                {
                    SetImage(ImageOnPushed);
                }
                else
                {
                    SetImage(ImageOffPushed);
                }
            }
        }

        /// <summary>
        /// Clears the press flag, flips m_Value alone and redraws, then raises Click synchronously
        /// with the mouse event's sender and args. Because m_ValueTick is left behind, ValueChanged
        /// follows on the next timer tick.
        /// </summary>
        private void cmdButton_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_IsDisabled == false && m_IsPressed)
            {
                m_IsPressed = false;
                m_Value = !m_Value;
                SetImageByValue(m_Value);

                if (Click != null)
                {
                    Click(sender, e);
                }
            }
        }


        #region ValueChanged Event and Timer
        /// <summary>
        /// The timer ticks on the control's dispatcher, so ValueChanged is raised on the UI thread
        /// at the first tick after a click.
        /// </summary>
        private void StartValueChangedTimer()
        {
            ValueChangedTimer = new DispatcherTimer();
            ValueChangedTimer.Tick += new EventHandler(ValueChangedTimer_Tick);
            ValueChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            ValueChangedTimer.Start();
        }

        private void ValueChangedTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Fires at most once per tick, with the current value. Two clicks inside one
                // interval bring m_Value back to equal m_ValueTick, so no event fires for them.
                if (m_Value != m_ValueTick)
                {
                    m_ValueTick = m_Value;
                    OnValueChanged(m_Value);
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by ValueChanged handlers are handed to AppHelper.ErrorHandler
                // rather than escaping the timer callback.
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void OnValueChanged(bool value)
        {
            if (ValueChanged != null)
            {
                // The control itself is passed as the sender, as BoolValueChangedDelegate's
                // IWavesControlBool parameter requires.
                ValueChanged(this, value);
            }
        }

        #endregion

        /// <summary>
        /// Copies a non-null, non-empty Text into txtButton and restarts the timer that Unloaded
        /// stopped.
        /// </summary>
        private void ThisControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(m_Text) == false)
            {
                txtButton.Text = m_Text;
            }
            ValueChangedTimer.Start();
        }

        private void ThisControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // A click's change that is still unreported at this point stays pending and is raised
            // after Loaded restarts the timer.
            ValueChangedTimer.Stop();
        }
    }
}
