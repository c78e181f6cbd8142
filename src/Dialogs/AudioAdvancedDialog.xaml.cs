/*
 * A WPF dialog with three toggle controls for audio options (VoIP, UGC and battery saving). When
 * the window loads, each toggle gets its current value from APIConnector, and each change is sent
 * back through APIConnector.SetValueByControlAPI. Every toggle has a label beside it, and clicking
 * the label flips the toggle and sends the new value the same way. MaxxSenseDisabled hides the
 * VoIP and UGC toggles together with their labels. Errors from the API calls go to
 * AppHelper.ErrorHandler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using AlriNo.Controls;

namespace AlriNo.Dialogs
{
    /// <summary>
    /// Interaction logic for AudioAdvancedDialog.xaml
    /// </summary>
    public partial class AudioAdvancedDialog : Window
    {
        public double Resolution
        {
            get
            {
                return m_Resolution;
            }
            set
            {
                // The new value is applied only while m_Resolution is still 1. Setting 1.5 stores
                // it and applies it to pnlCont, but a later 2 is then ignored. Setting 1 leaves
                // the next value free to apply.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;

                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }
        /// <summary>
        /// The starting value 1 is what lets the Resolution setter accept its first value.
        /// </summary>
        private double m_Resolution = 1;

        private bool m_MaxxSenseDisabled = false;
        public bool MaxxSenseDisabled
        {
            get
            {
                return m_MaxxSenseDisabled;
            }
            set
            {
                m_MaxxSenseDisabled = value;

                if (m_MaxxSenseDisabled)
                {
                    // Hidden keeps each control's layout space, so the rest of the panel does not
                    // shift.
                    cmdAudioVoip.Visibility = System.Windows.Visibility.Hidden;
                    cmdAudioUGC.Visibility = System.Windows.Visibility.Hidden;
                }
                else
                {
                    cmdAudioVoip.Visibility = System.Windows.Visibility.Visible;
                    cmdAudioUGC.Visibility = System.Windows.Visibility.Visible;
                }

                // Each label copies its toggle's visibility so that the pair shows or hides
                // together.
                lblAudioVoip.Visibility = cmdAudioVoip.Visibility;
                lblAudioUGC.Visibility = cmdAudioUGC.Visibility;
            }
        }

        //
        // 크기 가져오기
        // 
        public double ContentWidth { get { return pnlCont.Width; } }
        public double ContentHeight { get { return pnlCont.Height; } }

        public AudioAdvancedDialog()
        {
            InitializeComponent();
        }

        //
        // 확인버튼을 누르면 발생
        //
        private void cmdAdvanced_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog and returns true to the
            // caller.
            DialogResult = true;
        }

        //
        // ToggleControl 값을 변경하면 발생
        //
        private void Control_ValueChanged(IWavesControlBool sender, bool value)
        {
            // Label_MouseLeftButtonDown also calls this method directly after it flips a toggle.
            try
            {
                // API로 전송
                APIConnector.SetValueByControlAPI(sender, value);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //
        // Window_Loaded
        //
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // All three loads share one try block, so a failure on one of them skips the loads
            // after it.
            try
            {
                //
                // DSP값을 읽어와 컨트롤에 설정
                //
                APIConnector.LoadControlValueType(cmdAudioVoip, APIValueType.AudioVoip);
                APIConnector.LoadControlValueType(cmdAudioUGC, APIValueType.AudioUGC);
                APIConnector.LoadControlValueType(cmdSaveBatteryMode, APIValueType.SaveBatteryMode);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //
        // Label_MouseLeftButtonDown
        //
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // 마우스 왼쪽 버튼을 눌렀을 때
            if (sender.GetType() == typeof(Label))
            {
                // The exact type check above means subclasses of Label are not handled here.
                Label label = (sender as Label);
                // Each label is paired with its toggle by the label's name, and names not listed
                // here do nothing.
                switch (label.Name)
                {
                    case "lblAudioVoip":
                        {
                            // The toggle is flipped first, and then its new value is passed on to
                            // be sent.
                            cmdAudioVoip.Value = !cmdAudioVoip.Value;
                            Control_ValueChanged(cmdAudioVoip, cmdAudioVoip.Value);
                        }
                        break;
                    case "lblAudioUGC":
                        {
                            cmdAudioUGC.Value = !cmdAudioUGC.Value;
                            Control_ValueChanged(cmdAudioUGC, cmdAudioUGC.Value);
                        }
                        break;
                    case "lblSaveBatteryMode":
                        {
                            cmdSaveBatteryMode.Value = !cmdSaveBatteryMode.Value;
                            Control_ValueChanged(cmdSaveBatteryMode, cmdSaveBatteryMode.Value);
                        }
                        break;
                }
            }
        }
    }
}
