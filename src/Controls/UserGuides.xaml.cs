/*
 * Hosts one panel per guide kind and shows at most one of them at a time. SetUserGuide hides the
 * nine guide panels and then shows the one that matches the given UserGuideType; None, or a value
 * without a case, leaves them all hidden. Resolution scales the container and each guide panel
 * once, on the first assignment away from 1.
 */
using System;
using System.Windows.Controls;

namespace AlriNo.Controls
{
    public partial class UserGuides : UserControl, IWavesControl
    {
        #region Public Enumerators

        /// <summary>
        /// Every member except None has its own panel in SetUserGuide. A new member needs a panel,
        /// a hide line, a case and a Resolution line to be shown and scaled.
        /// </summary>
        public enum UserGuideType
        {
            None,
            AudioIntspeakers,
            AudioHeadphones,
            AudioSurround,
            AudioDSPIntspeakers,
            AudioDSPHeadphones,
            Voice,
            Recording,
            WavesNX,
            Dimension,
        }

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
                // Scaling happens once: the first value other than 1 is applied, and later
                // assignments are ignored.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                    // Each guide panel is scaled by its own call, in addition to the container.
                    AppHelper.SetResolution(pnlAudioIntspeakers, value, true);
                    AppHelper.SetResolution(pnlAudioHeadphones, value, true);
                    AppHelper.SetResolution(pnlAudioSurround, value, true);
                    AppHelper.SetResolution(pnlAudioDSPIntspeakers, value, true);
                    AppHelper.SetResolution(pnlAudioDSPHeadphones, value, true);
                    AppHelper.SetResolution(pnlVoice, value, true);
                    AppHelper.SetResolution(pnlRecording, value, true);
                    AppHelper.SetResolution(pnlWavesNX, value, true);
                    AppHelper.SetResolution(pnlDimension, value, true);
                }
            }
        }

        #endregion

        #region Members Declaration

        private double m_Resolution = 1;

        #endregion

        #region Constructor

        public UserGuides()
        {
            InitializeComponent();
        }
        #endregion

        #region Public Methods
        public void SetUserGuide(UserGuideType guideType)
        {
            try
            {
                // Hidden, unlike Collapsed, keeps each panel's layout space, so the container does
                // not resize when the guide changes.
                pnlAudioIntspeakers.Visibility = System.Windows.Visibility.Hidden;
                pnlAudioHeadphones.Visibility = System.Windows.Visibility.Hidden;
                pnlAudioSurround.Visibility = System.Windows.Visibility.Hidden;
                pnlVoice.Visibility = System.Windows.Visibility.Hidden;
                pnlRecording.Visibility = System.Windows.Visibility.Hidden;
                pnlWavesNX.Visibility = System.Windows.Visibility.Hidden;
                pnlDimension.Visibility = System.Windows.Visibility.Hidden;
                pnlAudioDSPIntspeakers.Visibility = System.Windows.Visibility.Hidden;
                pnlAudioDSPHeadphones.Visibility = System.Windows.Visibility.Hidden;

                // There is no default case, so None or an undefined value cast to the enum leaves
                // every panel hidden.
                switch (guideType)
                {
                    case UserGuideType.AudioIntspeakers:
                        pnlAudioIntspeakers.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case UserGuideType.AudioHeadphones:
                        pnlAudioHeadphones.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case UserGuideType.AudioSurround:
                        pnlAudioSurround.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case UserGuideType.AudioDSPIntspeakers:
                        pnlAudioDSPIntspeakers.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case UserGuideType.AudioDSPHeadphones:
                        pnlAudioDSPHeadphones.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case UserGuideType.Voice:
                        pnlVoice.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case UserGuideType.Recording:
                        pnlRecording.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case UserGuideType.WavesNX:
                        pnlWavesNX.Visibility = System.Windows.Visibility.Visible;
                        break;
                    case UserGuideType.Dimension:
                        pnlDimension.Visibility = System.Windows.Visibility.Visible;
                        break;
                }
            }
            catch (Exception ex)
            {
                // An exception partway through can leave the panels half updated, and it is passed
                // to the shared error handler instead of propagating.
                AppHelper.ErrorHandler(ex, true);
            }
        }
        #endregion
    }
}
