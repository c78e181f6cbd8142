/*
 * Implements a menu button that carries a level meter. The button background is chosen from four
 * images by the Recording and Selected flags, and Click re-raises the inner button's click. Levels
 * arrive through SetMeterValus or Value, possibly from another thread; SetValue moves the work to
 * the UI thread and maps the level onto one of the frames filled by LoadImages. Frames are loaded
 * only when the image element initializes, so a level set earlier is only stored and shown then.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Threading;
using System.Collections.Generic;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for RecordingMenuCmd.xaml
    /// </summary>
    public partial class RecordingMenuCmd : UserControl, IWavesMenuCmd, IWavesMeter, IWavesControl
    {
        /// <summary>
        /// Re-raised from the inner button, with the inner button as sender.
        /// </summary>
        public event RoutedEventHandler Click;

        // members
        int m_MaxValue = 100;
        /// <summary>
        /// Scale factor applied once by the Resolution setter.
        /// </summary>
        double m_Resolution = 1;

        /// <summary>
        /// Background images used while not recording; ImageSelect applies when Selected is true.
        /// </summary>
        ImageSource m_ImageNormal;
        ImageSource m_ImageSelect;

        /// <summary>
        /// Background images used while Recording is true.
        /// </summary>
        ImageSource m_RecImageNormal;
        ImageSource m_RecImageSelect;

        /// <summary>
        /// Meter frames ordered from the lowest level at index 0 to the highest at the last index.
        /// </summary>
        List<BitmapImage> m_ImagesList;
        bool m_Selected;
        bool m_Recording;
        int m_Value;
        /// <summary>
        /// Defaults to 0, so with m_MaxValue the accepted levels run from 0 to 100.
        /// </summary>
        int m_MinValue;
        /// <summary>
        /// Both are scaled by Resolution, for example 59 at a factor of 1.5 becomes 88.5.
        /// </summary>
        double m_ValueRangeMax = 59;
        double m_ValueStartPos = 98;

        /// <summary>
        /// Acts only while the factor is still 1, scaling the stored sizes and both panels once.
        /// </summary>
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    m_ValueRangeMax = m_ValueRangeMax * value;
                    m_ValueStartPos = m_ValueStartPos * value;
                    AppHelper.SetResolution(pnlCont, value, true);
                    AppHelper.SetResolution(pnlMeeter, value, false);
                }
            }
        }

        /// <summary>
        /// An out-of-range level such as 120 is ignored and the previous value stays.
        /// </summary>
        public int Value
        {
            get { return m_Value; }
            set
            {
                if (value >= m_MinValue && value <= m_MaxValue)
                {
                    m_Value = value;
                    SetValue(value);
                }
            }
        }


        /// <summary>
        /// LoadImages clears and refills whatever list is assigned here. With null, no frames load
        /// and SetValue leaves the meter empty.
        /// </summary>
        public List<BitmapImage> ImagesList
        {
            get { return m_ImagesList; }
            set { m_ImagesList = value; }
        }

        /// <summary>
        /// Setting this redraws the background at once.
        /// </summary>
        public ImageSource ImageNormal
        {
            get { return m_ImageNormal; }
            set
            {
                m_ImageNormal = value;
                SetImage();
            }
        }

        /// <summary>
        /// Setting this does not redraw; it takes effect on the next change of Selected, Recording,
        /// ImageNormal or RecImageNormal.
        /// </summary>
        public ImageSource ImageSelect
        {
            get { return m_ImageSelect; }
            set { m_ImageSelect = value; }
        }

        /// <summary>
        /// Setting this redraws the background at once.
        /// </summary>
        public ImageSource RecImageNormal
        {
            get { return m_RecImageNormal; }
            set
            {
                m_RecImageNormal = value;
                SetImage();
            }
        }

        /// <summary>
        /// Setting this does not redraw; it takes effect on the next change of Selected, Recording,
        /// ImageNormal or RecImageNormal.
        /// </summary>
        public ImageSource RecImageSelect
        {
            get { return m_RecImageSelect; }
            set { m_RecImageSelect = value; }
        }


        public bool Selected
        {
            get { return m_Selected; }
            set
            {
                m_Selected = value;
                SetImage();
            }
        }


        public bool Recording
        {
            get { return m_Recording; }
            set
            {
                m_Recording = value;
                SetImage();
            }
        }

        /// <summary>
        /// set the meeter value from the first level value
        /// </summary>
        /// <param name="values"></param>
        public void SetMeterValus(float[] values)
        {
            // Only the first element is used, truncated toward zero, so 37.9 becomes 37; an
            // out-of-range result is dropped by the Value setter.
            try
            {
                if (values != null && values.Length != 0)
                {
                    int value = (int)values[0];
                    Value = value;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        public RecordingMenuCmd()
        {
            InitializeComponent();
            // Copies the control's size as it stands at construction onto the inner button.
            cmdButton.Width = this.Width;
            cmdButton.Height = this.Height;
            m_ImagesList = new List<BitmapImage>();
        }

        private void cmdButton_Click(object sender, RoutedEventArgs e)
        {
            if (Click != null)
            {
                Click(sender, e);
            }
        }


        /// <summary>
        /// Order matters: the background is set, frames are loaded, the stored level is shown, and
        /// the meter's flow direction is matched so it mirrors in right-to-left layouts.
        /// </summary>
        private void cmdImg_Initialized(object sender, EventArgs e)
        {
            try
            {
                SetImage();
                LoadImages();
                SetValue(m_Value);
                // rotate flip to right if rtl
                pnlMeeter.FlowDirection = this.FlowDirection;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// sets the image according to 'Recording' and 'Selected' flags
        /// </summary>
        private void SetImage()
        {
            // Recording takes precedence over the other state; Selected then picks between the
            // normal and selected image of that state.
            if (m_Recording)
            {
                if (m_Selected)
                {
                    SetImage(m_RecImageSelect);
                }
                else
                {
                    SetImage(m_RecImageNormal);
                }
            }
            else // not recording
            {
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


        private void SetImage(ImageSource image)
        {
            cmdBackground.ImageSource = image;
        }


        /// <summary>
        /// set the value of the meeter.
        /// this will pick the meeter image matching the value
        /// </summary>
        /// <param name="value"></param>
        private void SetValue(int value)
        {
            // invoke when in another thread
            Dispatcher dispatcherObject = this.Dispatcher;
            if (dispatcherObject.CheckAccess())
            {
                // value in range
                if (value >= m_MinValue && value <= m_MaxValue)
                {
                    // set image
                    if (m_ImagesList != null && m_ImagesList.Count > 0 && value >= m_MinValue && value <= m_MaxValue)
                    {
                        // With 50 frames, stepsCount is 49; a value of 50 on the 0–100 range gives
                        // 0.5, and 49 × 0.5 = 24.5 truncates to frame 24, while 100 maps to frame
                        // 49.
                        int stepsCount = m_ImagesList.Count - 1;
                        double valPersentage = (double)(value - m_MinValue) / (double)(m_MaxValue - m_MinValue);
                        int imagesIndex = (int)(stepsCount * valPersentage);
                        BitmapImage src = m_ImagesList[imagesIndex];
                        pnlMeeter.Source = src;
                    }
                    else
                    {
                        // With no frames loaded, the meter image is cleared.
                        pnlMeeter.Source = null;
                    }
                }
            }
            else // another thread
            {
                // Invoke blocks until the dispatcher thread has run SetValue with the same value.
                dispatcherObject.Invoke(DispatcherPriority.Normal,
                    (Action)delegate ()
                    {
                        this.SetValue(value);
                    });
            }
        }


        /// <summary>
        /// Fills the list with 50 frames whose names carry a five-digit index, so i = 7 gives
        /// recording_00007.png.
        /// </summary>
        private void LoadImages()
        {
            if (m_ImagesList != null)
            {
                m_ImagesList.Clear();
                string namePreffix = @"recording\recording_";
                const int lastImageIndex = 49;
                for (int i = 0; i <= lastImageIndex; i++)
                {
                    Uri loc = new Uri(@"/AlriNo;component\Images\Menu\" + namePreffix + i.ToString("D5") + ".png", UriKind.Relative);
                    m_ImagesList.Add(new BitmapImage(loc));
                }
            }
        }


    }
}
