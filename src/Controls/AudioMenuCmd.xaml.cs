/*
 * A WPF menu button that shows a background image for its normal or selected state and a level
 * meter drawn from a sequence of frame images. Setting AudioInput chooses both the background
 * image pair and the set of 50 meter frames. Meter values from SetMeterValus or Value then pick
 * one frame in proportion to where the value falls between the minimum and maximum. SetAPIValue
 * routes API updates either to AudioInput or to a surround-channel label. Each UI update checks
 * Dispatcher access and re-invokes itself on the UI thread when called from another thread.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for AudioMenuCmd.xaml
    /// </summary>
    public partial class AudioMenuCmd : UserControl, IWavesMenuCmd, IWavesMeter, IWavesControl, IWavesControlAPIValue
    {
        #region Data members
        /// <summary>
        /// Both state images are kept even while only one is displayed, so that toggling Selected
        /// can swap them without reloading.
        /// </summary>
        private ImageSource m_ImageNormal = null;
        private ImageSource m_ImageSelect = null;
        /// <summary>
        /// Holds the meter frames in order from lowest to highest level; SetValue indexes into it,
        /// and LoadImages clears and refills it whenever the input type changes.
        /// </summary>
        private List<BitmapImage> m_ImagesList = null;
        private bool m_Selected = false;
        private int m_Value = 0;
        /// <summary>
        /// Inclusive range that meter values must fall in; values outside it are ignored by Value
        /// and blank the meter in SetValue.
        /// </summary>
        private int m_MinValue = 0;
        private int m_MaxValue = 100;
        /// <summary>
        /// Stores the input type exactly as it was assigned, even when the setter shows a different
        /// type's images.
        /// </summary>
        private AudioInputType m_AudioInput = AudioInputType.NoDevice;
        /// <summary>
        /// Only read by SetSurroundValue and GetAPIValue; it changes the label, not the images.
        /// </summary>
        private SurroundAudioChannelsType m_ChannelsType = SurroundAudioChannelsType.SurroundAudioChannel_Stereo;
        #endregion

        #region Events
        /// <summary>
        /// Re-raised from the inner button's click, with the inner button as sender.
        /// </summary>
        public event RoutedEventHandler Click;
        #endregion

        #region Properties
        /// <summary>
        /// define panel size resolution as percentage
        /// i.e. -  resolution = 0.7 with define panel size 350x350
        ///         then panel resolution = 350 * 0.7 = 245x245
        /// </summary>
        private double m_Resolution = 1;
        /// <summary>
        /// IWavesControl panel resolution
        /// </summary>
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // The resolution is applied only while it still equals 1, so the first call with a
                // value other than 1 fixes the scale and later calls are ignored. For example, 0.7
                // followed by 0.5 leaves the panel at 0.7.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        /// <summary>
        /// Vertical meter value get/set
        /// </summary>
        public int Value
        {
            get { return m_Value; }
            set
            {
                // Out-of-range values are dropped silently, so the stored value and the displayed
                // frame keep their previous state.
                if ((value >= m_MinValue) && (value <= m_MaxValue))
                {
                    m_Value = value;
                    SetValue(value);
                }
            }
        }

        /// <summary>
        /// Vertical Meter images list
        /// </summary>
        public List<BitmapImage> ImagesList
        {
            get { return m_ImagesList; }
            set { m_ImagesList = value; }
        }

        /// <summary>
        /// Normal state image
        /// </summary>
        public ImageSource ImageNormal
        {
            get { return m_ImageNormal; }
            set
            {
                m_ImageNormal = value;
                // The new image is displayed only if it matches the current state; otherwise it is
                // just stored until Selected changes.
                if (!m_Selected)
                {
                    SetImage(value);
                }
            }
        }

        /// <summary>
        /// Selected state image
        /// </summary>
        public ImageSource ImageSelect
        {
            get { return m_ImageSelect; }
            set
            {
                m_ImageSelect = value;
                if (m_Selected)
                {
                    SetImage(value);
                }
            }
        }

        /// <summary>
        /// Control selected state
        /// </summary>
        public bool Selected
        {
            get
            {
                return m_Selected;
            }
            set
            {
                m_Selected = value;
                if (m_Selected)
                {
                    SetImage(m_ImageSelect);
                }
                else
                {
                    SetImage(m_ImageNormal);
                }
            }
        }
        public AudioInputType AudioInput
        {
            get { return m_AudioInput; }
            set
            {
                m_AudioInput = value;
                // This relies on the enum's ordering: any type at or above InternalSpeakers is
                // displayed with the ExternalSpkrsSmall images, while the field above keeps the
                // original value.
                if (value >= AudioInputType.InternalSpeakers)
                    value = AudioInputType.ExternalSpkrsSmall;
                var dispatcher = Dispatcher;
                // SetAudioInput and LoadImages touch UI elements, so off-thread callers are
                // marshalled synchronously onto the UI thread with Invoke.
                if (dispatcher.CheckAccess())
                {
                    SetAudioInput(value);
                    LoadImages(value);
                }
                else
                {
                    dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        SetAudioInput(value);
                        LoadImages(value);
                    }));
                }
            }
        }
        #endregion

        #region Methods
        public AudioMenuCmd()
        {
            try
            {
                InitializeComponent();
                // Sizes the inner button from the control's Width and Height as they stand at
                // construction time.
                cmdButton.Width = Width;
                cmdButton.Height = Height;
                // Created here so that LoadImages has a list to fill; its null check otherwise
                // skips loading entirely.
                m_ImagesList = new List<BitmapImage>();
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        private void cmdButton_Click(object sender, RoutedEventArgs e)
        {
            if (Click != null)
            {
                Click(sender, e);
            }
        }

        /// <summary>
        /// IWavesMeter set meter values
        /// </summary>
        /// <param name="values"></param>
        public void SetMeterValus(float[] values)
        {
            try
            {
                // Only the first element is used. The cast truncates toward zero, so 37.9 becomes
                // 37, and the Value setter then drops anything outside the min to max range.
                if (values != null && values.Length > 0)
                {
                    int iVal = (int)values[0];
                    Value = iVal;
                }
            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        /// <summary>
        /// Runs when the image element is initialized. It loads the frames for whatever input was
        /// set earlier, shows the frame for the stored value, and mirrors the control's
        /// FlowDirection onto the meter.
        /// </summary>
        private void cmdImg_Initialized(object sender, EventArgs e)
        {
            try
            {
                LoadImages(m_AudioInput);
                SetValue(m_Value);
                pnlMeeter.FlowDirection = FlowDirection;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void SetImage(ImageSource image)
        {
            cmdBackground.ImageSource = image;
        }

        private void SetAudioInput(AudioInputType type)
        {
            try
            {
                // Set by every switch branch, including default, so each input type gets a
                // background pair; the null checks below only guard the URI building.
                string imgNormal = null;
                string imgSelect = null;

                switch (type)
                {
                    case AudioInputType.HeadphonesSmall:
                    case AudioInputType.HeadsetSmall:
                        imgNormal = "/Images/Menu/sbheadphones_idle_small.png";
                        imgSelect = "/Images/Menu/sbheadphones_selected_small.png";
                        break;

                    case AudioInputType.HeadphonesMedium:
                    case AudioInputType.HeadsetMedium:
                        imgNormal = "/Images/Menu/sbheadphones_idle_medium.png";
                        imgSelect = "/Images/Menu/sbheadphones_selected_medium.png";
                        break;

                    case AudioInputType.HeadphonesLarge:
                    case AudioInputType.HeadsetLarge:
                        imgNormal = "/Images/Menu/sbheadphones_idle_large.png";
                        imgSelect = "/Images/Menu/sbheadphones_selected_large.png";
                        break;

                    case AudioInputType.ExternalSpkrsSmall:
                    case AudioInputType.SurroundFrontSmall:
                        imgNormal = "/Images/Menu/sbexternalspeakers_idle_small.png";
                        imgSelect = "/Images/Menu/sbexternalspeakers_selected_small.png";
                        break;

                    case AudioInputType.ExternalSpkrsMedium:
                    case AudioInputType.SurroundFrontMedium:
                        imgNormal = "/Images/Menu/sbexternalspeakers_idle_medium.png";
                        imgSelect = "/Images/Menu/sbexternalspeakers_selected_medium.png";
                        break;

                    case AudioInputType.ExternalSpkrsLarge:
                    case AudioInputType.SurroundFrontLarge:
                        imgNormal = "/Images/Menu/sbexternalspeakers_idle_large.png";
                        imgSelect = "/Images/Menu/sbexternalspeakers_selected_large.png";
                        break;

                    // NoDevice and any type not listed above fall back to the generic audio
                    // images.
                    default:
                        imgNormal = "/Images/Menu/sbaudio_idle.png";
                        imgSelect = "/Images/Menu/sbaudio_selected.png";
                        break;
                }

                if (!String.IsNullOrEmpty(imgNormal))
                {
                    // Prefixes the component pack URI so the relative image path resolves as a
                    // resource inside the AlriNo assembly.
                    imgNormal = "pack://application:,,,/AlriNo;component" + imgNormal;
                    // Assigning through the properties rather than the fields lets each setter
                    // update the visible background when its state is the current one.
                    ImageNormal = new BitmapImage(new Uri(imgNormal, UriKind.RelativeOrAbsolute));
                }
                if (!String.IsNullOrEmpty(imgSelect))
                {
                    imgSelect = "pack://application:,,,/AlriNo;component" + imgSelect;
                    ImageSelect = new BitmapImage(new Uri(imgSelect, UriKind.RelativeOrAbsolute));
                }

            }
            catch (Exception e)
            {
                AppHelper.ErrorHandler(e, true);
            }
        }

        private void LoadImages(AudioInputType type)
        {
            try
            {
                if (m_ImagesList != null)
                {
                    // Cleared first so that frames from a previous input type never mix with the
                    // new set.
                    m_ImagesList.Clear();

                    string folder = "";
                    // Every folder is expected to hold exactly this many frames, numbered from 0
                    // to 49.
                    int nImages = 50;
                    switch (type)
                    {
                        case AudioInputType.InternalSpeakers:
                            folder = "sbaudio\\speaker_";
                            break;

                        case AudioInputType.HeadphonesSmall:
                        case AudioInputType.HeadsetSmall:
                            folder = "sbheadphones_small\\headphones_S_icon_";
                            break;

                        case AudioInputType.HeadphonesMedium:
                        case AudioInputType.HeadsetMedium:
                            folder = "sbheadphones_medium\\headphones_M_icon_";
                            break;

                        case AudioInputType.HeadphonesLarge:
                        case AudioInputType.HeadsetLarge:
                            folder = "sbheadphones_large\\headphones_L_icon_";
                            break;

                        case AudioInputType.ExternalSpkrsSmall:
                        case AudioInputType.SurroundFrontSmall:
                            folder = "sbexternalspeakers_small\\speakers_S_icon_";
                            break;

                        case AudioInputType.ExternalSpkrsMedium:
                        case AudioInputType.SurroundFrontMedium:
                            folder = "sbexternalspeakers_medium\\speakers_M_icon_";
                            break;

                        case AudioInputType.ExternalSpkrsLarge:
                        case AudioInputType.SurroundFrontLarge:
                            folder = "sbexternalspeakers_large\\speakers_L_icon_";
                            break;
                    }

                    // When no case matches, the folder stays empty and no frames load, so the
                    // count check below blanks the meter.
                    if (folder != "")
                    {
                        for (int j = 0; j < nImages; j++)
                        {
                            // The frame name is built from the prefix plus a five-digit
                            // zero-padded index. For example, j = 7 gives
                            // speakers_S_icon_00007.png in the chosen folder.
                            BitmapImage imgMeter = new BitmapImage(new Uri("/AlriNo;component\\Images\\Menu\\" + folder + j.ToString("D5") + ".png",
                                                              UriKind.Relative));
                            m_ImagesList.Add(imgMeter);
                            // The lowest frame is shown right away, so the meter is not blank
                            // before the first value arrives.
                            if (j == 0)
                                pnlMeeter.Source = imgMeter;
                        }
                    }
                    if (m_ImagesList.Count <= 0)
                        pnlMeeter.Source = null;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Maps a value to a frame and shows it. If there are no frames or the value is out of
        /// range, the meter is cleared instead.
        /// </summary>
        private void SetValue(int value)
        {
            var dispatcher = Dispatcher;
            if (dispatcher.CheckAccess())
            {
                if ((m_ImagesList != null) && (m_ImagesList.Count > 0) && (value >= m_MinValue) && (value <= m_MaxValue))
                {
                    // The highest index is used so that the maximum value lands exactly on the
                    // last frame.
                    int nImages = m_ImagesList.Count - 1;
                    double ratio = (double)(value - m_MinValue) / (double)(m_MaxValue - m_MinValue);
                    // With 50 frames, min 0 and max 100, a value of 50 gives 49 × 0.5 = 24.5,
                    // which truncates to frame 24. A value of 100 gives frame 49 and a value of 0
                    // gives frame 0.
                    int nImage = (int)(nImages * ratio);
                    BitmapImage imgMeter = m_ImagesList[nImage];
                    pnlMeeter.Source = imgMeter;
                }
                else
                    pnlMeeter.Source = null;
            }
            else
            {
                // Calls itself again on the UI thread, where the CheckAccess branch does the
                // actual work.
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    SetValue(value);
                }));
            }
        }
        #endregion

        #region IWavesControlAPI

        /// <summary>
        /// IWavesControlAPI  Set Property value
        /// </summary>
        /// <param name="type">Value type</param>
        /// <param name="value">Value</param>
        public void SetAPIValue(APIValueType type, object value)
        {
            try
            {
                switch (type)
                {
                    case APIValueType.AudioInput:
                        // The incoming object is converted to an int and cast to the enum, and
                        // then goes through the AudioInput setter so that the images reload.
                        AudioInput = (AudioInputType)APIConnector.ObjectToInt(value);
                        break;

                    case APIValueType.SurroundAudioChannels:
                        m_ChannelsType = (SurroundAudioChannelsType)APIConnector.ObjectToInt(value);
                        // The label is refreshed only here. Changing AudioInput later does not
                        // update it until the next SurroundAudioChannels value arrives.
                        SetSurroundValue();
                        break;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// IWavesControlAPI  Get Property value
        /// </summary>
        /// <param name="type">Value type</param>
        public object GetAPIValue(APIValueType type)
        {
            // Unknown types return a boxed int 0, not null.
            object result = 0;
            try
            {
                switch (type)
                {
                    case APIValueType.AudioInput:
                        // Returns the stored input type, which may differ from the type whose
                        // images are shown.
                        result = AudioInput;
                        break;

                    case APIValueType.SurroundAudioChannels:
                        result = m_ChannelsType;
                        break;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
            return result;
        }

        /// <summary>
        /// Set surround value
        /// </summary>
        private void SetSurroundValue() 
        {
            var dispatcher = Dispatcher;
            if (dispatcher.CheckAccess())
            {
                // The label is cleared and hidden first, so it stays hidden unless both checks
                // below select a channel layout.
                lblSurroundValue.Content = "";
                lblSurroundValue.Visibility = Visibility.Hidden;
                // The label is shown only when the helper classifies the current input as surround
                // speakers.
                if (AppHelper.GetMaxxAudioDeviceType(m_AudioInput) == MaxxAudioDeviceType.AudioDevice_SurroundSpeakers)
                {
                    switch (m_ChannelsType)
                    {
                        case SurroundAudioChannelsType.SurroundAudioChannel_Surround:
                            lblSurroundValue.Content = "4";
                            lblSurroundValue.Visibility = Visibility.Visible;
                            break;

                        case SurroundAudioChannelsType.SurroundAudioChannel_Surround51:
                            lblSurroundValue.Content = "5.1";
                            lblSurroundValue.Visibility = Visibility.Visible;
                            break;

                        case SurroundAudioChannelsType.SurroundAudioChannel_Surround71:
                            lblSurroundValue.Content = "7.1";
                            lblSurroundValue.Visibility = Visibility.Visible;
                            break;

                        // Other channel types, such as stereo, leave the label hidden.
                        default:
                            break;
                    }
                }
            }
            else
            {
                dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    SetSurroundValue();
                }));
            }
        }

        #endregion
    }
}
