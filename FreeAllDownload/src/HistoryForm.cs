/*
 * Shows the download history in a Dl2View list inside an owned window that stays out of the
 * taskbar and is hidden instead of closed, so one instance can be shown again and again.
 * ShowHistory takes the caller's item list and a property provider. It sorts the list newest first
 * and marks where the day changes, and the form keeps working on that same list object when items
 * are removed or a search filter is applied. Re-download, export and clear requests go out through
 * events. The window's height and position are saved to the provider on closing and restored when
 * shown, and WM_GETMINMAXINFO handling fixes the width.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;
using DownloadHelpers;
using ItemComparers;

namespace FreeAllDownload
{
    public class HistoryForm : LocalizableForm
    {
        private Form ownerForm;

        /// <summary>
        /// The same list object passed to ShowHistory, sorted in place and shrunk by RemoveItems,
        /// so the caller's list changes too; it must be a List&lt;DliItem&gt; for the sort cast.
        /// </summary>
        private IList<DliItem> historyItems;

        /// <summary>
        /// Replaced by each RemoveItems call, so after a removal it holds exactly the batch just
        /// removed.
        /// </summary>
        private IList<DliItem> itemsToRemove;

        /// <summary>
        /// Set while FilterItems is building its result; a call arriving during that pass sets
        /// filterRestartRequested, which stops the running loop at its next item.
        /// </summary>
        private bool isFiltering;

        private bool filterRestartRequested;

        /// <summary>
        /// Assigned in ShowHistory and read by Shown, FormClosing and RemoveItems, so ShowHistory
        /// must run before the form is shown.
        /// </summary>
        private PropsProvider propsProvider;

        private IContainer components;

        private Dl2View dl2View;

        private ContextMenuStrip contextMenu;

        private ToolStripMenuItem redownloadMenuItem;

        private ToolStripSeparator separator1;

        private ToolStripMenuItem removeMenuItem;

        private ToolStripMenuItem clearMenuItem;

        private Label lineLabel;

        private Panel headerPanel;

        private LinkLabel clearHistoryLink;

        private Label searchLabel;

        private SearchTextBox searchTextBox;

        private ToolStripSeparator separator2;

        private ToolStripMenuItem exportMenuItem;

        /// <summary>
        /// Raised once per selected item, with that item's URL.
        /// </summary>
        public event VoidStringDelegate RedownloadActionClick;

        public event VoidDelegate ExportHistory;

        /// <summary>
        /// Raised before the view is emptied; the form itself only clears the view, not
        /// historyItems.
        /// </summary>
        public event VoidDelegate ClearHistory;

        public IList<DliItem> HistoryItems
        {
            get
            {
                return this.historyItems;
            }
        }

        public IList<DliItem> ItemsToRemove
        {
            get
            {
                return this.itemsToRemove;
            }
        }

        public HistoryForm(Form owner)
        {
            this.ownerForm = owner;
            this.itemsToRemove = new List<DliItem>();
            this.InitializeComponent();
            // The smallest size is the one OnGetMinMaxInfo gives the window system; the form's
            // resources do not set it here.
            this.MinimumSize = new Size(Main.MaximizedModeMaxWidth, 385);
        }

        /// <summary>
        /// Message 36 is WM_GETMINMAXINFO; it is fully answered here and returns without calling
        /// base.WndProc, so default processing never overrides the limits.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            int msg = m.Msg;

            if (msg == 36)
            {
                HistoryForm.OnGetMinMaxInfo(m.HWnd, m.LParam);
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// Reads the MINMAXINFO the system passed, fills it only when a monitor is found, and
        /// always writes it back. Minimum and maximum track widths are both MaximizedModeMaxWidth,
        /// so the user can change only the height, between 385 and 1280.
        /// </summary>
        private static void OnGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            MINMAXINFO minmaxinfo = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
            IntPtr intPtr = WinApiGraphics.MonitorFromWindow(hwnd, 2U);
            if (intPtr != IntPtr.Zero)
            {
                WinApiGraphics.MONITORINFO monitorInfo = default(WinApiGraphics.MONITORINFO);
                WinApiGraphics.GetMonitorInfo(intPtr, ref monitorInfo);
                minmaxinfo.ptMaxPosition.X = Main.MaximizedModeLeft;
                minmaxinfo.ptMaxPosition.Y = 0;
                minmaxinfo.ptMaxSize.X = Main.MaximizedModeMaxWidth;
                minmaxinfo.ptMaxSize.Y = Screen.PrimaryScreen.Bounds.Height - 36;
                minmaxinfo.ptMaxTrackSize = new POINT(Main.MaximizedModeMaxWidth, 1280);
                minmaxinfo.ptMinTrackSize = new POINT(Main.MaximizedModeMaxWidth, 385);
            }
            Marshal.StructureToPtr(minmaxinfo, lParam, true);
        }

        /// <summary>
        /// With a null or empty list the view is cleared and the fields replaced, but the form is
        /// not shown. The closing handler is added again on each showing because it removes itself.
        /// </summary>
        public void ShowHistory(IList<DliItem> historyItems, PropsProvider provider)
        {
            this.propsProvider = provider;
            this.historyItems = historyItems;
            this.dl2View.Items.Clear();
            if (this.historyItems == null || this.historyItems.Count == 0)
            {
                return;
            }
            this.SortHistoryItems(historyItems);
            this.dl2View.SetItems(historyItems);
            base.Location = new Point(this.ownerForm.Left + 50, this.ownerForm.Top + 120);
            base.Height = base.MinimumSize.Height;
            this.PositionClearLink();
            FormClosing += new FormClosingEventHandler(this.HistoryForm_FormClosing);
            base.Show(this.ownerForm);
        }

        /// <summary>
        /// Keeps only Completed items, in their original order, in a new list.
        /// </summary>
        private IList<DliItem> GetCompletedItems(IList<DliItem> historyItems)
        {
            IList<DliItem> list = new List<DliItem>();
            foreach (DliItem item in historyItems)
            {
                if (item.State == DliItem.ItemState.Completed)
                {
                    list.Add(item);
                }
            }
            return list;
        }

        /// <summary>
        /// Sorts in place, newest download first, then flags an item to paint its date when it is
        /// first or its calendar day differs from the item before it. For example, two items from
        /// one day followed by one from the previous day give true, false, true. Every item's
        /// UserData must be a DliItemInfo.
        /// </summary>
        private void SortHistoryItems(IList<DliItem> historyItems)
        {
            DateTime dateTime;
            if (historyItems == null || historyItems.Count < 1)
            {
                return;
            }
            ItemComparer comparer = new ItemComparer();
            comparer.SortOrder = SortOrder.Descending;
            comparer.SortType = MediaFormatHelper.SortType.ByDownloadDate;
            (historyItems as List<DliItem>).Sort(comparer);
            dateTime = (historyItems[0].UserData as DliItemInfo).DownloadDate;
            foreach (DliItem item in historyItems)
            {
                DateTime downloadDate = (item.UserData as DliItemInfo).DownloadDate;
                (item.UserData as DliItemInfo).DownloadDateShouldBePainted = historyItems.IndexOf(item) == 0 || dateTime.Date != downloadDate.Date;
                dateTime = downloadDate;
            }
        }

        /// <summary>
        /// Refilters on every keystroke, then returns focus to the search box after the view is
        /// rebuilt.
        /// </summary>
        private void SearchTextBox_TextChanged(object sender, EventArgs e)
        {
            this.FilterItems();
            this.searchTextBox.Focus();
        }

        /// <summary>
        /// Only the view is emptied; historyItems keeps its contents unless a ClearHistory handler
        /// changes that shared list.
        /// </summary>
        private void ClearMenuItem_Click(object sender, EventArgs e)
        {
            if (this.ClearHistory != null)
            {
                this.ClearHistory();
            }
            this.dl2View.ShowItems(false);
            this.dl2View.Items.Clear();
            this.dl2View.ShowItems(true);
            this.dl2View.Refresh(true);
        }

        private void RedownloadMenuItem_Click(object sender, EventArgs e)
        {
            foreach (DliItem current in this.dl2View.SelectedItems)
            {
                if (this.RedownloadActionClick != null)
                {
                    this.RedownloadActionClick(current.Url);
                }
            }
        }

        /// <summary>
        /// Copies the selection into a separate list, which RemoveItems then keeps as
        /// ItemsToRemove.
        /// </summary>
        private void RemoveMenuItem_Click(object sender, EventArgs e)
        {
            IList<DliItem> list = new List<DliItem>();
            foreach (DliItem current in this.dl2View.SelectedItems)
            {
                list.Add(current);
            }
            this.RemoveItems(list);
        }

        private void ExportMenuItem_Click(object sender, EventArgs e)
        {
            if (this.ExportHistory != null)
            {
                this.ExportHistory();
            }
        }

        /// <summary>
        /// A null list means every item currently in the view. When the batch has more than one
        /// item, the view index of its last item is remembered for reselection afterwards. Example:
        /// in 10 rows, removing rows 3, 4 and 5 remembers 5, and row 5 of the remaining 7 is
        /// selected. Removing rows 8 and 9 remembers 9, which is clamped to 7. Rebuilding from
        /// historyItems shows all remaining items, not a filtered subset. Artwork is processed per
        /// item only when SaveCover is off.
        /// </summary>
        private void RemoveItems(IList<DliItem> itemsToRemove)
        {
            this.itemsToRemove.Clear();
            if (itemsToRemove == null)
            {
                itemsToRemove = new List<DliItem>();
                foreach (DliItem item in this.dl2View.Items)
                {
                    itemsToRemove.Add(item);
                }
            }
            this.itemsToRemove = itemsToRemove;
            int focusedIndex = -1;
            if (itemsToRemove.Count > 1)
            {
                focusedIndex = this.dl2View.Items.IndexOf(itemsToRemove[itemsToRemove.Count - 1]);
            }
            this.dl2View.ShowItems(false);
            foreach (DliItem item2 in itemsToRemove)
            {
                this.dl2View.Items.Remove(item2, true);
                this.historyItems.Remove(item2);
                if (!this.propsProvider.getBool(Main.PropertyNames.SaveCover.ToString()))
                {
                    DownloadUtilities.ProcessItemArtwork(item2);
                }
            }
            this.SortHistoryItems(this.historyItems);
            this.dl2View.SetItems(this.historyItems);
            this.dl2View.ShowItems(true);
            this.dl2View.Refresh(true);
            // A focused view with a valid focus index wins over the remembered index.
            if (this.dl2View.Focused && this.dl2View.FocusedIndex >= 0)
            {
                this.dl2View.SelectItem(this.dl2View.Items[this.dl2View.FocusedIndex]);
                return;
            }
            if (this.dl2View.Items.Count != 0 && focusedIndex >= 0)
            {
                if (focusedIndex >= this.dl2View.Items.Count)
                {
                    focusedIndex = this.dl2View.Items.Count - 1;
                }
                this.dl2View.SelectItem(this.dl2View.Items[focusedIndex]);
            }
        }

        /// <summary>
        /// Opening the folder needs TryGetItemInfo to succeed; play is skipped for multi-items and
        /// opens the item's output file.
        /// </summary>
        private void Dl2View_RowAction(object sender, Dl2View.RowActionEventArgs e)
        {
            ListItemActionType actionType = e.ActionType;
            if (actionType == ListItemActionType.RemoveButtonClicked)
            {
                this.RemoveItems(new List<DliItem> { e.Item });
                return;
            }
            if (actionType == ListItemActionType.OutputFolderButtonClicked)
            {
                DliItemInfo dliItemInfo;
                if (DownloadUtilities.TryGetItemInfo(e.Item, out dliItemInfo))
                {
                    FileUtils.OpenContainingFolder(dliItemInfo.OutputFileNameAfterDownloading);
                }
                return;
            }
            if (actionType == ListItemActionType.PlayButtonClicked)
            {
                if (e.Item.IsMultiItem)
                {
                    return;
                }
                string fileName = (e.Item.UserData as DliItemInfo).OutputFileNameAfterDownloading;
                DownloadUtilities.OpenFileOrUrl(fileName);
            }
        }

        /// <summary>
        /// A minimized form has a zero client size, which would give the view a negative height.
        /// </summary>
        private void HistoryForm_Resize(object sender, EventArgs e)
        {
            if (base.WindowState == FormWindowState.Minimized)
            {
                return;
            }
            this.dl2View.Height = ClientSize.Height - this.dl2View.Top;
            this.dl2View.Refresh();
        }

        /// <summary>
        /// Matches titles case-insensitively by substring; empty text matches every item, since
        /// IndexOf of an empty string is 0. For example, "live" matches "Live Concert". The lock on
        /// searchTextBox allows one pass at a time across threads. Sorting the filtered list resets
        /// each item's date-painting flag for the filtered order.
        /// </summary>
        private void FilterItems()
        {
            if (this.isFiltering)
            {
                this.filterRestartRequested = true;
            }
            lock (this.searchTextBox)
            {
                List<DliItem> filteredItems = new List<DliItem>();
                this.isFiltering = true;
                foreach (DliItem item in this.historyItems)
                {
                    if (item.Title.ToLower().IndexOf(this.searchTextBox.Text.ToLower()) >= 0)
                    {
                        filteredItems.Add(item);
                    }
                    if (this.filterRestartRequested)
                    {
                        break;
                    }
                }
                this.dl2View.ShowItems(false);
                this.SortHistoryItems(filteredItems);
                this.dl2View.SetItems(filteredItems);
                this.dl2View.ShowItems(true);
                this.dl2View.Refresh(true);
                this.isFiltering = false;
                this.filterRestartRequested = false;
            }
        }

        /// <summary>
        /// A saved height at or below the minimum falls back to it, so a saved 300 gives 385. The
        /// saved "left,top" string is parsed back, and a point outside the primary screen falls
        /// back to the owner's position plus 50 and 120.
        /// </summary>
        private void HistoryForm_Shown(object sender, EventArgs e)
        {
            int num5 = this.propsProvider.getInt(Main.PropertyNames.HistoryFormHeight.ToString());
            this.Height = ((num5 > MinimumSize.Height) ? num5 : MinimumSize.Height);
            this.dl2View.Height = ClientSize.Height - this.dl2View.Top;
            int num4 = 0;
            int num = 0;
            FormattingFunctions.ParseSizeString(this.propsProvider.getString(Main.PropertyNames.HistoryFormLocation.ToString()), ref num4, ref num);
            Rectangle bounds = Screen.PrimaryScreen.Bounds;
            if (!bounds.Contains(new Point(num4, num)))
            {
                num4 = this.ownerForm.Left + 50;
                num = this.ownerForm.Top + 120;
            }
            this.Location = new Point(num4, num);
            if (this.dl2View.Items.Count != 0)
            {
                this.dl2View.SelectItem(this.dl2View.Items[0]);
            }
            this.dl2View.Refresh();
        }

        private void ClearHistoryLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (this.ClearHistory != null)
            {
                this.ClearHistory();
            }
            this.dl2View.ShowItems(false);
            this.dl2View.Items.Clear();
            this.dl2View.ShowItems(true);
            this.dl2View.Refresh(true);
        }

        /// <summary>
        /// Falls back to the My Videos folder when the configured output folder does not exist, and
        /// opens the folder through the shell.
        /// </summary>
        private void OpenFolderLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            string text = this.propsProvider.getString(Defs.PN.OutputFolder.ToString());
            if (!Directory.Exists(text))
            {
                text = FileUtils.GetMyVideoFolderPath();
            }
            Process.Start(new ProcessStartInfo(text));
        }

        /// <summary>
        /// KeyPreview is on, so Escape reaches this handler from any child control; Close goes
        /// through FormClosing, which hides the form instead.
        /// </summary>
        private void HistoryForm_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Escape)
            {
                return;
            }
            base.Close();
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Saves the height and a "left,top" string in the format HistoryForm_Shown parses, then
        /// cancels the close and hides, so the instance survives for the next ShowHistory.
        /// </summary>
        private void HistoryForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The handler removes itself, and ShowHistory adds it again. This keeps it to
            // one subscription per showing, since InitializeComponent also subscribes it.
            base.FormClosing -= new FormClosingEventHandler(this.HistoryForm_FormClosing);
            this.propsProvider.@set(Main.PropertyNames.HistoryFormHeight.ToString(), base.Height);
            this.propsProvider.@set(Main.PropertyNames.HistoryFormLocation.ToString(), string.Format("{0},{1}", base.Left, base.Top));
            e.Cancel = true;
            base.Hide();
        }

        /// <summary>
        /// Selects the row under the cursor, so the menu commands act on the row that was
        /// right-clicked.
        /// </summary>
        private void ContextMenu_Opening(object sender, CancelEventArgs e)
        {
            this.dl2View.SelectItemAtPoint(WinApi.GetCursorPos());
        }

        /// <summary>
        /// Right-aligns the link with a 20-pixel margin; this is rerun after a culture change
        /// because localized text changes the link's width.
        /// </summary>
        private void PositionClearLink()
        {
            this.clearHistoryLink.Left = ClientSize.Width - this.clearHistoryLink.Width - 20;
        }

        /// <summary>
        /// Passes the current UI culture name to the view, then re-aligns the clear link.
        /// </summary>
        public override void SetCulture(string culture)
        {
            this.dl2View.OnCultureChanged(Thread.CurrentThread.CurrentUICulture.Name);
            this.PositionClearLink();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls and menu and wires every handler, including a FormClosing
        /// subscription that the handler's self-removal balances.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(HistoryForm));
            this.contextMenu = new ContextMenuStrip(this.components);
            this.redownloadMenuItem = new ToolStripMenuItem();
            this.separator1 = new ToolStripSeparator();
            this.removeMenuItem = new ToolStripMenuItem();
            this.clearMenuItem = new ToolStripMenuItem();
            this.separator2 = new ToolStripSeparator();
            this.exportMenuItem = new ToolStripMenuItem();
            this.lineLabel = new Label();
            this.headerPanel = new Panel();
            this.searchLabel = new Label();
            this.clearHistoryLink = new LinkLabel();
            this.dl2View = new Dl2View();
            this.searchTextBox = new SearchTextBox();
            this.contextMenu.SuspendLayout();
            this.headerPanel.SuspendLayout();
            base.SuspendLayout();

            resources.ApplyResources(this.contextMenu, StringTable.StringTable.GetString(70212));
            this.contextMenu.Items.AddRange(new ToolStripItem[]
            {
                this.redownloadMenuItem,
                this.separator1,
                this.removeMenuItem,
                this.clearMenuItem,
                this.separator2,
                this.exportMenuItem
            });
            this.contextMenu.Name = StringTable.StringTable.GetString(70230);
            this.contextMenu.Opening += new CancelEventHandler(this.ContextMenu_Opening);

            resources.ApplyResources(this.redownloadMenuItem, StringTable.StringTable.GetString(70248));
            this.redownloadMenuItem.Name = StringTable.StringTable.GetString(70278);
            this.redownloadMenuItem.Click += new EventHandler(this.RedownloadMenuItem_Click);

            resources.ApplyResources(this.separator1, StringTable.StringTable.GetString(70308));
            this.separator1.Name = StringTable.StringTable.GetString(70350);

            resources.ApplyResources(this.removeMenuItem, StringTable.StringTable.GetString(70392));
            this.removeMenuItem.Name = StringTable.StringTable.GetString(70414);
            this.removeMenuItem.Click += new EventHandler(this.RemoveMenuItem_Click);

            resources.ApplyResources(this.clearMenuItem, StringTable.StringTable.GetString(70436));
            this.clearMenuItem.Name = StringTable.StringTable.GetString(70464);
            this.clearMenuItem.Click += new EventHandler(this.ClearMenuItem_Click);

            resources.ApplyResources(this.separator2, StringTable.StringTable.GetString(70492));
            this.separator2.Name = StringTable.StringTable.GetString(70534);

            resources.ApplyResources(this.exportMenuItem, StringTable.StringTable.GetString(70576));
            this.exportMenuItem.Name = StringTable.StringTable.GetString(70612);
            this.exportMenuItem.Click += new EventHandler(this.ExportMenuItem_Click);

            resources.ApplyResources(this.lineLabel, StringTable.StringTable.GetString(70648));
            this.lineLabel.BackColor = Color.FromArgb(156, 194, 239);
            this.lineLabel.Name = StringTable.StringTable.GetString(70676);

            resources.ApplyResources(this.headerPanel, StringTable.StringTable.GetString(70704));
            this.headerPanel.BackColor = Color.FromArgb(235, 239, 249);
            this.headerPanel.Controls.Add(this.searchLabel);
            this.headerPanel.Name = StringTable.StringTable.GetString(70720);

            resources.ApplyResources(this.searchLabel, StringTable.StringTable.GetString(70736));
            this.searchLabel.Name = StringTable.StringTable.GetString(70764);

            resources.ApplyResources(this.clearHistoryLink, StringTable.StringTable.GetString(70792));
            this.clearHistoryLink.ActiveLinkColor = Color.FromArgb(17, 88, 206);
            this.clearHistoryLink.BackColor = Color.FromArgb(0, 0, 0, 0);
            this.clearHistoryLink.LinkColor = Color.FromArgb(17, 88, 206);
            this.clearHistoryLink.Name = StringTable.StringTable.GetString(70834);
            this.clearHistoryLink.TabStop = true;
            this.clearHistoryLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.ClearHistoryLink_LinkClicked);

            resources.ApplyResources(this.dl2View, StringTable.StringTable.GetString(70876));
            this.dl2View.BackColor = SystemColors.Window;
            this.dl2View.Blind = false;
            this.dl2View.CheckingMode = false;
            this.dl2View.ContextMenuStrip = this.contextMenu;
            this.dl2View.DisplayProgressInStatus = true;
            this.dl2View.HistoryMode = false;
            this.dl2View.ItemBackgroundImage = null;
            this.dl2View.Name = StringTable.StringTable.GetString(70902);
            this.dl2View.Position = 0f;
            this.dl2View.RefreshUpdateOnItemCountChanged = true;
            this.dl2View.TabStop = false;
            this.dl2View.RowAction += new EventHandler<Dl2View.RowActionEventArgs>(this.Dl2View_RowAction);

            resources.ApplyResources(this.searchTextBox, StringTable.StringTable.GetString(70928));
            this.searchTextBox.BackColor = Color.White;
            this.searchTextBox.Name = StringTable.StringTable.GetString(70950);
            this.searchTextBox.TextChanged += new EventHandler(this.SearchTextBox_TextChanged);

            resources.ApplyResources(this, StringTable.StringTable.GetString(70972));
            base.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            base.Controls.Add(this.clearHistoryLink);
            base.Controls.Add(this.headerPanel);
            base.Controls.Add(this.lineLabel);
            base.Controls.Add(this.dl2View);
            base.Controls.Add(this.searchTextBox);
            base.KeyPreview = true;
            base.Name = StringTable.StringTable.GetString(70986);
            base.ShowInTaskbar = false;
            base.FormClosing += new FormClosingEventHandler(this.HistoryForm_FormClosing);
            base.Shown += new EventHandler(this.HistoryForm_Shown);
            base.KeyUp += new KeyEventHandler(this.HistoryForm_KeyUp);
            base.Resize += new EventHandler(this.HistoryForm_Resize);
            this.contextMenu.ResumeLayout(false);
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
