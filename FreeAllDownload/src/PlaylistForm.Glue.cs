using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.Utils;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm, IPlaylist
	{
		public PlaylistForm(PropsProvider provider)
		{
			propsProvider = provider;
			presetList = new List<Preset>();
			stateToken = new object();

			InitializeComponent();

			// The view's designed top is the offset it keeps below the selection controls while
			// they are shown (see OnResize and UpdateCheckboxes).
			defaultFormatIndex = downloadView.Top;

			searchBox.TextChanged += new EventHandler(OnSearchTextChanged);
			searchBox.KeyPress += new KeyPressEventHandler(OnSearcResultBoxBackSpace);
		}

		/// <summary>
		/// The list that shows the videos: playlistView for a large playlist, downloadView otherwise.
		/// </summary>
		private Control GetActiveView()
		{
			if (IsLargePlaylist())
				return playlistView;
			return downloadView;
		}

		private Boolean IsListViewActive(ListView listView)
		{
			return GetActiveView() == listView;
		}

		/// <summary>
		/// The search box: it shares the selection controls' row and is folded away with them.
		/// </summary>
		private Control GetOptionsControl()
		{
			return searchBox;
		}

		private void DoCleanSearchResults(SearchTextBox box)
		{
			// Clearing the text raises TextChanged, which lists every video again.
			box.Clear();
		}

		/// <summary>
		/// The playlist's own check state from its videos: Checked when all are checked, Unchecked
		/// when none is, Indeterminate otherwise.
		/// </summary>
		private CheckState GetMainItemSelectionState()
		{
			int nChecked = 0;
			foreach (DliItem it in currentItemInfo.SubItems)
			{
				if (it.Checked)
					nChecked++;
			}

			if (nChecked == 0)
				return CheckState.Unchecked;
			return nChecked == currentItemInfo.SubItems.Count ? CheckState.Checked : CheckState.Indeterminate;
		}

		private void ApplyMainItemSelectionState(CheckState state)
		{
			// The playlist stays checked as long as one of its videos is.
			currentItem.Checked = state != CheckState.Unchecked;
		}

		private String SelectedOfCaption()
		{
			return CommonData.Of;
		}

		private String TotalSizeCaption()
		{
			return CommonData.Videos;
		}

		private String FreeSpaceCaption()
		{
			return Strings.DiscSpace;
		}

		private String GetMessageCaption()
		{
			return Strings.UrlIsProcessing;
		}

		private String GetMessageDetails()
		{
			return Strings.StopProcessQuestion;
		}

		private String GetPresetMenuText()
		{
			return Strings.SetDefaultFormat;
		}

		private String GetShowAllFormatsTitle()
		{
			return Strings.ShowAllFormats;
		}
	}
}
