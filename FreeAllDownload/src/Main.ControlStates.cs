/*
 * Keeps the preset drop-down, start/stop buttons, menu items and empty-list panels of the main
 * download form in step with the download list and the saved settings. InitializeActionCombo
 * rebuilds the drop-down through SetActionComboItems and then calls ApplyQualityPreset to fill the
 * optional first entry. UpdateButtons, UpdateStartButton and UpdateEmptyState can be called from
 * worker threads and re-invoke themselves on the UI thread before touching controls. Each update
 * scans the download list and derives control state from item states.
 */
namespace FreeAllDownload
{
    #region Usings

    using System.Collections.Generic;
    using System.Resources;
    using AlnoZa.AppFx;
    using AlnoZa.AppFxApi;
    using AlnoZa.Presets;
    using AlnoZa.Resources;
    using AlnoZa.Utils;

    #endregion

    public partial class Main : DvsMain
    {
        private void InitializeActionCombo()
        {
            if(AlnoZa.AppFx.DvsMain.Log.IsTraceEnabled)
            {
                AlnoZa.AppFx.DvsMain.Log.Trace(StringTable.StringTable.GetString(3118));
            }

            // This program ID uses its own preset list and skips the rebuild and index restore
            // below.
            if(Programs.GetProgramID(Id) == Programs.ID.FreeInstagramDownload)
            {
                RefreshPresetList();
                return;
            }

            // The selection is read before Clear, because clearing resets SelectedIndex to -1.
            int actionComboIndex = presetComboBox.SelectedIndex;
            presetComboBox.Items.Clear();

            if(Programs.GetProgramID(Id) == Programs.ID.FreeYTVDownloaderClassic ||
                Programs.GetProgramID(Id) == Programs.ID.FreeDailymotionDownload ||
                Programs.GetProgramID(Id) == Programs.ID.FreeInstagramDownload ||
                Programs.GetProgramID(Id) == Programs.ID.FreeCoubDownload)
            {
                // The first entry has no preset yet; ApplyQualityPreset may later attach one.
                presetComboBox.Items.Add(new ComboBoxItem<Preset>(null, (string)GetDownloadOnlyText()));
            }

            SetActionComboItems(presetCollection.Presets);

            if(actionComboIndex == -1)
            {
                // With no earlier selection, the last saved index is restored, falling back to the
                // current SelectedIndex, which is -1 after the clear.
                actionComboIndex = GetProvider().get<int>(Defs.PN.LastPresetIndex.ToString(), presetComboBox.SelectedIndex);
            }

            // Clamp: an empty list gets -1, and -1 or an index past the end becomes 0; with 5
            // items and a saved index of 7 the first item is selected.
            if(presetComboBox.Items.Count <= 0)
            {
                actionComboIndex = -1;
            }
            else if(actionComboIndex == -1 || actionComboIndex > presetComboBox.Items.Count - 1)
            {
                actionComboIndex = 0;
            }

            presetComboBox.SelectedIndex = actionComboIndex;
            ApplyQualityPreset();
        }

        private void ApplyQualityPreset()
        {
            Preset preset = null;

            // Only the first entry, the download-only item for the two program IDs below, is given
            // a quality preset.
            if(presetComboBox.SelectedIndex != 0)
                return;

            if(Programs.GetProgramID(Id) != Programs.ID.FreeYTVDownloaderClassic &&
                Programs.GetProgramID(Id) != Programs.ID.FreeDailymotionDownload)
                return;

            // The saved desired quality is used as an index into presetCollection2. With three
            // presets, a value of 2 picks the third preset, while 3 or a negative value leaves the
            // preset null.
            int elementQuality = GetProvider().getInt(Defs.PN.DesiredVideoQuality.ToString());
            if(elementQuality >= 0 && elementQuality < presetCollection2.Presets.Count)
            {
                preset = presetCollection2.Presets[elementQuality];
            }

            (presetComboBox.Items[0] as ComboBoxItem<Preset>).Value = preset;
        }

        /// <summary>
        /// Appends one combo item per preset after any existing items, so callers that need a fresh
        /// list clear it first.
        /// </summary>
        public void SetActionComboItems(IList<Preset> presets)
        {
            if(AlnoZa.AppFx.DvsMain.Log.IsTraceEnabled)
            {
                AlnoZa.AppFx.DvsMain.Log.Trace(StringTable.StringTable.GetString(3238));
            }

            // SavePresetSettings is detached while items are added so it does not fire during
            // population, and it is reattached afterwards.
            presetComboBox.SelectedIndexChanged -= SavePresetSettings;

            ResourceManager resManDescr = new ResourceManager(StringTable.StringTable.GetString(3292), typeof(CommonData).Assembly);
            string defaultCaption;
            string descrSuffix;
            string descrKey;
            string descr;
            foreach(Preset preset in presets)
            {
                // This fallback caption from the preset's category and name is used when no
                // resource text is found.
                defaultCaption = string.Format(StringTable.StringTable.GetString(3362), StringTable.StringTable.GetString(3392), preset.Category, preset.Name);

                // The resource key suffix depends on whether the preset name contains a given
                // string, so presets in one category can map to two descriptions.
                descrSuffix = preset.Name.Contains(StringTable.StringTable.GetString(3416)) ?
                    StringTable.StringTable.GetString(3468) : StringTable.StringTable.GetString(3436);

                descrKey = string.Format(StringTable.StringTable.GetString(3502), preset.Category, descrSuffix);

                descr = resManDescr.GetString(descrKey);

                // A null or empty resource lookup falls back to the formatted default caption.
                presetComboBox.Items.Add(new ComboBoxItem<Preset>(preset, string.IsNullOrEmpty(descr) ? defaultCaption : descr));
            }

            presetComboBox.SelectedIndexChanged += SavePresetSettings;

            if(AlnoZa.AppFx.DvsMain.Log.IsTraceEnabled)
            {
                AlnoZa.AppFx.DvsMain.Log.Trace(StringTable.StringTable.GetString(3538));
            }
        }

        private void UpdateButtons()
        {
            // Control access must happen on the UI thread, so calls from other threads are
            // marshalled with Invoke and the current call ends.
            if(InvokeRequired)
            {
                Invoke(new SimpleCallback(UpdateButtons));
                return;
            }

            // The scan and the button updates run under the cachedItems lock.
            lock(cachedItems)
            {
                // Stop-button visibility before this update is kept and passed to UpdateProgress
                // at the end.
                bool progressVisible = stopButton.Visible;
                bool canStart = false;
                bool hasActive = false;
                bool hasOpening = false;

                foreach(DliItem item in downloadList.Items)
                {
                    if(CanConvertItem(item, false))
                        canStart = true;

                    if(DownloadHelpers.DownloadUtilities.IsActiveState(item))
                        hasActive = true;

                    if(item.State == DliItem.ItemState.Opening)
                        hasOpening = true;

                    // The scan can stop early once all three flags are set, since none can turn
                    // back to false.
                    if(canStart && hasActive && hasOpening)
                        break;
                }

                // && binds tighter than ||, so any active item makes the form busy, while opening
                // items count only when bannerShown is set.
                bool busy = hasActive || hasOpening && bannerShown;
                if(busy)
                {
                    stopButton.Visible = true;
                    startButton.Visible = false;
                }
                else
                {
                    startButton.Visible = true;
                    stopButton.Visible = false;
                }

                startButton.Enabled = canStart;

                // Once the idle state shows, bannerShown is reset and pending items are dropped.
                if(startButton.Visible)
                    bannerShown = false;

                if(startButton.Visible)
                    pendingItems.Clear();

                // Presets can be changed only while the stop button is hidden.
                SetPresetComboEnabled(!stopButton.Visible);
                appExtender.DoAction(Defs.ACT.UpdateSize, this, EstimateTotalSizeMb(), null, null);
                UpdateProgress(progressVisible);
            }
        }

        private void UpdateStartButton()
        {
            if(InvokeRequired)
            {
                Invoke(new NotifyCallback(UpdateStartButton));
                return;
            }

            if(AlnoZa.AppFx.DvsMain.Log != null && AlnoZa.AppFx.DvsMain.Log.IsTraceEnabled)
            {
                AlnoZa.AppFx.DvsMain.Log.Trace(StringTable.StringTable.GetString(3590));
            }

            // While the stop button is shown, Enabled is left as it is.
            if(!startButton.Visible)
                return;

            foreach(DliItem item in downloadList.Items)
            {
                // Unlike UpdateButtons, an item still opening also enables Start once it has a
                // non-empty title.
                if(CanConvertItem(item, false) ||
                    (item.State == DliItem.ItemState.Opening && !string.IsNullOrEmpty(item.Title)))
                {
                    startButton.Enabled = true;
                    return;
                }
            }

            startButton.Enabled = false;
        }

        private void UpdateMenuItems()
        {
            if(AlnoZa.AppFx.DvsMain.Log.IsTraceEnabled)
            {
                AlnoZa.AppFx.DvsMain.Log.Trace(StringTable.StringTable.GetString(3646));
            }

            bool hasActive = false;
            bool hasPaused = false;
            foreach(DliItem item in downloadList.Items)
            {
                // Downloading, Processing and Enqueued count as active; Paused is tracked apart,
                // and other states set neither flag.
                if(item.State == DliItem.ItemState.Downloading || item.State == DliItem.ItemState.Processing ||
                    item.State == DliItem.ItemState.Enqueued)
                {
                    hasActive = true;
                }
                else if(item.State == DliItem.ItemState.Paused)
                {
                    hasPaused = true;
                }

                if(hasActive && hasPaused)
                    break;
            }

            clearListMenuItem.Enabled = hasActive;
            historyMenuItem.Enabled = hasActive;
            pauseMenuItem.Enabled = hasPaused;
            cancelMenuItem2.Enabled = hasPaused;

            // The same scan is repeated over only the selected items to drive the per-selection
            // menu entries.
            hasActive = false;
            hasPaused = false;
            foreach(DliItem item in downloadList.SelectedItems)
            {
                if(item.State == DliItem.ItemState.Downloading || item.State == DliItem.ItemState.Processing ||
                    item.State == DliItem.ItemState.Enqueued)
                {
                    hasActive = true;
                }
                else if(item.State == DliItem.ItemState.Paused)
                {
                    hasPaused = true;
                }

                if(hasActive && hasPaused)
                    break;
            }

            pauseSelectedMenuItem.Enabled = hasActive;
            resumeMenuItem.Enabled = hasPaused;
        }

        private void UpdateEmptyState()
        {
            if(InvokeRequired)
            {
                Invoke(new CompletionCallback(UpdateEmptyState));
                return;
            }

            if(AlnoZa.AppFx.DvsMain.Log != null)
            {
                AlnoZa.AppFx.DvsMain.Log.Trace(StringTable.StringTable.GetString(3728));
            }

            // The startup control is hidden once any item exists and is not shown again here.
            if(downloadList.Items.Count != 0)
            {
                startupControl.Visible = false;
            }

            // The content panel needs an empty list, a visible form, a hidden startup control and
            // no visible please-wait form.
            contentPanel.Visible = downloadList.Items.Count == 0 && Visible && !startupControl.Visible &&
                (pleaseWaitForm == null || !pleaseWaitForm.Visible);
            // Layout runs after the visibility changes so it uses the new panel states.
            LayoutControls();
            LayoutControls2();

            // The empty label does not depend on the startup control or the please-wait form.
            emptyLabel.Visible = downloadList.Items.Count == 0 && Visible;
        }
    }
}
