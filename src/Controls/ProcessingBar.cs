/*
 * Shows an animated processing indicator by cycling through 120 embedded PNG frames every 30 ms.
 * Start shows the control and runs a DispatcherTimer; each tick advances to the next frame and
 * wraps to the first, and Stop hides the control and stops the timer. Frames are loaded when the
 * control loads, so ticks before then change nothing unless a list is assigned through ImagesList.
 */
namespace AlriNo.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;
    using System.Collections.Generic;
    using System.Windows.Threading;

    public partial class ProcessingBar : UserControl, IWavesControl
    {
        #region Constructores
        public ProcessingBar()
        {
            InitializeComponent();
            CreateValueChangedTimer();
            this.m_ImagesList = new List<BitmapImage>();
        }
        #endregion 

        #region Public Properties
        /// <summary>
        /// Only the first set made while the value is 1 scales pnlCont; later sets are ignored.
        /// </summary>
        public double Resolution
        {
            get { return this.m_Resolution; }

            set
            {
                if (this.m_Resolution == 1)
                {
                    this.m_Resolution = value;

                    AppHelper.SetResolution(this.pnlCont, value);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// A restart keeps the current frame index.
        /// </summary>
        public void Start()
        {
            this.ValueChangedTimer.Start();
            this.Visibility = Visibility.Visible;
        }

        public void Stop()
        {
            this.Visibility = Visibility.Hidden;
            this.ValueChangedTimer.Stop();
        }

        /// <summary>
        /// A replaced list is used from the next tick on. LoadImages clears and refills whatever
        /// list is held, so a list assigned before loading is emptied when the control loads.
        /// </summary>
        public List<BitmapImage> ImagesList
        {
            get { return this.m_ImagesList; }

            set
            {
                this.m_ImagesList = value;
            }
        }
        #endregion

        #region Fields
        private double m_Resolution = 1.0f;
        private int m_ImageIndex;
        private List<BitmapImage> m_ImagesList;
        private DispatcherTimer ValueChangedTimer;
        #endregion

        #region Private Methods
        private void LoadImages()
        {
            m_ImagesList.Clear();

            string namePrefix = "master_";
            int max = 119;

            //For Each Image In Specific Directory
            for (int i = 0; i <= max; i++)
            {
                // D5 pads to five digits, so the names run from master_00000 to master_00119.
                string fileName = namePrefix + i.ToString("D5");

                // A relative pack URI into this assembly's Images/Processing resources.
                var newUri = new Uri(@"/AlriNo;component\Images\Processing\" +
                fileName + ".png", UriKind.Relative);

                m_ImagesList.Add(new BitmapImage(newUri));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                LoadImages();
                // Replaces the timer made in the constructor. A Start issued before Loaded runs
                // carries over to the new timer, and the old one is stopped.
                CreateValueChangedTimer();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }
        #endregion 

        #region Timer
        private void CreateValueChangedTimer()
        {
            // A timer made before is stopped, and the new one runs if the old one did.
            bool running = ValueChangedTimer != null && ValueChangedTimer.IsEnabled;
            if (ValueChangedTimer != null)
                ValueChangedTimer.Stop();
            ValueChangedTimer = new DispatcherTimer();
            ValueChangedTimer.Tick += new EventHandler(ValueChangedTimer_Tick);
            // 30 ms per frame is about 33 frames a second, so the 120 frames take 3.6 s per loop.
            ValueChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, 30);
            ValueChangedTimer.IsEnabled = running;
        }

        private void ValueChangedTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                GoToNextImage();
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex);
            }
        }

        private void GoToNextImage()
        {
            if (ImagesList != null && ImagesList.Count > 0)
            {
                // The index advances before use, so the first tick shows frame 1. It wraps to 0
                // past the last frame, which also covers a shorter list assigned later.
                this.m_ImageIndex++;

                //Check Max Image Index
                if (this.m_ImageIndex > ImagesList.Count - 1)
                {
                    this.m_ImageIndex = 0;
                }

                //Set ImageSource
                var img = ImagesList[this.m_ImageIndex];
                this.ProcessImage.Source = img;
            }
        }
        #endregion
    }
}
