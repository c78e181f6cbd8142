/*
 * Shows recordings as a list of RecordingListItem rows. The rows come either from a caller's
 * List<RecordingListItem> bound through ItemsSource or from items put straight into Items, and
 * most methods branch on which of these two modes is active. Every change to the contents ends in
 * ShowContextMenu, so the context menu shows only while the list has records. A new selection
 * collapses the previous row, expands the new one and raises SelectionChanged. While disabled, an
 * overlay grid covers the list and any selection change is reverted to the last selected row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Windows.Input;
using System.IO;
using System.Windows.Interop;

namespace AlriNo.Controls
{
    /// <summary>
    /// Interaction logic for RecordingList.xaml
    /// </summary>
    public partial class RecordingList : UserControl, IWavesControl
    {
        /// <summary>
        /// Raised only while enabled, and only when the newly added selection is exactly a
        /// RecordingListItem.
        /// </summary>
        public event SelectionChangedDelegate SelectionChanged;
        public delegate void SelectionChangedDelegate(RecordingListItem item);

        /// <summary>
        /// Raised only while enabled, and only when a RecordingListItem is selected at the moment
        /// of the double click; the mouse arguments are passed through unchanged.
        /// </summary>
        public event ListDoubleClickDelegate ListDoubleClick;
        public delegate void ListDoubleClickDelegate(RecordingListItem item, MouseButtonEventArgs e);

        public event ContextMenuCommandClickDelegate ContextMenuCommandClick;
        /// <summary>
        /// Names the context menu entry that was clicked; each menu item's Click handler maps to
        /// exactly one of these values.
        /// </summary>
        public enum ContextMenuCommand { cmdPlay, cmdRename, cmdSave, cmdOpenLocation, cmdDelete }
        public delegate void ContextMenuCommandClickDelegate(RecordingListItem item, ContextMenuCommand command);

        // members
        double m_Resolution = 1;

        /// <summary>
        /// Scale factor that takes effect once: the setter acts only while the current value is 1,
        /// multiplying the list width and the menu font size. For example, 1.5 turns a width of 300
        /// into 450, and any later assignment is ignored because the value is no longer 1. Rows
        /// added afterwards receive the same factor.
        /// </summary>
        public double Resolution
        {
            get { return m_Resolution; }
            set
            {
                if (m_Resolution == 1)
                {
                    m_Resolution = value;
                    RecListView.Width = RecListView.Width * m_Resolution;
                    contextMenu.FontSize = contextMenu.FontSize * m_Resolution;
                }
            }
        }


        /// <summary>
        /// The row currently drawn as selected; used to collapse it when another row is chosen and
        /// to restore the selection while disabled.
        /// </summary>
        RecordingListItem m_LastSelectedItem;

        bool m_IsEnable = true;

        /// <summary>
        /// Stores the flag read by the selection and double-click handlers, then shows or hides the
        /// overlay through SetEnable, which may be called from any thread.
        /// </summary>
        public bool Enable
        {
            get { return m_IsEnable; }
            set
            {
                m_IsEnable = value;
                SetEnable(value);
            }
        }


        public RecordingList()
        {
            InitializeComponent();
        }

        #region Properties

        public int SelectedIndex
        {
            get { return RecListView.SelectedIndex; }
            set { RecListView.SelectedIndex = value; }
        }


        public RecordingListItem SelectedItem
        {
            get { return (RecordingListItem)RecListView.SelectedItem; }
            set { RecListView.SelectedItem = value; }
        }

        /// <summary>
        /// get the count of list records
        /// </summary>
        public int RecordsCount
        {
            // Reads the Items view, which reflects ItemsSource when one is bound, so the count is
            // right in both modes.
            get
            {
                int count = 0;
                if (RecListView.Items != null)
                {
                    count = RecListView.Items.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// get the max file index for all records in the list.
        /// this is done to get the next unique file index
        /// </summary>
        public int RecordsMaxIndex
        {
            // Returns the largest metadata FileIndex across all rows, or 0 when the list is empty.
            get
            {
                int maxIndex = 0;
                List<RecordingListItem> recordsList = null;

                if (RecListView.ItemsSource != null)
                {
                    // If the bound source is not a List<RecordingListItem>, the cast yields null
                    // and the result stays 0.
                    recordsList = RecListView.ItemsSource as List<RecordingListItem>;
                }
                else if (RecListView.Items.Count > 0)
                {
                    recordsList = RecListView.Items.OfType<RecordingListItem>().ToList();
                }
                if (recordsList != null && recordsList.Count > 0)
                {
                    // Example: rows with file indexes 3, 7 and 5 give 7.
                    maxIndex = recordsList.Max(p => p.Record.RecordFile.Metadata.FileIndex);
                }
                return maxIndex;
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// WPF refuses direct Items changes while ItemsSource is set, hence the two branches;
        /// detaching the source leaves the caller's list itself untouched.
        /// </summary>
        public void ClearRecords()
        {
            if (RecListView.ItemsSource != null)
            {
                RecListView.ItemsSource = null;
            }
            else
            {
                RecListView.Items.Clear();
            }
            ShowContextMenu();
        }


        /// <summary>
        /// Inserts at position 0, so the newest record is shown first, and always returns 0.
        /// Requires that no ItemsSource is bound, because WPF rejects Items.Insert in that mode.
        /// </summary>
        public int AddRecord(RecordItem record)
        {
            RecordingListItem item = new RecordingListItem(record);
            item.Resolution = m_Resolution;
            // set recording items always in the top of list
            int index = 0;
            RecListView.Items.Insert(index, item);
            ShowContextMenu();
            return index;
        }


        /// <summary>
        /// set records source collection
        /// </summary>
        /// <param name="records"></param>
        public void SetRecordsSource(List<RecordingListItem> records)
        {
            // Items must be empty before binding, or WPF throws. A List raises no change
            // notifications, so later edits to it appear only after RefreshItems.
            RecListView.ItemsSource = records;
            ShowContextMenu();
        }


        public void RefreshItems()
        {
            // Re-reads the bound source so that direct edits to the caller's list show up.
            RecListView.Items.Refresh();
            ShowContextMenu();
        }


        /// <summary>
        /// Appends in the given order at the end of the list, unlike AddRecord, which puts a record
        /// on top; each row gets the current Resolution.
        /// </summary>
        public void AddRecordList(List<RecordItem> records)
        {
            foreach (RecordItem rec in records)
            {
                RecordingListItem item = new RecordingListItem(rec);
                item.Resolution = m_Resolution;
                RecListView.Items.Add(item);
            }
            ShowContextMenu();
        }


        /// <summary>
        /// In bound mode the row is removed from the caller's list and the refresh makes the view
        /// catch up. In direct mode an index at or past the count is ignored.
        /// </summary>
        public void RemoveRecord(int index)
        {
            if (RecListView.ItemsSource != null)
            {
                (RecListView.ItemsSource as List<RecordingListItem>).RemoveAt(index);
            }
            else
            {
                if (index < RecListView.Items.Count)
                {
                    RecListView.Items.RemoveAt(index);
                }
            }
            RefreshItems();
        }


        /// <summary>
        /// Updates only in bound mode. The name becomes the file name without its extension, so
        /// "rec\take2.wav" gives "take2". An empty path or an out-of-range index changes nothing;
        /// in direct mode the method only refreshes.
        /// </summary>
        public void RenameRecord(int index, string path)
        {
            if (RecListView.ItemsSource != null)
            {
                List<RecordingListItem> recordsList = RecListView.ItemsSource as List<RecordingListItem>;
                if (recordsList != null && index < recordsList.Count)
                {
                    if (!string.IsNullOrEmpty(path))
                    {
                        RecordingListItem rec = recordsList[index];
                        rec.Record.Name = Path.GetFileNameWithoutExtension(path);
                        rec.Record.FilePath = path;
                        rec.RefreshItem();
                    }
                }
            }

            RefreshItems();
        }


        /// <summary>
        /// show context menu if there are records in list
        /// </summary>
        private void ShowContextMenu()
        {
            if (RecordsCount > 0)
            {
                contextMenu.Visibility = Visibility.Visible;
            }
            else
            {
                contextMenu.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Off the UI thread, Invoke blocks until the same method has run again on the dispatcher
        /// thread. The overlay grid is visible exactly when the list is disabled.
        /// </summary>
        private void SetEnable(bool enable)
        {
            // invoke when in another thread
            Dispatcher dispatcherObject = this.Dispatcher;
            if (dispatcherObject.CheckAccess())
            {
                if (enable)
                {
                    disableGrid.Visibility = Visibility.Collapsed;
                }
                else
                {
                    disableGrid.Visibility = Visibility.Visible;
                }
            }
            else // another thread
            {
                dispatcherObject.Invoke(DispatcherPriority.Normal,
                (Action)delegate ()
                {
                    this.SetEnable(enable);
                });
            }
        }

        #endregion

        /// <summary>
        /// list item selection changed
        /// </summary>
        private void RecListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (m_IsEnable)
                {
                    if (e.AddedItems.Count > 0)
                    {
                        Object obj = e.AddedItems[0];
                        // The exact type comparison means subclasses of RecordingListItem are not
                        // treated as rows here.
                        if (obj != null && obj.GetType() == typeof(RecordingListItem))
                        {
                            if (m_LastSelectedItem != null)
                            {
                                // Collapsing the previous row before expanding the new one keeps
                                // at most one row expanded.
                                m_LastSelectedItem.RecordSelected = false;
                            }
                            m_LastSelectedItem = obj as RecordingListItem;
                            m_LastSelectedItem.RecordSelected = true;

                            if (SelectionChanged != null)
                            {
                                SelectionChanged(m_LastSelectedItem);
                            }
                        }
                    }
                }
                else
                {
                    // Setting SelectedItem raises this handler again; on that pass the two items
                    // are equal, so the revert stops there. If no row was ever selected, the
                    // selection is cleared.
                    if(RecListView.SelectedItem != m_LastSelectedItem)
                    {
                        RecListView.SelectedItem = m_LastSelectedItem;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions go to AppHelper.ErrorHandler and do not propagate out of the event
                // handler.
                AppHelper.ErrorHandler(ex, true);
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// gets the selecetd record list item. null if no item is selcted in the list
        /// </summary>
        private RecordingListItem GetSelectedRecord()
        {
            object obj = RecListView.SelectedItem;
            if (obj != null && obj.GetType() == typeof(RecordingListItem))
            {
                return obj as RecordingListItem;
            }
            return null;
        }


        /// <summary>
        /// Raised only with a subscriber and a selected row; unlike the double-click path, this
        /// does not check Enable.
        /// </summary>
        private void OnContextMenuCommandClick(ContextMenuCommand command)
        {
            if (ContextMenuCommandClick != null)
            {
                RecordingListItem selItem = GetSelectedRecord();
                if (selItem != null)
                {
                    ContextMenuCommandClick(selItem, command);
                }
            }
        }

        private void cmdSave_Click(object sender, RoutedEventArgs e)
        {
            OnContextMenuCommandClick(ContextMenuCommand.cmdSave);
        }


        private void cmdDelete_Click(object sender, RoutedEventArgs e)
        {
            OnContextMenuCommandClick(ContextMenuCommand.cmdDelete);
        }

        private void cmdPlay_Click(object sender, RoutedEventArgs e)
        {
            OnContextMenuCommandClick(ContextMenuCommand.cmdPlay);
        }

        private void cmdRename_Click(object sender, RoutedEventArgs e)
        {
            OnContextMenuCommandClick(ContextMenuCommand.cmdRename);
        }

        private void cmdOpenLocation_Click(object sender, RoutedEventArgs e)
        {
            OnContextMenuCommandClick(ContextMenuCommand.cmdOpenLocation);
        }

        /// <summary>
        /// Double clicks on empty space pass the selected row, if any, because the row is taken
        /// from the current selection rather than from the click position.
        /// </summary>
        private void RecListView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (m_IsEnable)
            {
                if (ListDoubleClick != null)
                {
                    RecordingListItem selItem = GetSelectedRecord();
                    if (selItem != null)
                    {
                        ListDoubleClick(selItem, e);
                    }
                }
            }
        }
    }
}
