/*
 * Builds the main window's controls and keeps some menus and the preset combo box in step with
 * stored settings. InitializeComponents sizes the window against the primary screen and adds a
 * startup control to the download list, hidden, whose onClose event calls OnStartupClosed. It then
 * joins the clipboard viewer chain, assigns images, prunes and fills menus, and lays out the
 * controls. PopulateProgramsMenu turns a settings value into menu items whose tag holds an
 * executable path, which OnProgramMenuClick later launches. RefreshPresetList rebuilds three fixed
 * preset entries and restores a selection clamped to the list.
 */
namespace FreeAllDownload
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using AlnoZa.AppFx;
	using AlnoZa.AppFxApi;
	using AlnoZa.Controls;
	using AlnoZa.Presets;
	using AlnoZa.Utils;

	public partial class Main : DvsMain
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void InitializeComponents()
		{
			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringTable.GetHiddenString(1984));
			}

			// The cap on width in maximized mode comes from slot 1 of currentState.
			MaximizedModeMaxWidth = (int)currentState.Get(1);
			var bounds = GetScreenBounds(GetPrimaryScreen());
			// Centres the window on the primary screen. With a screen 1920 pixels wide and a
			// window 800 wide, the left edge is 960 - 400 = 560; integer division drops any half
			// pixel.
			MaximizedModeLeft = bounds.Width / 2 - GetControlWidth(this) / 2;
			// The current height is recorded as the default before the layout calls below run.
			DefaultHeight = GetControlHeight(this);

			// The startup control is parented to the download list and starts hidden; subscribing
			// OnStartupClosed lets its close event give the area back to contentPanel.
			startupControl = new StartupControl(StartupControl.ViewMode.OnlyPremium);
			SetControlParent(startupControl, downloadList);
			startupControl.onClose += OnStartupClosed;
			SetControlVisible(startupControl, false);
			LayoutControls2();

			SetControlText(this, propman[App_Title_PN.ToString()]);
			SetLabelTabStop(downloadLinkLabel, false);
			SetLabelTabStop(folderLink, false);
			SetLabelTabStop(copyLinkHintLabel, false);

			downloadList.SetLogger(AlnoZa.AppFx.Logger.GetLogger((string)GetMemberName(typeof(Dl2View))));
			// Joins the clipboard viewer chain with this window's handle and keeps the handle
			// returned for the next viewer in nextClipboardViewer, so clipboard messages can be
			// passed along the chain.
			nextClipboardViewer = IntToHandle(WinApi.SetClipboardViewer(HandleToInt(GetControlHandle(this))));

			// Images come from resolving a resource name through ProcessObject; the cast to Image
			// throws InvalidCastException if the object found is of another type.
			facebookButton.ImageNorm = (Image)ProcessObject(StringTable.StringTable.GetHiddenString(2010));
			browseButton.ImageNorm = (Image)ProcessObject(StringTable.StringTable.GetHiddenString(2030));
			addButton.ImageNorm = (Image)ProcessObject(StringTable.StringTable.GetHiddenString(2046));
			aboutButton.ImageNorm = (Image)ProcessObject(StringTable.StringTable.GetHiddenString(2064));
			SetPictureImage(logoPictureBox, ProcessObject(StringTable.StringTable.GetHiddenString(2086)));

			// For three legacy program IDs, the popular menu is removed from the main menu strip
			// before the other menus are filled.
			if ((legacyDvsProgId == Programs.ID.FreeDailymotionDownload) ||
				(legacyDvsProgId == Programs.ID.FreeNicoVideoDownload) ||
				(legacyDvsProgId == Programs.ID.FreeInstagramDownload))
			{
				RemoveToolStripItem(GetToolStripItems(mainMenuStrip), popularMenu);
			}

			// Menus are built and given images before layout runs, and only after that is the
			// preset combo enabled.
			RebuildPresetMenu();
			PopulateProgramsMenu();
			LocalizeMenuItems();
			LayoutControls();
			SetPresetComboEnabled(true);

			if (Log.IsDebugEnabled)
			{
				Log.Debug(StringTable.StringTable.GetHiddenString(2100));
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnStartupClosed()
		{
			// Swaps the startup control for the content panel, then runs both layout passes again
			// because the set of visible controls has changed.
			SetControlVisible(startupControl, false);
			SetControlVisible(contentPanel, true);
			LayoutControls();
			LayoutControls2();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void LocalizeMenuItems()
		{
			// Each item, one separator among them, gets an image from a resource name passed
			// through ProcessObject; no item text is changed here.
			SetToolStripItemImage(donateMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2126)));
			SetToolStripItemImage(mailRuMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2150)));
			SetToolStripItemImage(copyLinkMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2180)));
			SetToolStripItemImage(facebookMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2212)));
			SetToolStripItemImage(twitterMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2244)));
			SetToolStripItemImage(emailMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2272)));
			SetToolStripItemImage(clearRecentMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2304)));
			SetToolStripItemImage(dailymotionMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2342)));
			SetToolStripItemImage(englishMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2382)));
			SetToolStripItemImage(germanMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2406)));
			SetToolStripItemImage(flickrMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2450)));
			SetToolStripItemImage(fileSeparatorTwo, ProcessObject(StringTable.StringTable.GetHiddenString(2476)));
			SetToolStripItemImage(fileSaveMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2504)));
			SetToolStripItemImage(advancedSettingsMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2546)));
			SetToolStripItemImage(pinterestMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2586)));
			SetToolStripItemImage(clearCacheMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2630)));
			SetToolStripItemImage(odnoklassnikiMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2672)));
			SetToolStripItemImage(feedbackMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2706)));
			SetToolStripItemImage(licenseMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2730)));
			SetToolStripItemImage(diagnosticsMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2772)));
			SetToolStripItemImage(helpMenuItem2, ProcessObject(StringTable.StringTable.GetHiddenString(2812)));
			SetToolStripItemImage(fileExitMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2848)));
			SetToolStripItemImage(aboutMenuItem2, ProcessObject(StringTable.StringTable.GetHiddenString(2872)));
			SetToolStripItemImage(generalSettingsMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2898)));
			SetToolStripItemImage(proxyMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2934)));
			SetToolStripItemImage(bilibiliMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(2974)));
			SetToolStripItemImage(bandcampMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(3010)));
			SetToolStripItemImage(clearLogMenuItem, ProcessObject(StringTable.StringTable.GetHiddenString(3050)));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void PopulateProgramsMenu()
		{
			// The settings key is a fixed prefix joined to the MoreYTPrograms property name; if
			// the key is missing, the programs menu is left as it is.
			var key = (string)ConcatTwo(StringTable.StringTable.GetHiddenString(3100), PropertyNames.MoreYTPrograms.ToString());

			if (!propman.ContainsKey(key))
			{
				return;
			}

			var res = propman[key];
			// The value is split on each character of a separator string, and empty pieces are
			// dropped, so doubled separators produce no blank entries.
			var urls = (IList<string>)SplitText(res, ConvertToCharArray(StringTable.StringTable.GetHiddenString(3110)), StringSplitOptions.RemoveEmptyEntries);

			foreach (var url in urls)
			{
				// An entry is skipped if Programs does not recognise it or if its executable is
				// not on disk.
				if (Programs.GetProgramID(url) == Programs.ID.Unknown)
				{
					continue;
				}

				if (!FileExists(Programs.GetAppPath(url)))
				{
					continue;
				}

				// The separator is added only when the list's first entry passes both checks; if
				// that entry is skipped, no separator is added at all.
				if (urls.IndexOf(url) == 0)
				{
					AddToolStripItem(GetDropDownItems(programsMenu), new ToolStripSeparator());
				}

				var menuItem = new ToolStripMenuItem(Programs.GetHumanName(url));
				// The executable path is stored in the item's Tag, where OnProgramMenuClick reads
				// it back.
				SetItemTag(menuItem, Programs.GetAppPath(url));
				AddItemClickHandler(menuItem, new EventHandler(OnProgramMenuClick));
				AddToolStripItem(GetDropDownItems(programsMenu), menuItem);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OnProgramMenuClick(object sender, EventArgs e)
		{
			// Senders that are not menu items, and paths that no longer exist, are ignored, so a
			// program deleted after the menu was built is not started.
			var menuItem = sender as ToolStripMenuItem;

			if (menuItem == null)
			{
				return;
			}

			if (!FileExists(GetItemTag(menuItem) as string))
			{
				return;
			}

			StartProcessByPath(GetItemTag(menuItem) as string);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void RefreshPresetList()
		{
			// The current selection is read before the items are cleared, so it can be restored
			// afterwards.
			var selectedPresetIndex = GetSelectedIndex(presetComboBox);

			ClearComboItems(GetComboItems(presetComboBox));
			// Three fixed entries with no Preset attached are added, so the list holds exactly
			// three items from here on.
			AddComboItem(GetComboItems(presetComboBox), new ComboBoxItem<Preset>(null, (string)GetDetectAllText()));
			AddComboItem(GetComboItems(presetComboBox), new ComboBoxItem<Preset>(null, (string)GetDetectOnlyPicturesText()));
			AddComboItem(GetComboItems(presetComboBox), new ComboBoxItem<Preset>(null, (string)GetDetectOnlyVideosText()));

			// If nothing was selected, the last saved index is read from settings, with the
			// combo's current index as the default.
			if (selectedPresetIndex == -1)
			{
				selectedPresetIndex = GetProvider().@get<int>(Defs.PN.LastPresetIndex.ToString(), GetSelectedIndex(presetComboBox));
			}

			// Clamps the index: an empty list gives -1, and an unset or out-of-range index becomes
			// 0. For example, a saved index of 5 with three items is past the last index, 2, so
			// item 0 is selected.
			if (GetComboItemCount(GetComboItems(presetComboBox)) <= 0)
			{
				selectedPresetIndex = -1;
			}
			else if ((selectedPresetIndex == -1) || (selectedPresetIndex > GetComboItemCount(GetComboItems(presetComboBox)) - 1))
			{
				selectedPresetIndex = 0;
			}

			SetSelectedIndex(presetComboBox, selectedPresetIndex);
		}
	}
}
