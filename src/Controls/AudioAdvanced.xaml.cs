/*
 * Holds a panel of toggle switches that write their settings through APIConnector as soon as they
 * are flipped, either directly or by clicking their labels. Loaded reads the current values in.
 * BatterySupported, JackSenseSupported and MaxxSenseDisabled each rerun SetVisibility, which hides
 * unsupported rows and shrinks or restores the content height to fit. Clicking the advanced button
 * or the background collapses the control.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for AudioAdvanced.xaml
    /// </summary>
    public partial class AudioAdvanced : IWavesControl
    {
        #region --- Variables ---

        /// <summary>
        /// Content height captured before the first shrink, and used to restore it later. Zero
        /// means it has not been captured yet.
        /// </summary>
        private double m_LoadingContHeight;

        private bool m_MaxxSenseDisabled;

        private bool m_bIsBatterySupported;
        private bool m_bIsJackSenseSupported;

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
                    // The last argument differs from the call for pnlCont, so the two panels are
                    // scaled differently.
                    AppHelper.SetResolution(pnlMaxxSense, value, false);
                }
            }
        }

        public bool BatterySupported
        {
            get { return m_bIsBatterySupported; }
            set
            {
                m_bIsBatterySupported = value;
                // Setting this property redoes the layout right away, so it can be set before or
                // after Loaded.
                SetVisibility();
            }
        }

        public bool JackSenseSupported
        {
            get { return m_bIsJackSenseSupported; }
            set
            {
                m_bIsJackSenseSupported = value;
                SetVisibility();
            }
        }

        public bool MaxxSenseDisabled
        {
            get => m_MaxxSenseDisabled;
            set
            {
                m_MaxxSenseDisabled = value;
                SetVisibility();
            }
        }

        public double ContentWidth
        {
            // These report pnlCont's current size, which SetVisibility may have shrunk.
            get => pnlCont.Width;
        }

        public double ContentHeight
        {
            get => pnlCont.Height;
        }

        #endregion

        public AudioAdvanced()
        {
            InitializeComponent();
        }

        #region --- Window events ---

        private void cmdAdvanced_Click(object sender, RoutedEventArgs e)
        {
            CloseAdvanced();
        }

        private void CloseAdvanced()
        {
            // Collapsed also frees the layout space. The control is only hidden, so a host can
            // show it again.
            Visibility = Visibility.Collapsed;
        }

        private void Control_ValueChanged(IWavesControlBool sender, bool value)
        {
            try
            {
                // Any failure while writing the setting goes to the shared handler, and the toggle
                // keeps its new position.
                APIConnector.SetValueByControlAPI(sender, value);
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }

        private void ShowJackSenseControl_ValueChanged(IWavesControlBool sender, bool value)
        {
            try
            {
                // The stored setting is the inverse of the toggle: the switch means show, the
                // setting means do not show.
                APIConnector.SetValue(APIValueType.DoNotShowJackSenseDialog, !value);
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                //load all toggle buttons
                APIConnector.LoadControlValueType(cmdAudioVoip, APIValueType.AudioVoip);
                APIConnector.LoadControlValueType(cmdAudioUGC, APIValueType.AudioUGC);
                APIConnector.LoadControlValueType(cmdSaveBatteryMode, APIValueType.SaveBatteryMode);

                // The setting is read and inverted again here, so the toggle shows on when the
                // dialog is allowed.
                bool bDoNotShowJackSenseDialog = APIConnector.ObjectToBool(APIConnector.GetValue(APIValueType.DoNotShowJackSenseDialog));

                cmdShowJackSenseDialog.Value = !bDoNotShowJackSenseDialog;

                // Run again here because the property setters may have fired before the controls
                // were ready.
                SetVisibility();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        private void Label_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // This is an exact type check, so a subclass of Label is ignored.
                if (sender.GetType() == typeof(Label))
                {
                    switch ((sender as Label).Name)
                    {
                        case "lblAudioVoip":
                            // Clicking a label flips its switch and then calls the same handler
                            // the switch would, so the setting is written immediately.
                            cmdAudioVoip.Value = !cmdAudioVoip.Value;
                            Control_ValueChanged(cmdAudioVoip, cmdAudioVoip.Value);
                            break;
                        case "lblAudioUGC":
                            cmdAudioUGC.Value = !cmdAudioUGC.Value;
                            Control_ValueChanged(cmdAudioUGC, cmdAudioUGC.Value);
                            break;
                        case "lblSaveBatteryMode":
                            cmdSaveBatteryMode.Value = !cmdSaveBatteryMode.Value;
                            Control_ValueChanged(cmdSaveBatteryMode, cmdSaveBatteryMode.Value);
                            break;
                        case "lblShowJackSenseDialog":
                            cmdShowJackSenseDialog.Value = !cmdShowJackSenseDialog.Value;
                            // Null is passed as the sender because this handler only uses the
                            // value.
                            ShowJackSenseControl_ValueChanged(null, cmdShowJackSenseDialog.Value);
                            break;
                        default:
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        /// <summary>
        /// Each visibility is assigned only when it differs, to avoid needless property changes.
        /// Hidden keeps the row's space in the panel's layout, and the height adjustment below
        /// reclaims it.
        /// </summary>
        private void SetVisibility()
        {
            try
            {
                Visibility maxxsenseVisibility = m_MaxxSenseDisabled ? Visibility.Hidden : Visibility.Visible;
                if (pnlMaxxSense.Visibility != maxxsenseVisibility)
                {
                    pnlMaxxSense.Visibility = maxxsenseVisibility;
                }

                Visibility batteryVisibility = m_bIsBatterySupported ? Visibility.Visible : Visibility.Hidden;
                if (cmdSaveBatteryMode.Visibility != batteryVisibility)
                {
                    cmdSaveBatteryMode.Visibility = batteryVisibility;
                    lblSaveBatteryMode.Visibility = batteryVisibility;
                }

                Visibility jackSenseVisibility = m_bIsJackSenseSupported ? Visibility.Visible : Visibility.Hidden;
                if (cmdShowJackSenseDialog.Visibility != jackSenseVisibility)
                {
                    cmdShowJackSenseDialog.Visibility = jackSenseVisibility;
                    lblShowJackSenseDialog.Visibility = jackSenseVisibility;
                }

                if (maxxsenseVisibility == Visibility.Hidden)
                {
                    // This is the vertical offset where the optional panel starts.
                    double maxxSenseMarginTop = pnlMaxxSense.Margin.Top + lineMaxxSense.Margin.Top;

                    // calculate new resize height
                    double newHeight = pnlCont.Height;

                    // The new height is measured to the lowest visible row. For example, if the
                    // panel's top margin is 100, the line's is 10 and the battery label's bottom
                    // margin is 40, the height becomes 150. The jack sense label is used when
                    // battery is not shown, and with neither row the height is just the offset.
                    if (batteryVisibility == Visibility.Visible)
                    {
                        //add marginTop of battery save
                        newHeight = lblSaveBatteryMode.Margin.Bottom + maxxSenseMarginTop;
                    }
                    else if (jackSenseVisibility == Visibility.Visible)
                    {
                        //add marginTop of jack sense dialog
                        newHeight = lblShowJackSenseDialog.Margin.Bottom + maxxSenseMarginTop;
                    }
                    else
                    {
                        //no Maxx Sense supported controls
                        newHeight = maxxSenseMarginTop;
                    }

                    // The original height is captured once, before the first shrink, so later
                    // toggles cannot overwrite it with a shrunk value.
                    if (m_LoadingContHeight == 0)
                    {
                        m_LoadingContHeight = pnlCont.Height;
                    }

                    if (pnlCont.Height != newHeight)
                    {
                        pnlCont.Height = newHeight;
                    }
                }
                else
                {
                    // The height is restored only if it was captured, meaning the panel was hidden
                    // at least once.
                    if (m_LoadingContHeight != 0 && pnlCont.Height != m_LoadingContHeight)
                    {
                        pnlCont.Height = m_LoadingContHeight;
                    }
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e);
            }
        }

        #endregion

        private void controlBackground_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            CloseAdvanced();
        }
    }
}
