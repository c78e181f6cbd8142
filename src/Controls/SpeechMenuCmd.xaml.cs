/*
 * A command button that shows two animated images: a meter frame chosen from ImagesList by Value,
 * and a flower image that two DispatcherTimers rotate and step through frame by frame. Loaded
 * fills both frame lists from relative image paths and starts the timers, and Unloaded stops them.
 * SetMeterValus passes the first float of an array to Value, and setValueImage maps that value to
 * a meter frame. Selected switches the command image between ImageNormal and ImageSelect once
 * cmdImg_Initialized has captured the Image element, and Click is re-raised from the inner button.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    public partial class SpeechMenuCmd : UserControl, IWavesMenuCmd, IWavesMeter, IWavesControl
    {
        #region Events Declaration

        public event RoutedEventHandler Click;

        #endregion

        #region Members Declaration

        /// <summary>
        /// The angle timer rotates speechFlower and the image timer swaps its source; the
        /// constructor creates both at Render priority.
        /// </summary>
        DispatcherTimer m_MeterSpeechFlowerAngleTimer;
        DispatcherTimer m_MeterSpeechFlowerImageTimer;

        /// <summary>
        /// Intervals are in milliseconds and are read once in the constructor, so changing these
        /// fields later does not retime the running timers.
        /// </summary>
        private int m_MeterSpeechFlowerAngleTimerInterval = 30;
        private int m_MeterSpeechFlowerImageTimerInterval = 40;

        /// <summary>
        /// One degree per 30 ms tick turns the flower once in about 10.8 seconds (360 × 30 ms).
        /// </summary>
        private int m_MeterSpeechFlowerAngleStep = 1;
        /// <summary>
        /// The sign of this step flips at either end of the flower list, so frames play forward and
        /// then backward.
        /// </summary>
        private int m_MeterSpeechFlowerImageStep = 1;

        private int m_MeterSpeechFlowerAngle = 0;
        private int m_MeterSpeechFlowerImage = 0;

        private List<BitmapImage> m_FlowerImagesList;

        private List<BitmapImage> m_ImagesList;
        /// <summary>
        /// Together with m_MinValue (0 by default), this sets the range that Value is mapped over;
        /// nothing here changes either bound, so the range is 0 to 100.
        /// </summary>
        private int m_MaxValue = 100;
        private double m_Resolution = 1;

        private Image m_ImageCommand;
        private ImageSource m_ImageNormal;
        private ImageSource m_ImageSelect;
        private bool m_Selected;
        private int m_Value;
        private int m_MinValue;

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
                // Only the first assignment that moves away from 1 takes effect, so the panel is
                // scaled once; assigning 1 leaves the property open for a later value.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        public int Value
        {
            get { return m_Value; }
            set
            {
                m_Value = value;
                // Before LoadImages has run, ImagesList is empty, so setValueImage clears the
                // meter instead of picking a frame.
                setValueImage(value);
            }
        }

        public List<BitmapImage> ImagesList
        {
            get { return m_ImagesList; }
            // LoadImages clears and refills whatever list is set here, so the contents are
            // replaced on every Loaded; a null list skips meter loading.
            set { m_ImagesList = value; }
        }

        public ImageSource ImageNormal
        {
            get { return m_ImageNormal; }
            set
            {
                m_ImageNormal = value;
                // This is shown at once only if the Image element has been captured; otherwise
                // cmdImg_Initialized applies it later.
                SetImage(m_ImageNormal);
            }
        }

        public ImageSource ImageSelect
        {
            get { return m_ImageSelect; }
            set
            {
                // The display is not refreshed here; the new image appears the next time Selected
                // is set to true.
                m_ImageSelect = value;
            }
        }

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

        #endregion

        #region IControl Implements

        public void SetMeterValus(float[] values)
        {
            try
            {
                // A null or empty array is ignored, and elements after the first are not used.
                if (values != null && values.Length > 0)
                {
                    // The cast truncates toward zero, so 42.9 becomes 42 and -0.5 becomes 0.
                    int value = (int)values[0];
                    Value = value;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        #endregion
        #region Constructor

        public SpeechMenuCmd()
        {
            InitializeComponent();

            // The control's size is copied once at construction; an unset Width is NaN, which WPF
            // treats as automatic sizing.
            cmdButton.Width = this.Width;
            cmdButton.Height = this.Height;
         
            m_FlowerImagesList = new List<BitmapImage>();

            m_ImagesList = new List<BitmapImage>();

            m_MeterSpeechFlowerAngleTimer = new DispatcherTimer(DispatcherPriority.Render);
            m_MeterSpeechFlowerAngleTimer.Tick += new EventHandler(m_MeterSpeechFlowerAngleTimer_Tick);
            m_MeterSpeechFlowerAngleTimer.Interval = new TimeSpan(0, 0, 0, 0, m_MeterSpeechFlowerAngleTimerInterval);

            m_MeterSpeechFlowerImageTimer = new DispatcherTimer(DispatcherPriority.Render);
            m_MeterSpeechFlowerImageTimer.Tick += new EventHandler(m_MeterSpeechFlowerImageTimer_Tick);
            m_MeterSpeechFlowerImageTimer.Interval = new TimeSpan(0, 0, 0, 0, m_MeterSpeechFlowerImageTimerInterval);
            Unloaded += UserControl_Unloaded;
        }

        #endregion

        #region UserControl Handlers

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The lists load before the timers start, so the image timer has frames on its
                // first tick; each Loaded rebuilds both lists.
                LoadImages();
                m_MeterSpeechFlowerAngleTimer.Start();
                m_MeterSpeechFlowerImageTimer.Start();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Both timers stop while the control is out of the tree; Loaded starts them again.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            m_MeterSpeechFlowerAngleTimer.Stop();
            m_MeterSpeechFlowerImageTimer.Stop();
        }

        private void m_MeterSpeechFlowerAngleTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // The current angle is applied before it is incremented, so the first tick draws
                // the flower at 0 degrees.
                var rotation = new RotateTransform(m_MeterSpeechFlowerAngle);

                speechFlower.RenderTransform = rotation;

                m_MeterSpeechFlowerAngle += m_MeterSpeechFlowerAngleStep;
                // Wrapping at 360 keeps the angle in the range 0 to 359.
                if (m_MeterSpeechFlowerAngle >= 360)
                {
                    m_MeterSpeechFlowerAngle = 0;
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void m_MeterSpeechFlowerImageTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (m_FlowerImagesList != null)
                {
                    // The bounds check makes a tick do nothing while the list is still empty
                    // before Loaded.
                    if ((m_MeterSpeechFlowerImage >= 0) && (m_MeterSpeechFlowerImage < m_FlowerImagesList.Count))
                    {
                        speechFlower.Source = m_FlowerImagesList[m_MeterSpeechFlowerImage];
                        m_MeterSpeechFlowerImage += m_MeterSpeechFlowerImageStep;

                        // With 100 frames the sequence is 0, 1, … 99, 98, … 1, 0, 1, … and each
                        // end frame is shown once per pass, because the step flips right after
                        // reaching index 99 or 0.
                        if ((m_MeterSpeechFlowerImage <= 0) || (m_MeterSpeechFlowerImage >= m_FlowerImagesList.Count - 1))
                        {
                            m_MeterSpeechFlowerImageStep = m_MeterSpeechFlowerImageStep * -1;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }
        #endregion

        #region Command Click Handlers
        private void cmdButton_Click(object sender, RoutedEventArgs e)
        {
            // With no subscribers the click is dropped, and the sender passed on is the inner
            // button, not this control.
            if (Click != null)
            {
                Click(sender, e);
            }
        }

        private void cmdImg_Initialized(object sender, EventArgs e)
        {
            m_ImageCommand = sender as Image;
            // This applies any ImageNormal that was set before the Image element existed.
            SetImage(m_ImageNormal);
        }

        #endregion

        #region Private Methods
        private void SetImage(ImageSource image)
        {
            if (m_ImageCommand != null)
            {
                m_ImageCommand.Source = image;
            }
        }

        private void LoadImages()
        {
            if (m_ImagesList != null)
            {
                m_ImagesList.Clear();
                // Fifteen meter frames, indices 0 to 14, whose names are zero-padded to five
                // digits by "D5" (7 becomes "00007").
                for (int imageIndex = 0; imageIndex <= 14; imageIndex++)
                {
                    Uri uri = new Uri("/Images/Speech/Inner_Meter/speech_inner_meter_" + imageIndex.ToString("D5") + ".png", UriKind.Relative);
                    m_ImagesList.Add(new BitmapImage(uri));
                }
                // The meter starts on the frame for value 0.
                setValueImage(0);
            }

            if (m_FlowerImagesList != null)
            {
                m_FlowerImagesList.Clear();
                // One hundred flower frames, indices 0 to 99, named with the same five-digit
                // padding.
                for (int imageIndex = 0; imageIndex <= 99; imageIndex++)
                {
                    Uri uri = new Uri("/Images/Speech/Flower/speech_icon_" + imageIndex.ToString("D5") + ".png", UriKind.Relative);
                    m_FlowerImagesList.Add(new BitmapImage(uri));
                }
            }
        }

        private void setValueImage(int value)
        {
            try
            {
                if (ImagesList != null && ImagesList.Count > 0)
                {
                    int maxImageIndex = ImagesList.Count - 1;
                    // Example: value 50 gives 0.5, and 14 × 0.5 selects frame 7; value 99 gives
                    // 13.86, which truncates to 13, so only 100 reaches frame 14.
                    double valuePercent = (double)(value - m_MinValue) / (m_MaxValue - m_MinValue);

                    // A value outside the range shows the first or last frame.
                    int imageIndex = (int)(maxImageIndex * valuePercent);
                    imageIndex = Math.Max(0, Math.Min(maxImageIndex, imageIndex));
                    var newImage = ImagesList[imageIndex];
                    
                    speechMeter.Source = newImage;
                }
                else
                {
                    // A null or empty list leaves the meter blank.
                    speechMeter.Source = null;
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
