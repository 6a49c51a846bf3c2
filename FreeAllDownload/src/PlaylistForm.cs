/*
 * Part of a playlist window form. It exposes lock-free action events whose handlers live in
 * private delegate fields. It limits the window's maximized and tracking size by handling one
 * window message itself, and it keeps the active view laid out and repainted. Resizing places the
 * active view at a top offset chosen by controlsDisabled and stretches it down to the free-space
 * label, while a timer repeatedly invalidates the same view. IsLargePlaylist combines a user
 * property with the current item's video count to decide whether a playlist counts as large.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Controls;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using ItemComparers;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        private static ILogWriter logWriter = AlnoZa.AppFx.Logger.GetLogWriter(typeof(PlaylistForm).Name);
        private static ILogWriter errorLogWriter = AlnoZa.AppFx.Logger.GetLogWriter(typeof(PlaylistForm).Name);
        /// <summary>
        /// Item whose playlist the form shows; IsLargePlaylist reads its VideoCount and treats null
        /// as not large.
        /// </summary>
        private DliItem currentItem;
        private DliItemInfo currentItemInfo;
        private List<Preset> presetList;
        private IList<Preset> presets;
        private Preset conversionPreset;
        private string outputFolder;
        private ItemComparer itemComparer;
        private PropsProvider propsProvider;
        private object stateToken;
        private bool searchRunning;
        private bool searchStopRequested;
        private bool isPartialDownload;
        /// <summary>
        /// Static, so every instance shares it; OnResize uses it as the active view's top offset in
        /// pixels when controls are enabled.
        /// </summary>
        private static int defaultFormatIndex;
        /// <summary>
        /// When true, OnResize places the active view at the top edge instead of at the
        /// defaultFormatIndex offset.
        /// </summary>
        private bool controlsDisabled;
        private object sharedLock;

        /// <summary>
        /// Each event accessor here swaps its delegate field without a lock. It combines or removes
        /// the handler on a snapshot and publishes the result with Interlocked.CompareExchange. If
        /// another thread changed the field in between, the loop retries with the newer value, so
        /// no concurrent subscription is lost.
        /// </summary>
        public event VoidStringDelegate RedownloadActionClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { var a = redownloadHandler; while (true) { var b = a; var c = (VoidStringDelegate)Delegate.Combine(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref redownloadHandler, c, b))) break; } }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { var a = redownloadHandler; while (true) { var b = a; var c = (VoidStringDelegate)Delegate.Remove(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref redownloadHandler, c, b))) break; } }
        }

        /// <summary>
        /// Handlers subscribed here are stored in ItemStartAction, not in a field named after this
        /// event.
        /// </summary>
        public event TaskActionClickDelegate PauseActionClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { var a = ItemStartAction; while (true) { var b = a; var c = (TaskActionClickDelegate)Delegate.Combine(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref ItemStartAction, c, b))) break; } }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { var a = ItemStartAction; while (true) { var b = a; var c = (TaskActionClickDelegate)Delegate.Remove(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref ItemStartAction, c, b))) break; } }
        }

        /// <summary>
        /// Handlers subscribed here are stored in ItemCancelAction.
        /// </summary>
        public event TaskActionClickDelegate ResumeActionClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { var a = ItemCancelAction; while (true) { var b = a; var c = (TaskActionClickDelegate)Delegate.Combine(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref ItemCancelAction, c, b))) break; } }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { var a = ItemCancelAction; while (true) { var b = a; var c = (TaskActionClickDelegate)Delegate.Remove(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref ItemCancelAction, c, b))) break; } }
        }

        /// <summary>
        /// Handlers subscribed here are stored in ItemRefreshAction.
        /// </summary>
        public event TaskActionClickDelegate CancelActionClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { var a = ItemRefreshAction; while (true) { var b = a; var c = (TaskActionClickDelegate)Delegate.Combine(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref ItemRefreshAction, c, b))) break; } }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { var a = ItemRefreshAction; while (true) { var b = a; var c = (TaskActionClickDelegate)Delegate.Remove(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref ItemRefreshAction, c, b))) break; } }
        }

        /// <summary>
        /// Handlers subscribed here are stored in ItemPlayAction.
        /// </summary>
        public event TaskActionClickDelegate LearnMoreActionClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { var a = ItemPlayAction; while (true) { var b = a; var c = (TaskActionClickDelegate)Delegate.Combine(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref ItemPlayAction, c, b))) break; } }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { var a = ItemPlayAction; while (true) { var b = a; var c = (TaskActionClickDelegate)Delegate.Remove(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref ItemPlayAction, c, b))) break; } }
        }

        /// <summary>
        /// Returns true only if a props provider is set, its SimplifiedPlaylist flag is on, an item
        /// is current and that item has at least 100 videos. For example, 100 videos gives true and
        /// 99 gives false. A missing provider or item also gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsLargePlaylist()
        {
            if (propsProvider != null)
            {
                if (propsProvider.getBool(Main.PropertyNames.SimplifiedPlaylist.ToString()))
                {
                    if (currentItem != null)
                    {
                        return currentItem.VideoCount >= 100;
                    }
                }
            }
            return false;
        }

        public event TagsClickDelegate TagsButtonClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            add { var a = tagsHandler; while (true) { var b = a; var c = (TagsClickDelegate)Delegate.Combine(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref tagsHandler, c, b))) break; } }
            [MethodImpl(MethodImplOptions.NoInlining)]
            remove { var a = tagsHandler; while (true) { var b = a; var c = (TagsClickDelegate)Delegate.Remove(b, value); if ((object)b == (object)(a = Interlocked.CompareExchange(ref tagsHandler, c, b))) break; } }
        }

        /// <summary>
        /// Messages with ID 0x0024 go only to OnGetMinMaxInfo and are never passed to the base
        /// form; every other message takes the normal path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == 0x0024) OnGetMinMaxInfo(m.HWnd, m.LParam);
            else base.WndProc(ref m);
        }

        /// <summary>
        /// Reads the MINMAXINFO structure the message points to and overrides its limits when a
        /// monitor is found for the window. It then writes the structure back into the same memory,
        /// so the system sees the new values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnGetMinMaxInfo(IntPtr hwnd, IntPtr lParam)
        {
            var minMaxInfo = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));

            var monitor = WinApiGraphics.MonitorFromWindow(hwnd, 2u);

            if (monitor != IntPtr.Zero)
            {
                WinApiGraphics.MONITORINFO monitorInfo = new WinApiGraphics.MONITORINFO();
                WinApiGraphics.GetMonitorInfo(monitor, ref monitorInfo);

                // The maximized window sits at Main's left offset on the top edge, uses Main's
                // maximum width, and takes the primary screen's working height less 36 pixels; a
                // 1040-pixel working area gives 1004.
                minMaxInfo.ptMaxPosition.X = Main.MaximizedModeLeft;
                minMaxInfo.ptMaxPosition.Y = 0;
                minMaxInfo.ptMaxSize.X = Main.MaximizedModeMaxWidth;
                minMaxInfo.ptMaxSize.Y = Screen.PrimaryScreen.WorkingArea.Height - 36;

                // Tracking limits fix the width at the same maximum while letting the height range
                // from 385 to 1280 pixels, so the user can resize only vertically.
                minMaxInfo.ptMinTrackSize = new POINT(Main.MaximizedModeMaxWidth, 385);
                minMaxInfo.ptMaxTrackSize = new POINT(Main.MaximizedModeMaxWidth, 1280);
            }

            // Runs even when no monitor was found; in that case it writes back the values read
            // above unchanged.
            Marshal.StructureToPtr(minMaxInfo, lParam, true);
        }

        /// <summary>
        /// Forces a repaint of the active view on each tick and sets Enabled again so the timer
        /// keeps ticking.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRefreshTimerTick(object sender, EventArgs e)
        {
            GetActiveView().Invalidate();
            refreshTimer.Enabled = true;
        }

        /// <summary>
        /// Does no layout while the window is minimized and leaves the view's position and size as
        /// they were.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnResize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
            {
                // Top is 0 when controls are disabled, otherwise defaultFormatIndex pixels.
                GetActiveView().Top = controlsDisabled ? 0 : defaultFormatIndex;
                // Height fills the gap down to the free-space label; a label top of 420 and a view
                // top of 60 give a height of 360.
                GetActiveView().Height = freeSpaceLabel.Top - GetActiveView().Top;
                GetActiveView().Refresh();
            }
        }

        /// <summary>
        /// Backing fields for the events above. They must be fields, because the accessors pass
        /// them by ref to Interlocked.CompareExchange.
        /// </summary>
        private VoidStringDelegate redownloadHandler;
        private TaskActionClickDelegate ItemStartAction;
        private TaskActionClickDelegate ItemCancelAction;
        private TaskActionClickDelegate ItemRefreshAction;
        private TaskActionClickDelegate ItemPlayAction;
        private TagsClickDelegate tagsHandler;
        private object layoutLock;
        private ToolStripMenuItem presetMenu;
        private ToolStripMenuItem cancelMenuItem2;
        private VoidDelegate closeHandler;
        private TaskActionClickDelegate openFolderHandler;
        private System.ComponentModel.IContainer components;
        private Dl2View downloadView;
        private ContextMenuStrip itemContextMenu;
        private ToolStripMenuItem copyUrlMenuItem;
        private ToolStripMenuItem copyTitleMenuItem;
        private ToolStripMenuItem deleteMenuItem2;
        private ToolStripSeparator firstSeparator;
        private ToolStripMenuItem removeRowsMenuItem;
        private ToolStripMenuItem cancelMenuItem;
        private ToolStripSeparator secondSeparator;
        private ToolStripMenuItem selectAllMenuItem;
        private ToolStripMenuItem invertSelectionMenuItem;
        private ToolStripMenuItem exportMenuItem;
        private ToolStripSeparator thirdSeparator;
        /// <summary>
        /// Timer whose tick handler repaints the active view and re-enables the timer.
        /// </summary>
        private System.Windows.Forms.Timer refreshTimer;
        private ToolStripMenuItem deleteMenuItem;
        private ToolStripMenuItem openMenuItem;
        private ToolStripMenuItem propertiesMenuItem;
        private ToolStripMenuItem downloadMenuItem;
        private ToolStripSeparator fourthSeparator;
        private ToolStripMenuItem sortByNameMenuItem;
        private ToolStripSeparator fifthSeparator;
        private ToolStripMenuItem moveUpMenuItem;
        private ToolStripMenuItem moveDownMenuItem;
        private ToolStripMenuItem readyItemsMenuItem;
        private ToolStripMenuItem largeIconsMenuItem;
        private ToolStripMenuItem detailsMenuItem;
        private ContextMenuStrip contextMenu;
        private System.Windows.Forms.Button browseButton;
        /// <summary>
        /// Its Top is the lower bound that OnResize uses when sizing the active view.
        /// </summary>
        private System.Windows.Forms.Label freeSpaceLabel;
        private ToolStripMenuItem helpMenuItem;
        private ToolStripSeparator sixthSeparator;
        private System.Windows.Forms.SaveFileDialog exportDialog;
        private CheckBox selectAllCheckBox;
        private Label hintLabel;
        private AlnoZa.Controls.SearchTextBox searchBox;
        private System.Windows.Forms.ToolStripMenuItem clearSearchMenuItem;
        private System.Windows.Forms.ToolStripSeparator seventhSeparator;
        private System.Windows.Forms.ToolStripMenuItem aboutMenuItem;
        private System.Windows.Forms.ToolStripMenuItem restartMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        private System.Windows.Forms.ToolStripSeparator eighthSeparator;
        private SkinListView playlistView;
        private System.Windows.Forms.ColumnHeader nameColumn;
        private System.Windows.Forms.ColumnHeader sizeColumn;
        private System.Windows.Forms.ColumnHeader durationColumn;
        private System.Windows.Forms.ColumnHeader statusColumn;

        private System.Windows.Forms.ToolStripMenuItem pauseMenuItem;
        private System.Windows.Forms.ToolStripSeparator ninthSeparator;
    }
}
