/*
 * Handles the main window's menu actions and a background tagging pass. The menu builders create
 * the presets and update-check items and wire up their handlers. Each preset item keeps its Preset
 * in Tag, and the item's position is saved as the desired video quality index; RefreshPresetsMenu
 * reads that index back to place the check mark. Tagging collects completed items on the UI
 * thread, shows a modal progress form and starts a worker thread once the form is shown. The
 * worker reports each file to the form, closes the form if it is still visible, and passes the
 * items on for conversion. The history timer's interval comes from a stored period index and the
 * time of the last clear.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using System.Reflection;
using System.Runtime.CompilerServices;
using AlnoZa;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Presets;
using AlnoZa.RockIdHelper;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Utils;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        [MethodImpl(MethodImplOptions.NoInlining)] void ExportUrlList()
        {
            // Nothing is written unless the user confirms a file name.
            if (saveFileDialog.ShowDialog(this) != DialogResult.OK)
            {
                return;
            }
            StringBuilder sb = new StringBuilder();
            // Pending URLs come first, then the URLs of queued items, one per line with CRLF
            // endings; a URL present in both sources is written twice.
            foreach (string url in connectionInfo.GetPendingUrls())
            {
                sb.AppendFormat("{0}\r\n", url);
            }
            foreach (DliItem item in connectionInfo.QueueItems)
            {
                sb.AppendFormat("{0}\r\n", item.Url);
            }
            // A StreamWriter opened on a path creates the file or truncates an existing one, so
            // earlier contents are replaced.
            StreamWriter writer = new StreamWriter(saveFileDialog.FileName);
            writer.Write(sb.ToString());
            writer.Close();
            sb.Length = 0;
            sb.Capacity = 0;
            sb = null;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] void UpdateMenuState2(object sender, EventArgs e)
        {
            // Each flag is ANDed with its own current value, so this handler can only turn items
            // off, never on. An item stays enabled only if it already was and its condition holds:
            // a selection for the update check, or a non-empty queue on an active connection for
            // the other.
            checkUpdateMenuItem.Enabled = checkUpdateMenuItem.Enabled && (downloadList.SelectedItems.Count > 0);
            buyMenuItem.Enabled = buyMenuItem.Enabled && (connectionInfo.QueueItems.Count > 0) && connectionInfo.IsActive;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] void OnLanguageMenuClick(object sender, EventArgs e)
        {
            // The language ID is read from the clicked item's Tag.
            string langId = (sender as ToolStripMenuItem).Tag as string;
            SelectLanguageMenuItem(langId);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private ToolStripMenuItem BuildPresetsMenu()
        {
            presetsMenu = new ToolStripMenuItem(Functions.GetString("AppPresetsMenu"));
            presetsMenu.DropDownItemClicked += new ToolStripItemClickedEventHandler(OnPresetItemClicked);
            presetsMenu.DropDownOpening += new EventHandler(RefreshPresetsMenu);
            // Display names are looked up by preset name; if the lookup gives null or empty, the
            // raw preset name is shown instead.
            ResourceManager rm = new ResourceManager("FreeYouTubeToMP3.Resources.Strings", typeof(AlnoZa.Resources.CommonData).Assembly);
            foreach (Preset preset in presetCollection2.Presets)
            {
                string name = rm.GetString(preset.Name);
                ToolStripItem item = presetsMenu.DropDownItems.Add(string.IsNullOrEmpty(name) ? preset.Name : name);
                // An item's index in the drop-down is the value stored as the desired video
                // quality, so the menu's order follows presetCollection2.Presets.
                item.Tag = preset;
            }
            return presetsMenu;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] private ToolStripMenuItem CreateOptionsMenu()
        {
            {
                helpMenuItem = new ToolStripMenuItem(Functions.GetString("CheckForUpdatesMenu"));
                // This item shows the check-for-updates text, and clicking it runs detection again
                // on the selected items.
                helpMenuItem.Click += new EventHandler(RedetectSelectedItems);
            }
            return helpMenuItem;
        }

        [MethodImpl(MethodImplOptions.NoInlining)] void RefreshPresetsMenu(object sender, EventArgs e)
        {
            foreach (ToolStripItem item in presetsMenu.DropDownItems)
            {
                (item as ToolStripMenuItem).Checked = false;
                // Every item is unchecked first. An item is disabled only if all three hold: the
                // program ID equals that particular ID, the preset's VideoHeight is zero, and
                // presetComboBox has an index above 0 selected.
                item.Enabled = (Programs.GetProgramID(Id) != Programs.ID.FreeYTVDownloaderClassic) || ((item.Tag as Preset).VideoHeight != 0) || !(presetComboBox.SelectedIndex > 0);
            }
            // The stored index picks the item to check. An index at or past the item count, such
            // as 3 with three items, leaves every item unchecked.
            int qualityIndex = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            if (presetsMenu.DropDownItems.Count > qualityIndex)
            {
                (presetsMenu.DropDownItems[qualityIndex] as ToolStripMenuItem).Checked = true;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void OnPresetItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Clicking the preset that is already checked does nothing, so items are not queued
            // again.
            if ((e.ClickedItem as ToolStripMenuItem).Checked)
            {
                return;
            }
            // The clicked item's position is stored as the quality index before the preset is
            // applied and items are queued for download.
            GetProvider().set(Defs.PN.DesiredVideoQuality.ToString(), presetsMenu.DropDownItems.IndexOf(e.ClickedItem));
            ApplyQualityPreset();
            QueueItemsForDownload();
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void OpenHomePage(object sender, EventArgs e)
        {
            string url = "https://www.product.example/";
            // A nonzero return from the browser launch counts as failure and is only logged.
            if (NetUtils.OpenUrlInBrowser(url) != 0)
            {
                Log.Error("AccessFeaturesURL=" + url + ": can't open link");
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void OnSendLogReport(object sender, EventArgs e)
        {
            Functions.RunLogReport();
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void OnSysReportClick(object sender, EventArgs e)
        {
            Functions.LaunchTool(Programs.ToolID.DVSSysReport, string.Empty, false);
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void StartTagging(object sender, EventArgs e)
        {
            var items = new System.Collections.Generic.List<DliItem>();
            foreach (DliItem item in downloadList.Items)
            {
                // A multi-item that has sub-items adds only its completed sub-items and never
                // itself. Any other item is added if it is itself completed, including a
                // multi-item with no user data or no sub-items.
                if (item.IsMultiItem && (item.UserData != null) && (item.UserData as DliItemInfo).SubItems.Count != 0)
                {
                    foreach (DliItem subItem in (item.UserData as DliItemInfo).SubItems)
                    {
                        if (subItem.State == DliItem.ItemState.Completed)
                        {
                            items.Add(subItem);
                        }
                    }
                    continue;
                }
                if (item.State == DliItem.ItemState.Completed)
                {
                    items.Add(item);
                }
            }
            if (items.Count > 0)
            {
                tagsForm2 = new GettingTagsForm(this);
                tagsForm2.IsAutoClosing = true;
                // The thread starts from the Shown event rather than here, so the worker cannot
                // report to or close tagsForm2 before the form is on screen.
                Thread thread = new Thread(new ParameterizedThreadStart(TagItemsInBackground));
                tagsForm2.Shown += delegate { thread.Start(items); };
                tagsForm2.ShowModal(items[0].Title);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void TagItemsInBackground(object data)
        {
            Log.Debug("File scanner: start");
            System.Collections.Generic.IList<DliItem> items = data as System.Collections.Generic.IList<DliItem>;
            if (items != null)
            {
                DictHelper dictHelper = new DictHelper();
                RockIdHelper rockIdHelper = new RockIdHelper();
                foreach (DliItem item in items)
                {
                    var info = item.UserData as DliItemInfo;
                    // The converted output is preferred. The downloaded file is used when no
                    // converted file exists, and the item is skipped when neither file exists.
                    string filePath = File.Exists(info.OutputFileNameAfterConversion) ? info.OutputFileNameAfterConversion : info.OutputFileNameAfterDownloading;
                    if (!File.Exists(filePath))
                    {
                        continue;
                    }
                    tagsForm2.SetScannedFileName(System.IO.Path.GetFileName(filePath));
                    // A single dictHelper is reused for every file and cleared after each result
                    // is handled, so values from one file do not carry into the next.
                    int marks = rockIdHelper.Analyze(filePath, dictHelper);
                    HandleTagResult((item.UserData as DliItemInfo).ConvItem.Info as TagsInfo, marks, dictHelper, true/*allow remark*/);
                    dictHelper.Clear();
                }
                // This check and CloseForm run on the worker thread, not the UI thread.
                if (tagsForm2 != null && tagsForm2.Visible)
                {
                    tagsForm2.CloseForm();
                }
            }
            // ConvertCompletedItems runs even when the data was not a list of items; in that case
            // it receives null.
            ConvertCompletedItems(items);
            Log.Debug("File scanner: end");
        }
        [MethodImpl(MethodImplOptions.NoInlining)] private void ConfigurePopularList(object sender, EventArgs e)
        {
            System.Collections.Generic.IList<MediaFormatHelper.PopularListItem> categories;
            categories = GetPopularListItems();
            popularListForm = new ConfigurePopularListForm(this);
            // The dialog's reset-to-default action calls RefreshPopularList.
            popularListForm.ResetToDefaultClick += new AlnoZa.AppFxApi.VoidDelegate(RefreshPopularList);
            // The dialog returns the edited categories, which update the menu and are then stored
            // and saved. The cast requires the returned list to be a List of PopularListItem.
            categories = popularListForm.ShowModal(categories);
            UpdatePopListMenu(categories);
            connectionInfo.PopularItems = (List<MediaFormatHelper.PopularListItem>)categories;
            connectionInfo.SavePopularList();
        }
        [MethodImpl(MethodImplOptions.NoInlining)] void OnHistoryTimerTick(object sender, EventArgs e)
        {
            ClearHistory();
        }
        /// <summary>
        /// Reads the clear-history period index, sets the history timer's interval from it and
        /// starts the timer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)] private void ApplyHistoryInterval()
        {
            int period = GetProvider().get<int>(PropertyNames.ClearHistoryIndex.ToString(), 1);
            long interval;
            switch (period)
            {
                case 1:
                    interval = 7 * DayInMilliseconds;
                    break;
                case 0:
                    interval = DayInMilliseconds;
                    break;
                default:
                    interval = 20 * DayInMilliseconds;
                    break;
            }
            // Period index 0 is one day, 1 (also the default when unset) is seven days, anything
            // else twenty days. The period counts from the last clear; one that has already passed
            // clears now (ClearHistory applies the interval again from then). The rest is narrowed
            // to the timer's int interval, so the period must stay within int milliseconds.
            interval -= (GetCurrentTime().Ticks - GetProvider().get<long>(nameof(PropertyNames.LastClearHistoryTme), GetCurrentTime().Ticks)) / TimeSpan.TicksPerMillisecond;
            // With no stored last-clear time, the current time is used as the default, so the full
            // period remains. For example, a seven-day period last cleared two days ago leaves
            // five days. One last cleared eight days ago gives a negative value and clears at
            // once.
            if (interval <= 0)
            {
                ClearHistory();
                return;
            }
            historyTimer.Interval = (int)interval;
            historyTimer.Start();
        }
    }
}
