/*
 * Fills and refreshes the playlist window for the current download item and builds its format and
 * preset menus. InitializeView stops the refresh timer, works out from the item's state whether
 * the user may still act on it, then calls RefreshControls and loads the sub-items into one of two
 * list views, chosen by IsLargePlaylist. That flag is stored in controlsDisabled, which
 * UpdateCheckboxes reads to size the options control, so the flag must be set first. The
 * right-click format menu reuses the presetMenu and cancelMenuItem2 items.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		/// <summary>
		/// An item is actionable only while it is not failed, completed or cancelled and not busy.
		/// </summary>
		private Boolean IsItemActionable()
		{
			bool failed = currentItem.State == DliItem.ItemState.Failed;
		    if (failed)
			{
			    return false;
			}
		    bool completed = currentItem.State == DliItem.ItemState.Completed;
		    if (completed)
		    {
		        return false;
		    }
		    bool cancelled = currentItem.State == DliItem.ItemState.Cancelled;
            if (cancelled)
		    {
		        return false;
		    }
		    return !currentItem.IsBusy;
		}

		private void InitializeView(object sender, EventArgs e)
		{
			refreshTimer.Enabled = false;

			Boolean actionable = IsItemActionable();

			// With no sub-item list the method stops here, leaving the refresh timer off and the
			// controls untouched.
			if (currentItemInfo.SubItems == null)
			{
				return;
			}

			RefreshControls(actionable);

			if (currentItemInfo.SubItems != null && currentItemInfo.SubItems.Count != 0)
			{
				ReloadItems(currentItemInfo.SubItems);
			}
			else
			{
				actionable = false;
				UpdateVideosInfo();
			}

			if (!actionable)
			{
				ApplyChecksEnabled(false);
			}

			UpdateSelectAllState();

			// The handler is attached only after the list is filled, so check changes made while
			// populating are not passed to OnItemChecked.
			if (IsLargePlaylist())
			{
				playlistView.ItemChecked += OnItemChecked;
			}
		}

		private void PopulateItems(IList<DliItem> items)
		{
			logWriter.Debug("PlaylistForm::ProcessDownloadInitietedEvent() - entered");

			downloadView.Items.Clear();
			playlistView.Items.Clear();

			// Automatic refresh on count changes is paused while adding items one at a time and
			// restored after the loop.
			downloadView.RefreshUpdateOnItemCountChanged = false;

			for (var i = 0; i < items.Count; ++i)
			{
				var item = items[i];

				if (!IsLargePlaylist())
				{
					downloadView.Items.Add(item);

					// Redraws once when the first screen fills. With VisibleCount 10 that is at i
					// = 9. With only 4 items it is at the last one, i = 3. && binds tighter than
					// ||.
					if (i == downloadView.VisibleCount - 1 ||//first screen of search results
						i == items.Count - 1 && i < downloadView.VisibleCount)//the last search result, not filled the first screen
					{
						downloadView.Refresh(true);
					}
				}
				else
				{
					CreateListViewItem(item);
					playlistView.Refresh();
				}

				UpdateItemState(item);
			    
				// If the window is hidden or closed with OK or Cancel, the loop stops and the
				// remaining items are not added.
				if (!this.Visible || DialogResult == DialogResult.OK || DialogResult == DialogResult.Cancel)
				{
					return;
				}
			}

			downloadView.RefreshUpdateOnItemCountChanged = true;
			downloadView.Refresh(true);

			playlistView.Refresh();

			logWriter.Debug("PlaylistForm::ProcessDownloadInitietedEvent() - leaving");
		}

		private void ReloadItems(IList<DliItem> items)
		{
			PopulateItems(items);

			UpdateVideosInfo();
		}

		private void UpdateItemState(DliItem item)
		{
			DliItemInfo itemInfo;
			// Items without item info keep their current Enabled and Checked values.
			if (!DownloadUtilities.TryGetItemInfo(item, out itemInfo))
			{
				return;
			}

			switch (item.State)
			{
			case DliItem.ItemState.Failed:
			case DliItem.ItemState.Cancelled:
				{
					item.Enabled = false;
					item.Checked = false;
				}

				break;
			// Completed items stay checked but cannot be changed.
			case DliItem.ItemState.Completed:
				{
					item.Enabled = false;
					item.Checked = true;
				}

				break;
			default:
				{
					// Follows the state of the form's current item, not of this item.
					item.Enabled = IsItemActionable();
				}

				break;
			}
		}

		private String GetFreeSpaceText()
		{
			Double freeSpace = 0;

			try
			{
				// Divides by 1024 three times, so 5,368,709,120 becomes 5. Any exception yields
				// "-" instead of a number.
				freeSpace = FileUtils.GetFreeSpaceOnDriveEx(outputFolder) / 1024ul / 1024ul / 1024ul;
			}
			catch (Exception)
			{
				return String.Format("-", new object[0]);
			}

			return String.Format("{0}", freeSpace);
		}

		private void RefreshControls(Boolean actionable)
		{
			Text = currentItem.Title;

			controlsDisabled = !actionable;

			playlistView.Visible = IsLargePlaylist();
			downloadView.Visible = !IsLargePlaylist();

			UpdateCheckboxes(actionable);
			UpdateVideosInfo();
			UpdateSelectAllState();

			presetList.Clear();

			// The same property controls the visibility of both the menu item and its separator.
			exitMenuItem.Visible = propsProvider.getBool(Defs.PN.TagsEditingEnabled.ToString());
			sixthSeparator.Visible = propsProvider.getBool(Defs.PN.TagsEditingEnabled.ToString());

			CreatePresetMenu();
			CreateShowAllFormatsItem();
		}

		private void ApplyChecksEnabled(Boolean enabled)
		{
			downloadView.SetChecksEnabled(enabled);
		}

		private void UpdateCheckboxes(Boolean enabled)
		{
			selectAllCheckBox.Enabled = enabled;
			selectAllCheckBox.Visible = enabled;
			hintLabel.Visible = enabled;

			// The options control collapses to zero width when controls are disabled. Its left
			// edge is then set so that its right edge lines up with freeSpaceLabel's width.
			GetOptionsControl().Width = controlsDisabled ? 0 : defaultFormatIndex;
			GetOptionsControl().Left = freeSpaceLabel.Width - GetOptionsControl().Width;
		}

		private void SetControlsEnabled(Boolean enabled)
		{
			// Must be set before UpdateCheckboxes, which reads it.
			controlsDisabled = !enabled;

			ApplyChecksEnabled(enabled);
			UpdateCheckboxes(enabled);
		}

		#region IPlaylist Members

		public void DisableControls(UInt64 taskId)
		{
			// Only acts on the task this form is showing. Other ids are ignored.
			if (currentItemInfo != null && currentItemInfo.Id == taskId)
			{
				SetControlsEnabled(false);
			}
		}

		#endregion

		private void ShowItemContextMenu(DliItem item)
		{
			DliItemInfo itemInfo;
			if (!DownloadUtilities.TryGetItemInfo(item, out itemInfo))
			{
				return;
			}

			// No menu is shown for items with no known stream formats.
			if (itemInfo.StreamDefs == null || itemInfo.StreamDefs.Count == 0)
			{
				return;
			}

			BuildFormatMenu(itemInfo);

			contextMenu.Show(downloadView.GetRowSpecialPoint(item));

			UpdateVideosInfo();
		}

		private void BuildFormatMenu(DliItemInfo itemInfo)
		{
			contextMenu.Items.Clear();
			// The item info travels on the menu's Tag, and each format entry carries its
			// StreamDef, so the click handler knows both.
			contextMenu.Tag = itemInfo;

			VssHelpers.StreamDef selectedFormat = itemInfo.GetSelectedFormat();

			foreach (VssHelpers.StreamDef streamDef in itemInfo.StreamDefs)
			{
				ToolStripMenuItem formatItem = new ToolStripMenuItem(VssHelpers.StreamDefToLongString(streamDef, 0ul));
				formatItem.Click += OnFormatItemClicked;
				formatItem.Tag = streamDef;

				if (selectedFormat.Equals(streamDef))
				{
					formatItem.Checked = true;
				}

				contextMenu.Items.Add(formatItem);
			}

			contextMenu.Items.Add(new ToolStripSeparator());
			contextMenu.Items.Add(presetMenu);
			contextMenu.Items.Add(new ToolStripSeparator());
			contextMenu.Items.Add(cancelMenuItem2);
		}

		private ToolStripMenuItem CreatePresetMenu()
		{
			// Replaces the presetMenu field with a new menu each time this runs.
			presetMenu = new ToolStripMenuItem(GetPresetMenuText());
			presetMenu.DropDownItemClicked += OnQualityItemClicked;
			presetMenu.DropDownOpening += UpdatePresetChecks;

			ResourceManager presetNames = new ResourceManager("AlnoZa.Resources.Presets", typeof(CommonData).Assembly);

			foreach (Preset preset in presets)
			{
				// Falls back to the preset's own name when the resource has no text for it.
				String text = presetNames.GetString(preset.Name);

				ToolStripItem presetItem = presetMenu.DropDownItems.Add(String.IsNullOrEmpty(text) ? preset.Name : text);
				presetItem.Tag = preset;
			}

			return presetMenu;
		}

		private void UpdatePresetChecks(object sender, EventArgs e)
		{
			foreach (ToolStripItem presetItem in presetMenu.DropDownItems)
			{
				(presetItem as ToolStripMenuItem).Checked = false;
			}

			// The stored quality is used as an index into the preset items. For example, 2 with
			// four presets checks the third, and an index past the end leaves none checked.
			Int32 quality = propsProvider.getInt(Defs.PN.DesiredVideoQuality.ToString());

			if (presetMenu.DropDownItems.Count > quality)
			{
				(presetMenu.DropDownItems[quality] as ToolStripMenuItem).Checked = true;
			}
		}

		/// <summary>
		/// Subscriptions to this event are added to and removed from closeHandler.
		/// </summary>
		public event VoidDelegate setDefaultFormatClick
		{
			add
			{
				closeHandler += value;
			}
			remove
			{
				closeHandler -= value;
			}
		}
	}
}
