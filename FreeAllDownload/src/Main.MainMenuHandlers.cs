/*
 * Handles the main window's menus and the download list's context menu. Reordering entries in the
 * download list happens under syncLock2, and the list is redrawn once the lock is released. Each
 * toggle handler writes its menu item's Checked value to a settings key, and UpdateMenuChecks
 * reads the same keys back into the same items, so the two must stay paired. Other handlers pick
 * the output folder, open web pages and log any failure, pass selected items to per-item actions,
 * and enable or show menu items from the selection and activation state.
 */
using System;
using System.Windows.Forms;

using AlnoZa.Controls;
using AlnoZa.Utils;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Presets;
using AlnoZa.DialogForms;

namespace FreeAllDownload {
    public partial class Main : DvsMain {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public int IndexOfPreset(object obj) {
            int i = -1;

            foreach (ComboBoxItem<Preset> iter in presetComboBox.Items) {
                if ((obj as Preset) == iter.Value) {
                    return (i + 1);
                }

                ++i;
            }

            return -1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdatePresetInPresetCbx(Preset preset) {
            // If the preset is in the collection but not in the combo box, its category entry is
            // selected first and the index is looked up again. A preset in neither returns without
            // changing the selection.
            int presetIndex = IndexOfPreset(preset);
            if (-1 == presetIndex) {
                if (presetCollection.Presets.IndexOf(preset) == -1) {
                    return;
                }

                // The selection is set before the second lookup, so the combo box's items at that
                // point decide what the second lookup finds.
                presetComboBox.SelectedIndex = FindComboItemIndex(presetComboBox.Items, preset.Category);
                presetIndex = IndexOfPreset(preset);
            }

            presetComboBox.SelectedIndex = presetIndex;
            RefreshControl(presetComboBox);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void MoveSelectedUp(object sender, EventArgs e) {
            lock (syncLock2) {
                // The bounds check looks only at SelectedItems[0]. If that entry is already at
                // index 0, focus goes back to the list and nothing moves. With no selection the
                // loop below does nothing, and the list is still refreshed.
                if (downloadList.SelectedItems.Count != 0) {
                    int firstIndex = downloadList.Items.IndexOf(downloadList.SelectedItems[0]);
                    if (firstIndex < 1) {
                        FocusControl(downloadList);
                        return;
                    }
                }

                for (int i = 0; i < downloadList.SelectedItems.Count; ++i) {
                    // Each selected entry is moved by an offset of -1, working from the first
                    // selected entry to the last.
                    downloadList.Items.Move(downloadList.SelectedItems[i], -1);
                }
            }

            // The refresh runs after the lock is released and is skipped on the early return.
            downloadList.Refresh(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void moveDownToolStripMenuItem_Click(object sender, EventArgs e) {
            lock (syncLock2) {
                if (downloadList.SelectedItems.Count != 0) {
                    int lastIndex = downloadList.Items.IndexOf(downloadList.SelectedItems[(downloadList.SelectedItems.Count - 1)]);
                    // This returns when the last selected entry is already the final row. For
                    // example, with 5 rows the limit is 3, so index 4 stops the move.
                    if (lastIndex > (downloadList.Items.Count - 2)) {
                        FocusControl(downloadList);
                        return;
                    }
                }

                // The loop runs backwards, from the last selected entry to the first, mirroring
                // MoveSelectedUp.
                for (int i = (downloadList.SelectedItems.Count - 1); i >= 0; --i) {
                    downloadList.Items.Move(downloadList.SelectedItems[i], 1);
                }
            }

            downloadList.Refresh(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RedetectSelectedItems(object sender, EventArgs e) {
            // Items not in the Ready state, and multi-items, are skipped. Each remaining item gets
            // its own CreateDetectHelper call with mode ReDetect and 0.
            foreach (DliItem dli in downloadList.SelectedItems) {
                if (dli.State != DliItem.ItemState.Ready) {
                    continue;
                }
                if (!dli.IsMultiItem) {
                    CreateDetectHelper().AddTask(dli, VideoDownloadHelper.Mode.ReDetect, 0);
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAutoDownloadChanged(object sender, EventArgs e) {
            // This is the write half of the AutoDownload pair read back in UpdateMenuChecks.
            GetProvider().set(PropertyNames.AutoDownload.ToString(), autoDownloadMenuItem.Checked);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnSkipDownloadingChanged(object sender, EventArgs e) {
            // SkipDownloading is stored from itemInvertMenuItem, the same item UpdateMenuChecks
            // fills from this key.
            GetProvider().set(PropertyNames.SkipDownloading.ToString(), itemInvertMenuItem.Checked);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnShutDownChanged(object sender, EventArgs e) {
            // ShutDown is stored from openFolderMenuItem2, matching UpdateMenuChecks.
            GetProvider().set(Defs.PN.ShutDown.ToString(), openFolderMenuItem2.Checked);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ChooseOutputFolder(object sender, EventArgs e) {
            FolderBrowserDialog notFolderDialog = new FolderBrowserDialog();
            // The dialog opens at the current output folder. Cancelling returns with no change.
            notFolderDialog.SelectedPath = getOutputFolder();

            string outputFolder;

            if (notFolderDialog.ShowDialog() == DialogResult.OK) {
                // The chosen path and the stored OutputFolder value are both passed to
                // VerifyOutputFolder.
                outputFolder = FileUtils.VerifyOutputFolder(
                    notFolderDialog.SelectedPath,
                    GetProvider().getString(Defs.PN.OutputFolder.ToString())
                );
            }
            else {
                return;
            }

            // The choice is accepted only if the verified folder matches the chosen one,
            // case-insensitively and ignoring trailing backslashes, so "C:\Out\" equals "c:\out".
            // Otherwise the not-writable message is shown and nothing is stored.
            if (string.Compare(outputFolder.TrimEnd('\\'), notFolderDialog.SelectedPath.TrimEnd('\\'), true) == 0) {
                GetProvider().set(Defs.PN.OutputFolder.ToString(), outputFolder);
                // null is passed as the first argument, with the new folder applied to items.
                SetOutputFolderForItems(null, outputFolder);
            } else {
                ShowMessage(GetDirectoryNotWritableMessage(), GetMessageCaption());
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CheckForUpdates(object sender, EventArgs e) {
            updateChecker.checkForUpdate(true, true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenCompanyWebsite() {
            // The prefix is removed here and added back after formatting, so the culture
            // formatting and the Replace below act only on the rest of the URL.
            String url = DvsUrls.CompanyWwwRootUrlLangTemplate;
            if (url.StartsWith(DvsUrls.kHttpPrefix)) {
                url = url.Substring(DvsUrls.kHttpPrefix.Length);
            }

            // The program's display name has spaces turned into hyphens, so "My App" becomes
            // "My-App".
            url = url +
                  (StringTable.StringTable.GetHiddenString(21844)) + DvsUrls.GuidesUrlPart +
                  Programs.GetHumanName(Id).Replace(' ', '-') +
                  (StringTable.StringTable.GetHiddenString(21850));

            url = DvsUrls.kHttpPrefix + LocaleUtils.FormatDvsStringWithCultureID(url, false, 0, false).Replace(
                StringTable.StringTable.GetHiddenString(21862),
                StringTable.StringTable.GetHiddenString(21870)
            );

            // A nonzero result from OpenUrlInBrowser is treated as failure, and the full URL is
            // logged.
            if (NetUtils.OpenUrlInBrowser(url) != 0) {
                Log.Error(
                    StringTable.StringTable.GetHiddenString(21876) + url +
                    (StringTable.StringTable.GetHiddenString(21918))
                );
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnOpenWebsiteClick(object sender, EventArgs e) {
            OpenCompanyWebsite();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateMenuChecks(object sender, EventArgs e) {
            // Every check is re-read from the provider, so stored values win over whatever state
            // the items had before.
            fullDetectionItem.Checked = GetProvider().getBool(PropertyNames.FullDetection.ToString());

            autoDownloadMenuItem.Checked = GetProvider().getBool(PropertyNames.AutoDownload.ToString());
            itemInvertMenuItem.Checked = GetProvider().getBool(PropertyNames.SkipDownloading.ToString());
            downloadSubtitlesMenuItem.Checked = GetProvider().getBool(PropertyNames.DownloadSubtitles.ToString());
            openFolderMenuItem2.Checked = GetProvider().getBool(Defs.PN.ShutDown.ToString());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenStorePage(object sender, EventArgs e) {
            // A nonzero result is treated as failure and logged. No message is shown to the user.
            if (NetUtils.OpenStoreUrl() != 0) {
                Log.Error(StringTable.StringTable.GetHiddenString(21946));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowAbout(object sender, EventArgs e) {
            LoadUrlList(StringTable.StringTable.GetHiddenString(22018), false, false, false, false, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnDialogClosed(object sender, EventArgs e) {
            // MinimizeToTray is cleared before ExitApplication is called, so the exit runs with it
            // set to false.
            MinimizeToTray = false;
            ExitApplication();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OpenOutputFolder(object sender, EventArgs e) {
            FileUtils.OpenDirectory(getOutputFolder());
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateMenuState(object sender, EventArgs e) {
            // Once activated, the activation item stays checked but disabled, and the forum item
            // is hidden.
            activationMenuItem.Enabled = !m_bActivated;
            activationMenuItem.Checked = m_bActivated;

            forumMenuItem.Visible = !m_bActivated;

            // Clear is enabled whenever the list has any rows, whether or not they are selected.
            clearMenuItem2.Enabled = (downloadList.Items.Count > 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void PauseSelectedItems(object sender, EventArgs e) {
            // Each selected item is passed in turn to UpdateDownloadingItems.
            foreach (DliItem dli in downloadList.SelectedItems) {
                UpdateDownloadingItems(dli);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CancelSelectedItems(object sender, EventArgs e) {
            // Each selected item is passed in turn to StopPausedItems.
            foreach (DliItem dli in downloadList.SelectedItems) {
                StopPausedItems(dli);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool AllItemsCompleted() {
            // This returns true as soon as any one selected item is Completed. It returns false
            // when none are Completed or nothing is selected.
            foreach (DliItem dli in downloadList.SelectedItems) {
                if (dli.State == DliItem.ItemState.Completed) {
                    return true;
                }
            }
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void UpdateSelectionMenus(object sender, EventArgs e) {
            // UpdateMenuItems runs first, and the enables set below are applied after it.
            UpdateMenuItems();
            moveUpMenuItem.Enabled = HasActiveItems();
            // The presets item is enabled only when at least one row is selected.
            presetsMenuItem.Enabled = (downloadList.SelectedItems.Count > 0);
            moveDownMenuItem.Enabled = IsDownloadReady(connectionInfo);
            showHistoryMenuItem.Enabled = IsDownloadComplete(connectionInfo);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void dlItemsContextMenu_Closing(object sender, ToolStripDropDownClosingEventArgs e) {
            // When the context menu closes, the list is notified with the Activated event.
            downloadList.NotifyParentEvent(Dl2View.ParentEvent.Activated);
        }
    }
}
