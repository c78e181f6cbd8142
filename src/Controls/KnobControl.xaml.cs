/*
 * Rotary knob for an integer value. It is drawn by showing one frame from a list of images, chosen
 * by the value's share of the range: 0..100, or -12..12 for pitch shift. A left-button drag
 * captures the mouse, hides the cursor and changes the value in proportion to how far the pointer
 * has moved right and up from the press point, clamped to the range and shown in a label. The drag
 * writes only m_Value, and a 10 ms DispatcherTimer compares it with m_ValueTick and raises
 * ValueChanged with the latest value. The Value setter updates both fields, so programmatic
 * changes raise nothing. When disabled, a single disabled image is rotated to the value's angle
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for KnobControl.xaml
    /// </summary>
    public partial class KnobControl : UserControl, IWavesControlInt
    {
        public delegate void ValueChangedDelegate(KnobControl sender, int value);

        public enum ValueBoxLocation
        {
            BelowKnob,
            AboveKnob
        }

        public event IntValueChangedDelegate ValueChanged;

        private int m_ImagID = 0;
        /// <summary>
        /// Value units per pixel of drag, before scaling to the range; see OnMouseMove.
        /// </summary>
        private double m_MoveStep = 0.5;
        private Point m_MousStart;
        /// <summary>
        /// The override cursor in force at the press, restored when the drag ends or the capture is
        /// lost.
        /// </summary>
        private Cursor m_LastCursor = null;
        private double m_Resolution = 1.0;
        private List<BitmapImage> m_ImagesList = null;
        private ImageSource m_ImageDisabled = null;
        private bool m_IsDisabled = false;
        private bool m_IsTouch = false;
        /// <summary>
        /// The value at the press. Drag offsets are added to it rather than accumulated move by
        /// move.
        /// </summary>
        private int m_StartValue = 0;
        private int m_Value = 0;
        /// <summary>
        /// The last value reported through ValueChanged. The timer raises the event only when
        /// m_Value differs from it.
        /// </summary>
        private int m_ValueTick = 0;
        private int m_MinValue = 0;
        private int m_MaxValue = 100;

        /// <summary>
        /// Distances in pixels that the value label is pushed above or below the knob. Resolution
        /// scales them once.
        /// </summary>
        private double m_ValueLableUp = 30;
        private double m_ValueLableDown = 20;

        private bool m_LoadPitchShiftImages = false;
        private bool m_ShowValueLable = true;
        private DispatcherTimer ValueChangedTimer = null;

        #region IWavesControl

        /// <summary>
        /// Applied only while the field is still 1, and it also scales the label offsets, e.g. 1.5
        /// turns 30 and 20 into 45 and 30.
        /// </summary>
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    m_ValueLableUp = m_ValueLableUp * value;
                    m_ValueLableDown = m_ValueLableDown * value;
                    
                    AppHelper.SetResolution(pnlCont, value, true);
                }
            }
        }

        #endregion
        
        #region Properties
        
        /// <summary>
        /// Replacing the list redraws the knob at the current value. An empty list leaves the
        /// current frame in place.
        /// </summary>
        public List<BitmapImage> ImagesList
        {
            get { return m_ImagesList; }
            set
            {
                m_ImagesList = value;
                SetImageByValue(m_Value);
            }
        }

        public ImageSource ImageSource
        {
            get { return KnobImage.Source; }
            set
            {
                KnobImage.Source = value;
            }
        }

        public ImageSource ImageDisabled
        {
            get { return m_ImageDisabled; }
            set { m_ImageDisabled = value; }
        }

        /// <summary>
        /// Out-of-range values are ignored. Setting m_ValueTick too means the timer sees no change,
        /// so assigning Value does not raise ValueChanged.
        /// </summary>
        public int Value
        {
            get { return m_Value; }
            set
            {
                if (value >= m_MinValue && value <= m_MaxValue)
                {
                    m_Value = m_ValueTick = value;
                    SetImageByValue(m_Value);
                }
            }
        }

        /// <summary>
        /// Kept in a field rather than in IsEnabled. The mouse handlers check it to block drags,
        /// and the knob redraws with either the disabled image or the frame list.
        /// </summary>
        public bool Disabled
        {
    
            get { return m_IsDisabled; }
            set
            {
                m_IsDisabled = value;
                SetImageByValue(m_Value);
            }
        }

        /// <summary>
        /// Assigning this switches the range to -12..12 and sizes the image to 98 pixels scaled by
        /// the current Resolution, so set Resolution first. It must also be set before Loaded,
        /// because the frames are loaded only while the list is empty.
        /// </summary>
        public bool LoadPitchShiftImages
        {
            get { return m_LoadPitchShiftImages; }
            set
            {
                m_LoadPitchShiftImages = value;
                m_MinValue = -12;
                m_MaxValue = 12;
                KnobImage.Width = 98 * m_Resolution;
                KnobImage.Height = 98 * m_Resolution;
            }
        }

        /// <summary>
        /// When false, the label stays hidden during drags.
        /// </summary>
        public bool ShowValueLable
        {
            get { return m_ShowValueLable; }
            set { m_ShowValueLable = value; }
        }

        #endregion
        
        #region Ctor

        public KnobControl()
        {
            InitializeComponent();

            // Starting with an empty list lets the first Loaded load the frames after XAML
            // properties such as LoadPitchShiftImages have been applied.
            ImagesList = new List<BitmapImage>();
            PreviewTouchDown += OnPreviewTouchDown;
            PreviewTouchUp += OnPreviewTouchUp;
            MouseLeftButtonDown += OnMouseLeftButtonDown;
            MouseUp += OnMouseUp;
            MouseMove += OnMouseMove;
            LostMouseCapture += OnLostMouseCapture;
            Unloaded += UserControl_Unloaded;
        }

        #endregion

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // A later Loaded keeps the frames and timer of the first one and restarts the
                // timer that Unloaded stopped.
                if (m_ImagesList.Count == 0)
                    LoadImages();
                SetImageByValue(m_Value);
                if (ValueChangedTimer == null)
                    StartValueChangedTimer();
                else
                    ValueChangedTimer.Start();
                
                // Each Loaded puts the label back below the knob.
                SetValueBoxLocation(ValueBoxLocation.BelowKnob);
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        /// <summary>
        /// Stops the ValueChanged ticks while the control is out of the tree. Loaded restarts the
        /// same timer.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (ValueChangedTimer != null)
                ValueChangedTimer.Stop();
        }

        #region Private Methods

        private void LoadImages()
        {
            string path = "main_";
            // Loops from 0 to lastId inclusive, so the list holds 72 main frames or 73 pitch-shift
            // frames, named with five-digit indexes.
            int lastId = 71;
            if (m_LoadPitchShiftImages)
            {
                lastId = 72;
                path = "pitch_shift\\pitch_shift_";
            }

            for (int x = 0; x <= lastId; x++)
            {
                // A relative pack URI into the AlriNo assembly's resources, e.g. x = 7 gives
                // Images\Knob\main_00007.png.
                Uri uri = new Uri("/AlriNo;component\\Images\\Knob\\" + path + x.ToString("D5") + ".png", UriKind.Relative);
                m_ImagesList.Add(new BitmapImage(uri));
            }
        }

        private void OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            // Lets OnMouseMove tell touch drags from mouse drags when it places the label.
            m_IsTouch = true;
        }

        private void OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            m_IsTouch = false;
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!m_IsDisabled)
            {
                // The current override is saved before the cursor is hidden, so the drag ends with
                // the cursor the app had, which is not necessarily the default.
                m_LastCursor = Mouse.OverrideCursor;
                Mouse.OverrideCursor = Cursors.None;
                
                m_MousStart = Mouse.GetPosition(pnlCont);
                m_StartValue = m_Value;
                // Capture keeps move and up events coming while the pointer is outside the
                // control.
                Mouse.Capture(this);
                if (m_ShowValueLable)
                {
                    lblValue.Visibility = Visibility.Visible;
                }
            }
        }

        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!m_IsDisabled)
            {
                if (lblValue.Visibility == Visibility.Visible)
                {
                    lblValue.Visibility = Visibility.Hidden;
                }

                // Releasing capture also fires LostMouseCapture, which restores the cursor as
                // well.
                Mouse.Capture(null);
                Mouse.OverrideCursor = m_LastCursor;
            }
        }

        /// <summary>
        /// A drag that loses the capture, e.g. to another window, gets no mouse up, so the cursor
        /// hidden at the press is put back here.
        /// </summary>
        private void OnLostMouseCapture(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = m_LastCursor;
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Only moves during a drag that this control started are counted.
            if (Mouse.Captured == this)
            {
                Point MousCurr = Mouse.GetPosition(pnlCont);
                double mouseMove = getMousMoveStep(MousCurr);

                int height = (int)pnlCont.ActualHeight;
                int range = m_MaxValue - m_MinValue;
                // Example: range 0..100, pnlCont 100 high, a drag 40 px right and 20 px up. The
                // step is 60 × 0.5 = 30 and diff is (int)(30 / 100 × 100) = 30, so a press at 50
                // gives 80. Dragging left or down gives a negative diff, and the result is
                // clamped.
                int diff = (int)(mouseMove / height * range);
                
                int newValue = m_StartValue + diff;
                if (newValue < m_MinValue)
                {
                    newValue = m_MinValue;
                }
                if (newValue > m_MaxValue)
                {
                    newValue = m_MaxValue;
                }

                // Only m_Value changes here, and the timer reports it. The frame and the label
                // update at once.
                m_Value = newValue;

                setImageFromList(m_Value);

                lblValue.Content = m_Value.ToString();

                double halfHeight = this.Height / 2;
                // For touch, a point below half the control's Height puts the label above the
                // knob. Otherwise it goes below.
                if (m_IsTouch && MousCurr.Y > halfHeight)
                {
                    SetValueBoxLocation(ValueBoxLocation.AboveKnob);
                }
                else
                {
                    SetValueBoxLocation(ValueBoxLocation.BelowKnob);
                }
            }
        }

        /// <summary>
        /// Ticks every 10 ms on the UI thread, so many move events between ticks produce one
        /// ValueChanged with the latest value.
        /// </summary>
        private void StartValueChangedTimer()
        {
            ValueChangedTimer = new DispatcherTimer();
            ValueChangedTimer.Tick += ValueChangedTimer_Tick;
            ValueChangedTimer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            ValueChangedTimer.Start();
        }

        private void ValueChangedTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                if (m_Value != m_ValueTick)
                {
                    m_ValueTick = m_Value;
                    OnValueChanged(m_Value);
                }
            }
            catch(Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }

        private void OnValueChanged(int value)
        {
            if (ValueChanged != null) ValueChanged(this, value);
        }

        /// <summary>
        /// Maps the value onto frame indexes 0..Count-1. With 72 frames and range 0..100, value 50
        /// gives 71 × 0.5 = 35.5, truncated to frame 35, and value 100 gives frame 71. With 73
        /// pitch frames, value 0 in -12..12 gives 72 × 0.5, which is frame 36.
        /// </summary>
        private void setImageFromList(int value)
        {
            if (ImagesList != null && ImagesList.Count > 0)
            {
                int imagesCount = ImagesList.Count - 1;
                double range = m_MaxValue - m_MinValue;
                double cur = value - m_MinValue;
                double perc = cur / range;
                int newID = (int)(imagesCount * perc);

                BitmapImage newImage = ImagesList[newID];
                KnobImage.Source = newImage;
                m_ImagID = newID;
            }
        }

        /// <summary>
        /// Right and up both count as positive. Screen Y grows downward, so the press Y minus the
        /// current Y is positive for an upward move. The summed pixels are then scaled by
        /// m_MoveStep.
        /// </summary>
        private double getMousMoveStep(Point mouse)
        {
            double x = mouse.X - m_MousStart.X;
            double y = m_MousStart.Y - mouse.Y;

            double pixels = x + y;
            double step = pixels * m_MoveStep;
            
            return step;
        }

        /// <summary>
        /// Runs on the UI thread and passes calls from other threads synchronously through the
        /// Dispatcher. When enabled, it shows the frame for the value and resets the rotation to 0.
        /// When disabled, it shows the one disabled image, rotated.
        /// </summary>
        private void SetImageByValue(int value)
        {
            Dispatcher dispatcher = Dispatcher;
            if (dispatcher.CheckAccess())
            {
                double newAngle = 0;
                if (m_IsDisabled)
                {
                    KnobImage.Source = m_ImageDisabled;

                    double minAngle = -140;
                    double angleRange = 140 - minAngle;
                    double valueRange = m_MaxValue - m_MinValue;
                    // The disabled angle spans 280 degrees scaled by value / range. For 0..100,
                    // value 25 gives 280 × 0.25 = 70, shifted by -140 to -70. For pitch shift the
                    // shift is skipped, so -6 in -12..12 gives 280 × -0.25 = -70, and 0 stays
                    // upright.
                    double pos = value / valueRange;
                    newAngle = angleRange * pos;

                    if (!m_LoadPitchShiftImages)
                    {
                        newAngle += minAngle;
                    }
                }
                else
                {
                    setImageFromList(value);
                }

                RotateTransform rotateTransform = new RotateTransform(newAngle);
                KnobImage.RenderTransform = rotateTransform;
            }
            else
            {
                dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    SetImageByValue(value);
                }));
            }
        }
        
        /// <summary>
        /// Alignment is checked first, so repeated calls from every mouse move leave the label
        /// alone unless the side changes. The negative margin pushes the label past the knob's edge
        /// by the scaled offset.
        /// </summary>
        private void SetValueBoxLocation(ValueBoxLocation location)
        {
            switch (location)
            {
                case ValueBoxLocation.BelowKnob:
                    if (lblValue.VerticalAlignment != VerticalAlignment.Bottom)
                    {
                        lblValue.VerticalAlignment = VerticalAlignment.Bottom;
                        lblValue.Margin = new Thickness(0, 0, 0, -m_ValueLableDown);
                    }
                    break;

                case ValueBoxLocation.AboveKnob:
                    if (lblValue.VerticalAlignment != VerticalAlignment.Top)
                    {
                        lblValue.VerticalAlignment = VerticalAlignment.Top;
                        lblValue.Margin = new Thickness(0, -m_ValueLableUp, 0, 0);
                    }
                    break;
            }
        }
        #endregion
    }
}
