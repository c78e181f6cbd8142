/*
 * A video player control wraps a media element with play, pause, stop, rewind and forward buttons
 * and a position/duration label. A 100 ms DispatcherTimer, set up once in the constructor,
 * refreshes the label and buttons on each tick while a clip plays. Whether the timer is enabled
 * also serves as the playing flag, so every path that ends playback stops the timer before the
 * final SetStatus call. Resolution scales the content and button panels once.
 */
namespace AlriNo.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;   

    public partial class VideoPanel : UserControl, IWavesControl
    {
        //==========================================================================================
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                // The scaling is applied only while the stored value is still 1. Setting 1.5 and
                // then 2 leaves 1.5 in effect. Setting 1 keeps the guard open for a later value.
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                    AppHelper.SetResolution(pnlButtons, value, false);
                }
            }
        }

        //==========================================================================================
        private DispatcherTimer m_StatusTimer = new DispatcherTimer();
        /// <summary>
        /// The number of seconds each rewind or forward click moves the position.
        /// </summary>
        private int m_PositionStep = 2;
        private double m_Resolution = 1;

        //==========================================================================================
        public VideoPanel()
        {
            InitializeComponent();
            // The constructor is the only caller of SetMedia, so the Tick handler is attached
            // exactly once.
            SetMedia();
        }

        //==========================================================================================
        public void Play()
        {
            // The timer starts before playback and is stopped in Pause, Stop and MediaEnded.
            m_StatusTimer.Start();
            mediaElement.Play();
        }

        //==========================================================================================
        public void Pause()
        {
            mediaElement.Pause();
            // The timer is stopped before SetStatus so that IsPlaying returns false and the play
            // button shows again.
            m_StatusTimer.Stop();
            SetStatus();
        }

        //==========================================================================================
        public void Stop()
        {
            // The same order as in Pause: stop the timer, then refresh once so the buttons and
            // label show the stopped state.
            mediaElement.Stop();
            m_StatusTimer.Stop();
            SetStatus();
        }

        //==========================================================================================
        private void SetMedia()
        {
            try
            {
                // At 100 ms the time label updates about ten times a second during playback.
                m_StatusTimer.Interval = TimeSpan.FromMilliseconds(100);
                m_StatusTimer.Tick += m_StatusTimer_Tick;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        //==========================================================================================
        private void m_StatusTimer_Tick(object sender, EventArgs e)
        {
            SetStatus();
        }

        //==========================================================================================
        private bool IsPlaying()
        {
            // The status timer runs only from Play until Pause, Stop or the clip's end, on the UI
            // thread. A paused, stopped or unopened clip reports false.
            return (m_StatusTimer.IsEnabled);
        }

        //==========================================================================================
        private void SetStatus()
        {
            // With no Source set, the buttons and label keep whatever state they already had.
            if (mediaElement.Source != null)
            {
                Visibility play, pause;

                if (IsPlaying())
                {
                    play = Visibility.Hidden;
                    pause = Visibility.Visible;
                }
                else
                {
                    play = Visibility.Visible;
                    pause =  Visibility.Hidden;
                }

                // The visibility is assigned only when it changes, so ticks that show the same
                // state don't set the property again.
                if (btnPlay.Visibility != play)
                {
                    btnPlay.Visibility = play;
                }

                if (btnPause.Visibility != pause)
                {
                    btnPause.Visibility = pause;
                }

                // This placeholder is shown until the media reports a duration.
                string timeString = "00:00 / 00:00";

                // HasTimeSpan stays false until the media has opened and its length is known.
                if (mediaElement.NaturalDuration.HasTimeSpan)
                {
                    // The ticks are turned into a DateTime counted from year one so "mm:ss" can
                    // format them. For example, a position of 75 s and a length of 200 s read
                    // "01:15 / 03:20".
                    timeString = string.Format("{0} / {1}",
                        new System.DateTime(mediaElement.Position.Ticks).ToString("mm:ss"),
                        new System.DateTime(mediaElement.NaturalDuration.TimeSpan.Ticks).ToString("mm:ss"));
                }

                lblStatus.Content = timeString;
            }
        }

        //==========================================================================================
        private void btnPlay_Click(object sender, RoutedEventArgs e)
        {
            Play();
        }

        //==========================================================================================
        private void btnPause_Click(object sender, RoutedEventArgs e)
        {
            Pause();
        }

        //==========================================================================================
        private void btnStop_Click(object sender, RoutedEventArgs e)
        {
            Stop();
        }

        //==========================================================================================
        private void btnRewind_Click(object sender, RoutedEventArgs e)
        {
            // SetStatus refreshes the label at once, because the timer is not running when the
            // clip is paused or stopped. For example, a position of 10 s becomes 8 s.
            mediaElement.Position -= TimeSpan.FromSeconds(m_PositionStep);
            SetStatus();
        }

        //==========================================================================================
        private void btnForward_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Position += TimeSpan.FromSeconds(m_PositionStep);
            SetStatus();
        }

        //==========================================================================================
        private void mediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // The end of a clip is handled like Stop, which returns the position to the start and
            // shows the play button again.
            mediaElement.Stop();
            m_StatusTimer.Stop();
            SetStatus();
        }
        //==========================================================================================
    }
}
