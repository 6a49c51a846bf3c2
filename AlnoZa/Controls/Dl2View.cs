/*
 * Wraps a details-mode ListView where each row's Tag is the DliItem it shows. Refresh is the
 * single way rows are built and updated from the public Items list. It marshals to the UI thread
 * and skips work while rows are hidden. It rebuilds rows when asked or when the counts differ, and
 * otherwise only rewrites the texts of existing rows. Mouse, key, selection and check events on
 * the inner list are translated into RowAction events that carry the item and an action type.
 * Changes made to Items show up only after a call to Refresh.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.Controls
{
    /// <summary>What the user did on a row of a Dl2View.</summary>
    public enum ListItemActionType
    {
        Click, DoubleClick, DoubleClickCtrl, MouseRightButtonClicked, ComboIndexChanged, SelectedStateChanged,
        CheckClicked, TitleChanged, RemoveButtonClicked, StartButtonClicked, PauseButtonClicked, StopButtonClicked,
        FormatButtonClicked, LearnMoreButtonClicked, CancelOpeningClick, OutputFolderButtonClicked, PlayButtonClicked
    }

    /// <summary>
    /// The download list: one row a DliItem, showing its title, state or status, progress and
    /// size. The rows are refreshed from Items on Refresh; what the user does on a row is raised as
    /// RowAction.
    /// </summary>
    public partial class Dl2View : UserControl
    {
        public enum ParentEvent { Activated, Deactivated }

        public class RowActionEventArgs : EventArgs
        {
            /// <summary>
            /// Param carries extra data for some actions; CheckClicked passes the new checked state
            /// as a boxed bool.
            /// </summary>
            public RowActionEventArgs(ListItemActionType actionType, DliItem item, object param = null)
            {
                ActionType = actionType;
                Item = item;
                Param = param;
            }

            public ListItemActionType ActionType;
            public DliItem Item;
            public object Param;
        }

        public class DliItemCollection : List<DliItem>
        {
            public void Remove(DliItem item, bool refresh)
            {
                Remove(item);
            }

            /// <summary>Moves the item by delta places, staying inside the list.</summary>
            public void Move(DliItem item, int delta)
            {
                // Items are found by Equals, and an item that is not in the list is ignored.
                int index = IndexOf(item);
                if (index < 0)
                {
                    return;
                }
                // The target is clamped against the count before removal, so it is always a valid
                // insert position. With 5 items, moving index 3 by +4 gives min(4, 7) = 4, the end
                // of the list, and moving it by -10 gives 0.
                int target = Math.Max(0, Math.Min(Count - 1, index + delta));
                RemoveAt(index);
                Insert(target, item);
            }
        }

        private readonly ListView view;
        /// <summary>
        /// While this is false, Refresh returns at once, leaving the rows stale.
        /// </summary>
        private bool showItems = true;
        /// <summary>
        /// Check boxes appear only when this and CheckingMode are both true.
        /// </summary>
        private bool checksEnabled = true;
        private ILogWriter log;

        /// <summary>
        /// Rows follow this list only after a call to Refresh.
        /// </summary>
        public DliItemCollection Items = new DliItemCollection();

        public event EventHandler<RowActionEventArgs> RowAction;

        public bool RefreshUpdateOnItemCountChanged { get; set; }
        public bool Blind { get; set; }
        public bool CheckingMode { get; set; }
        public bool DisplayProgressInStatus { get; set; }
        public bool HistoryMode { get; set; }
        public Image ItemBackgroundImage { get; set; }
        public float Position { get; set; }
        public bool IsEditing { get { return false; } }

        public Dl2View()
        {
            view = new ListView();
            view.Dock = DockStyle.Fill;
            view.View = View.Details;
            view.FullRowSelect = true;
            view.HideSelection = false;
            // These four columns match the four SubItems that UpdateRow fills.
            view.Columns.Add("Title", 260);
            view.Columns.Add("Status", 140);
            view.Columns.Add("Progress", 70);
            view.Columns.Add("Size", 80);
            view.MouseClick += OnViewMouseClick;
            view.MouseDoubleClick += OnViewMouseDoubleClick;
            // The item passed is null when the selection was cleared.
            view.SelectedIndexChanged += (sender, e) => RaiseRowAction(ListItemActionType.SelectedStateChanged, GetSelectedItem(), null);
            view.ItemChecked += OnViewItemChecked;
            view.KeyDown += OnViewKeyDown;
            Controls.Add(view);
        }

        public IList<DliItem> SelectedItems
        {
            get
            {
                // Returns a new list in row order, so it stays unchanged by later selection
                // changes.
                List<DliItem> selected = new List<DliItem>();
                foreach (ListViewItem row in view.SelectedItems)
                {
                    selected.Add((DliItem)row.Tag);
                }
                return selected;
            }
        }

        public DliItem GetSelectedItem()
        {
            return view.SelectedItems.Count > 0 ? (DliItem)view.SelectedItems[0].Tag : null;
        }

        public int FocusedIndex
        {
            // Returns -1 when no row has focus.
            get { return view.FocusedItem != null ? view.FocusedItem.Index : -1; }
        }

        /// <summary>
        /// Hides Control.Focused so that it reports the inner list's focus instead of this
        /// container's.
        /// </summary>
        public new bool Focused
        {
            get { return view.Focused; }
        }

        public int ScrollerWidth
        {
            get { return SystemInformation.VerticalScrollBarWidth; }
        }

        /// <summary>How many rows fit in the visible part of the list.</summary>
        public int VisibleCount
        {
            get
            {
                // Uses the first row's height when there is one, and an estimate of font height
                // plus 4 otherwise. For example, a 200-pixel client with 17-pixel rows gives 11.
                // The Max calls guarantee at least 1 and prevent division by zero.
                int rowHeight = view.Items.Count > 0 ? view.GetItemRect(0).Height : Font.Height + 4;
                return Math.Max(1, view.ClientSize.Height / Math.Max(1, rowHeight));
            }
        }

        public void SetLogger(ILogWriter logWriter)
        {
            log = logWriter;
        }

        public void SetItems(IList<DliItem> items)
        {
            Items.Clear();
            Items.AddRange(items);
            Refresh(true);
        }

        public void SetChecksEnabled(bool enabled)
        {
            checksEnabled = enabled;
            Refresh(true);
        }

        /// <summary>Rows are redrawn only while this is true; false hides them during bulk changes.</summary>
        public void ShowItems(bool show)
        {
            showItems = show;
            if (show)
            {
                Refresh(true);
            }
        }

        public override void Refresh()
        {
            Refresh(false);
        }

        /// <summary>Brings the rows up to date with Items; rebuild also redoes their order.</summary>
        public void Refresh(bool rebuild)
        {
            if (InvokeRequired)
            {
                // A call from another thread is queued to the UI thread and returns before the
                // rows change.
                BeginInvoke(new Action<bool>(Refresh), rebuild);
                return;
            }
            if (!showItems)
            {
                return;
            }
            // BeginUpdate and EndUpdate suspend drawing while rows are rebuilt and rewritten.
            view.BeginUpdate();
            // Set before the rows are touched, because UpdateRow syncs check marks only while
            // CheckBoxes is on.
            view.CheckBoxes = CheckingMode && checksEnabled;
            // When the counts match and rebuild is false, the existing rows keep their Tags and
            // only their texts change. A caller that replaces or reorders Items at the same length
            // must therefore pass true.
            if (rebuild || view.Items.Count != Items.Count)
            {
                // The selection is captured by item before clearing and restored on the new rows.
                List<DliItem> selected = new List<DliItem>(SelectedItems);
                view.Items.Clear();
                foreach (DliItem item in Items)
                {
                    ListViewItem row = new ListViewItem(new string[4]);
                    row.Tag = item;
                    // Removing the handler before adding it keeps exactly one subscription per
                    // item across repeated rebuilds.
                    item.TitleEdited -= OnItemTitleEdited;
                    item.TitleEdited += OnItemTitleEdited;
                    view.Items.Add(row);
                    row.Selected = selected.Contains(item);
                }
            }
            foreach (ListViewItem row in view.Items)
            {
                UpdateRow(row);
            }
            view.EndUpdate();
            base.Refresh();
        }

        private void UpdateRow(ListViewItem row)
        {
            DliItem item = (DliItem)row.Tag;
            row.SubItems[0].Text = string.IsNullOrEmpty(item.Title) ? item.Url : item.Title;
            row.SubItems[1].Text = StatusText(item);
            // The fraction is truncated and a zero value shows blank; for example, 42.7 shows
            // "42%".
            row.SubItems[2].Text = item.Progress > 0 ? ((int)item.Progress).ToString() + "%" : "";
            row.SubItems[3].Text = item.EstimatedSize ?? "";
            // The check mark is set only when it differs, and OnViewItemChecked ignores the event
            // this raises because the values then match.
            if (view.CheckBoxes && row.Checked != item.Checked)
            {
                row.Checked = item.Checked;
            }
        }

        /// <summary>The row's status: the item's own text, a failed item's error text, else its state.</summary>
        private string StatusText(DliItem item)
        {
            DliItemInfo info = item.UserData as DliItemInfo;
            // A failed item with no Status text shows the last error message kept in its
            // DliItemInfo user data.
            if (item.State == DliItem.ItemState.Failed && string.IsNullOrEmpty(item.Status) && info != null && !string.IsNullOrEmpty(info.LastErrorMessage))
            {
                return info.LastErrorMessage;
            }
            // Status is shown only when it is non-empty and DisplayProgressInStatus is on;
            // otherwise the state name is shown.
            return string.IsNullOrEmpty(item.Status) || !DisplayProgressInStatus ? item.State.ToString() : item.Status;
        }

        public void NotifyParentEvent(ParentEvent parentEvent)
        {
            // Deactivated needs no action; activation updates the row texts without rebuilding.
            if (parentEvent == ParentEvent.Activated)
            {
                Refresh(false);
            }
        }

        public void OnCultureChanged(string culture)
        {
            // Rebuilds every row so that all texts are regenerated.
            Refresh(true);
        }

        public void SelectItem(DliItem item)
        {
            foreach (ListViewItem row in view.Items)
            {
                // Rows are matched by reference, and every other row is deselected.
                row.Selected = row.Tag == item;
                if (row.Selected)
                {
                    row.Focused = true;
                    row.EnsureVisible();
                }
            }
        }

        /// <summary>Selects the row under the screen point, if any.</summary>
        public void SelectItemAtPoint(Point screenPoint)
        {
            // The point is converted from screen to list coordinates before the hit test.
            ListViewItem row = view.GetItemAt(view.PointToClient(screenPoint).X, view.PointToClient(screenPoint).Y);
            if (row != null)
            {
                SelectItem((DliItem)row.Tag);
            }
        }

        /// <summary>The screen point where a menu for the item's row opens.</summary>
        public Point GetRowSpecialPoint(DliItem item)
        {
            foreach (ListViewItem row in view.Items)
            {
                if (row.Tag == item)
                {
                    Rectangle bounds = row.Bounds;
                    // Returns a point 20 pixels in from the row's left edge at its bottom edge, in
                    // screen coordinates.
                    return view.PointToScreen(new Point(bounds.Left + 20, bounds.Bottom));
                }
            }
            // An item with no row falls back to this control's top-left corner on screen.
            return PointToScreen(Point.Empty);
        }

        /// <summary>Scrolls to the first row that is being worked on.</summary>
        public void JumpToCurrent()
        {
            foreach (ListViewItem row in view.Items)
            {
                DliItem.ItemState state = ((DliItem)row.Tag).State;
                // Only the first row in view order that is downloading, converting or processing
                // is scrolled to.
                if (state == DliItem.ItemState.Downloading || state == DliItem.ItemState.Converting || state == DliItem.ItemState.Processing)
                {
                    row.EnsureVisible();
                    return;
                }
            }
        }

        private void RaiseRowAction(ListItemActionType actionType, DliItem item, object param)
        {
            if (RowAction != null)
            {
                RowAction(this, new RowActionEventArgs(actionType, item, param));
            }
        }

        /// <summary>A row's title edited by the user is raised as TitleChanged while the item is listed here.</summary>
        private void OnItemTitleEdited(object sender, EventArgs e)
        {
            // Handlers stay attached to items removed from Items, so this check drops edits from
            // rows no longer listed.
            if (Items.Contains((DliItem)sender))
            {
                RaiseRowAction(ListItemActionType.TitleChanged, (DliItem)sender, null);
            }
        }

        private DliItem ItemAt(MouseEventArgs e)
        {
            ListViewItem row = view.GetItemAt(e.X, e.Y);
            return row != null ? (DliItem)row.Tag : null;
        }

        private void OnViewMouseClick(object sender, MouseEventArgs e)
        {
            DliItem item = ItemAt(e);
            if (item == null)
            {
                return;
            }
            // The event is raised before the context menu opens, and clicks on empty space raise
            // nothing.
            RaiseRowAction(e.Button == MouseButtons.Right ? ListItemActionType.MouseRightButtonClicked : ListItemActionType.Click, item, null);
            if (e.Button == MouseButtons.Right && ContextMenuStrip != null)
            {
                ContextMenuStrip.Show(view, e.Location);
            }
        }

        private void OnViewMouseDoubleClick(object sender, MouseEventArgs e)
        {
            DliItem item = ItemAt(e);
            if (item != null)
            {
                // Ctrl held during the double click selects DoubleClickCtrl.
                RaiseRowAction((ModifierKeys & Keys.Control) != 0 ? ListItemActionType.DoubleClickCtrl : ListItemActionType.DoubleClick, item, null);
            }
        }

        private void OnViewItemChecked(object sender, ItemCheckedEventArgs e)
        {
            DliItem item = (DliItem)e.Item.Tag;
            // The comparison stops a check mark set by UpdateRow from being reported back as a
            // user click.
            if (item != null && item.Checked != e.Item.Checked)
            {
                item.Checked = e.Item.Checked;
                RaiseRowAction(ListItemActionType.CheckClicked, item, e.Item.Checked);
            }
        }

        /// <summary>Enter starts the selected row's download, Delete removes it.</summary>
        private void OnViewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys act only on the first selected row, and nothing happens when no row is
            // selected.
            DliItem item = GetSelectedItem();
            if (item == null)
            {
                return;
            }
            if (e.KeyCode == Keys.Enter)
            {
                RaiseRowAction(ListItemActionType.StartButtonClicked, item, null);
            }
            else if (e.KeyCode == Keys.Delete)
            {
                RaiseRowAction(ListItemActionType.RemoveButtonClicked, item, null);
            }
        }
    }
}
