/*
 * A command button for a menu that also shows a head model turning to follow tracking data. The
 * button's background swaps between a normal and a selected image as Selected changes, and clicks
 * on the inner button are passed on through the Click event. Meter updates carry either a
 * quaternion or three angles and turn the head, and a null update puts it back to zero. Resolution
 * scales the content and meter panels.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    public partial class WavesNXMenuCmd : UserControl, IWavesMenuCmd, IWavesMeter, IWavesControl
    {
        #region -------------Constructor


        public WavesNXMenuCmd()
        {
            InitializeComponent();

            // The button takes the control's Width and Height as they stand right after
            // InitializeComponent; this code does not copy later size changes.
            cmdButton.Width = Width;
            cmdButton.Height = Height;
        }


        #endregion
        #region -------------private methods

        private void GotoHeadZeroPosition()
        {
            wavesNXHead.YAngle = 0;
            wavesNXHead.XAngle = 0;
            wavesNXHead.ZAngle = 0;
        }

        #endregion
        #region -------------events

        /// <summary>
        /// Raised with the inner button as sender, not this control.
        /// </summary>
        public event RoutedEventHandler Click;
        #endregion

        #region -------------IWavesCmdControl

        private double m_Resolution = 1;

        public double Resolution
        {
            get
            {
                return m_Resolution;
            }
            set
            {
                //must check the value==1, else m_Resolution*aspectRatio every live resulution change.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                    AppHelper.SetResolution(pnlMeter, value, true);
                }
            }
        }

        #region -------------system image

        private ImageSource m_ImageNormal;
        private ImageSource m_ImageSelect;

        private bool m_Selected;
        private int m_Value;
        private NxTrackingState m_TrackingState;

        public int Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                m_Value = value;
                SetValue(value);
            }
        }
        /// <summary>
        /// Setting this shows the image at once, even while Selected is true.
        /// </summary>
        public ImageSource ImageNormal
        {
            set
            {
                m_ImageNormal = value;
                SetImage(m_ImageNormal);
            }
            get
            {
                return this.m_ImageNormal;
            }
        }

        public ImageSource ImageSelect
        {
            set
            {
                // Only stored; it appears on the next change of Selected to true.
                m_ImageSelect = value;
            }
            get
            {
                return this.m_ImageSelect;
            }
        }

        public bool Selected
        {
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
            get
            {
                return this.m_Selected;
            }
        }

        /// <summary>
        /// Both image properties and Selected draw through this one brush, so the background always
        /// shows the last image set.
        /// </summary>
        private void SetImage(ImageSource image)
        {
            cmdBackground.ImageSource = image;
        }

        public NxTrackingState TrackingState
        {
            get { return m_TrackingState; }
            set {
                if (m_TrackingState != value)
                {
                    m_TrackingState = value;
                }
            }
        }
        #endregion
        #endregion

        private void cmdButton_Click(object sender, RoutedEventArgs e)
        {
            if (Click != null)
            {
                Click(sender, e);
            }
        }


        #region --------------------IAudioMeter

        public void SetMeterValus(float[] values)
        {
            try
            {
                if (values != null)
                {
                    // Four or more values are read as a quaternion, and only the first four are
                    // used.
                    if (values.Length >= 4)
                    {
                        wavesNXHead.QuaternionRotat(values[0], values[1], values[2], values[3]);
                    }
                    else if (values.Length >= 3)
                    {
                        // Three values set the Y, X and Z angles in that order; a non-null array
                        // with fewer than three values leaves the head unchanged.
                        wavesNXHead.YAngle = values[0];
                        wavesNXHead.XAngle = values[1];
                        wavesNXHead.ZAngle = values[2];
                    }
                }
                else
                {
                    GotoHeadZeroPosition();
                }
            }
            catch (Exception ex)
            {
                // Errors from turning the head go to the app's error handler and are not rethrown
                // to the caller.
                AppHelper.ErrorHandler(ex, true);
            }
        }


        #endregion

        private void cmdImg_Initialized(object sender, EventArgs e)
        {
            // Shows the normal image once the image element is initialized, in case ImageNormal
            // was set before the brush existed.
            SetImage(m_ImageNormal);
        }

        private void SetValue(int value)
        {
            Dispatcher disptacher = this.Dispatcher;
            // A call from a thread other than the UI thread is sent to the UI thread and waits
            // there at Normal priority.
            if (!disptacher.CheckAccess())
            {
                disptacher.Invoke((Action)(() =>
                {
                    SetValue(value);
                }), System.Windows.Threading.DispatcherPriority.Normal);
                return;
            }
        }
    }
}
