/*
 * Draws one recording as a list row: labels filled from a RecordItem, an icon chosen by record
 * type, and a details panel that expands when the row is marked selected. Setting RecordSelected,
 * setting Record and calling RefreshItem all end in ShowDetails. ShowDetails swaps the panel
 * visibility, label colours and the normal or selected icon and arrow images, so the row's look
 * follows the last selected flag. The owning list sets Resolution after creating a row and toggles
 * RecordSelected on selection changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for RecordingListItem.xaml
    /// </summary>
    public partial class RecordingListItem : UserControl, IWavesControl
    {
        // members
        bool m_RecordSelected;
        /// <summary>
        /// Supplies both the label text and the Type that picks the icon images.
        /// </summary>
        RecordItem m_Record;
        /// <summary>
        /// Height given to the expanded details panel; Resolution scales it, so 50 at a factor of
        /// 1.5 becomes 75.
        /// </summary>
        double m_DetailsHeight = 50;
        double m_Resolution = 1;

        /// <summary>
        /// Applies only while the factor is still 1, so scaling happens at most once; pnlCont is
        /// scaled with the third argument true and the other two panels with false.
        /// </summary>
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    AppHelper.SetResolution(pnlCont, value, true);
                    AppHelper.SetResolution(pnlRecord, value, false);
                    AppHelper.SetResolution(pnlDetails, value, false);
                    m_DetailsHeight = m_DetailsHeight * m_Resolution;
                }
            }
        }

        public bool RecordSelected
        {
            get { return m_RecordSelected; }
            set
            {
                m_RecordSelected = value;
                ShowDetails(value);
            }
        }

        /// <summary>
        /// Replacing the record reloads the labels and then reapplies the current selected or
        /// collapsed look.
        /// </summary>
        public RecordItem Record
        {
            get { return m_Record; }
            set
            {
                m_Record = value;
                LoadFromRecord(value);
                ShowDetails(m_RecordSelected);
            }
        }

        /// <summary>
        /// Starts with an empty RecordItem so that ShowDetails and SetRecTypeImage always have a
        /// record to read.
        /// </summary>
        public RecordingListItem()
        {
            InitializeComponent();
            m_Record = new RecordItem();
        }

        /// <summary>
        /// Loads the labels but does not call ShowDetails, so the details panel keeps its markup
        /// state until RecordSelected is set.
        /// </summary>
        public RecordingListItem(RecordItem record)
        {
            InitializeComponent();
            this.m_Record = record;
            LoadFromRecord(record);
        }

        /// <summary>
        /// refresh the item fields
        /// </summary>
        public void RefreshItem()
        {
            LoadFromRecord(m_Record);
            ShowDetails(m_RecordSelected);
        }

        /// <summary>
        /// load itme from a record
        /// </summary>
        /// <param name="record"></param>
        public void LoadFromRecord(RecordItem record)
        {
            // Labels come from the argument, but SetRecTypeImage reads the m_Record field, so
            // passing a different record mixes its text with the stored record's icon.
            lblRecName.Content = record.Name;
            lblRecDuration.Content = record.Duration;
            lblCreation.Content = record.Creation;
            lblFormat.Content = record.Format;
            lblSize.Content = record.Size;
            SetRecTypeImage();
        }


        /// <summary>
        /// set the image for the item rec type
        /// </summary>
        private void SetRecTypeImage()
        {
            try
            {
                ImageSource recImage = null;
                // A type other than audio or video leaves the icon empty.
                switch (m_Record.Type)
                {
                    case RecordItem.recordType.audio:
                        recImage = new BitmapImage(new Uri(@"/AlriNo;component\Images\Recording\audio_file_icon.png", UriKind.RelativeOrAbsolute));
                        break;

                    case RecordItem.recordType.video:
                        recImage = new BitmapImage(new Uri(@"/AlriNo;component\Images\Recording\movie_file_icon.png", UriKind.RelativeOrAbsolute));
                        break;
                }
                imgRecType.Source = recImage;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }
        }


        /// <summary>
        /// show item details
        /// </summary>
        /// <param name="visible"></param>
        private void ShowDetails(bool visible)
        {
            try
            {
                // Expanded look: details panel at the scaled height, highlighted labels and the
                // selected icon and arrow images.
                if (visible)
                {
                    // panel
                    pnlDetails.Visibility = Visibility.Visible;
                    pnlDetails.Height = m_DetailsHeight;
                    // labels
                    lblRecName.Foreground = AppHelper.GetColorFromHexa("#FF00A3EB");
                    lblRecDuration.Foreground = lblRecName.Foreground;
                    // images
                    if (m_Record.Type == RecordItem.recordType.video)
                    {
                        // Any type other than video, including types with no icon in
                        // SetRecTypeImage, gets the audio image here.
                        imgRecType.Source = new BitmapImage(new Uri(@"/AlriNo;component\Images\Recording\movie_file_icon_selected.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        imgRecType.Source = new BitmapImage(new Uri(@"/AlriNo;component\Images\Recording\audio_file_icon_selected.png", UriKind.RelativeOrAbsolute));
                    }
                    imgListArrow.Source = new BitmapImage(new Uri(@"/AlriNo;component\Images\Recording\recording_list_arrow_expended.png", UriKind.RelativeOrAbsolute));
                }
                else
                {
                    // panel
                    pnlDetails.Visibility = Visibility.Collapsed;
                    pnlDetails.Height = 0;
                    // Background and opacity are reset only when the row collapses.
                    this.Background = Brushes.Transparent;
                    this.Opacity = 1;
                    // labels
                    lblRecName.Foreground = AppHelper.GetColorFromHexa("#EFEFEFEF");
                    lblRecDuration.Foreground = lblRecName.Foreground;
                    //images
                    if (m_Record.Type == RecordItem.recordType.video)
                    {
                        imgRecType.Source = new BitmapImage(new Uri(@"/AlriNo;component\Images\Recording\movie_file_icon.png", UriKind.RelativeOrAbsolute));
                    }
                    else
                    {
                        imgRecType.Source = new BitmapImage(new Uri(@"/AlriNo;component\Images\Recording\audio_file_icon.png", UriKind.RelativeOrAbsolute));
                    }
                    imgListArrow.Source = new BitmapImage(new Uri(@"/AlriNo;component\Images\Recording\recording_list_arrow.png", UriKind.RelativeOrAbsolute));
                }
                // The background panel always follows the details panel, so both show or hide
                // together.
                pnlBackground.Visibility = pnlDetails.Visibility;
            }
            catch (Exception ex)
            {
                AppHelper.ErrorHandler(ex, true);
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // rotate flip to right if rtl
            imgListArrow.FlowDirection = this.FlowDirection;
        }

    }
}
