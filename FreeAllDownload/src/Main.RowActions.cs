/*
 * Routes each action raised on a row of the download list to the matching handler. OnRowAction
 * dispatches on the action type and hands the row's item to download, removal, format, playback
 * and playlist helpers. The format menu works through shared state: BuildFormatMenu stores the
 * item info in contextMenu.Tag and each stream definition in its menu entry's tag.
 * OnFormatMenuItemClick reads both back and passes the stream Id to UpdateItemEstimate, which
 * stores the choice and refreshes the row's format and size text. The menu must therefore be built
 * for an item before any of its entries is clicked.
 */
namespace FreeAllDownload
{
	using System;

	using Controls = AlnoZa.Controls;

	using Utils = AlnoZa.Utils;
	using VssHelpers = AlnoZa.Utils.VssHelpers;

	public partial class Main
	{
	    /// <summary>
	    /// Every case ends in return, so no action type falls through into another handler.
	    /// </summary>
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private void OnRowAction(
		  object sender,
		  AlnoZa.Controls.Dl2View.RowActionEventArgs args )
	    {
			string urlToOpen;
			string fileToOpen;
			Utils.DliItemInfo userData;
			bool onlyUnknownVF;
			System.Windows.Forms.DialogResult drslt;

			if (Log.IsTraceEnabled)
				Log.Trace(StringTable.StringTable.GetString(13840) + args.ActionType.ToString());

			switch (args.ActionType)
			{
				// These action types are logged above but otherwise ignored.
				case AlnoZa.Controls.ListItemActionType.Click:
				case AlnoZa.Controls.ListItemActionType.MouseRightButtonClicked:
				case AlnoZa.Controls.ListItemActionType.ComboIndexChanged:
				case AlnoZa.Controls.ListItemActionType.SelectedStateChanged:
				case AlnoZa.Controls.ListItemActionType.CheckClicked:
					return;

				// The order of checks matters: a failed item shows its error first, and a
				// multi-item that is not opening shows options even when it is completed, so only
				// a completed single item opens the folder.
				case AlnoZa.Controls.ListItemActionType.DoubleClick:
					if (args.Item.State == Utils.DliItem.ItemState.Failed)
					{
						HandleDownloadError(args.Item);
						return;
					}
					if (args.Item.IsMultiItem && args.Item.State != Utils.DliItem.ItemState.Opening)
					{
						ShowDownloadOptions(args.Item);
						return;
					}
					if (args.Item.State == Utils.DliItem.ItemState.Completed)
						OnOpenFolderClicked(sender, null);
					return;

				// Ctrl+double-click opens the row's source URL in the browser and logs an error
				// when OpenUrlInBrowser returns nonzero.
				case AlnoZa.Controls.ListItemActionType.DoubleClickCtrl:
					urlToOpen = args.Item.Url;
					if (IsNullOrEmptyText(urlToOpen))
						return;
					if (Utils.NetUtils.OpenUrlInBrowser(urlToOpen) != 0)
						Log.Error(StringTable.StringTable.GetString(13886) + urlToOpen + StringTable.StringTable.GetString(13928));
					return;

				// Only multi-items react to a title change, by preparing their output folder again
				// under the current output folder.
				case AlnoZa.Controls.ListItemActionType.TitleChanged:
					if (args.Item.IsMultiItem)
						PrepareOutputFolder(args.Item, getOutputFolder());
					return;

				// After removal the buttons and the empty-list state are refreshed so they match
				// the new row count.
				case AlnoZa.Controls.ListItemActionType.RemoveButtonClicked:
					if (args.Item == null)
						return;
					RemoveItem(args.Item, false);
					UpdateButtons();
					UpdateEmptyState();
					return;

				// For this program ID, while the stop button is hidden, start goes through
				// OnPageLoaded, which processes the whole list instead of this single row.
				case AlnoZa.Controls.ListItemActionType.StartButtonClicked:
					if (Utils.Programs.GetProgramID(Id) == Utils.Programs.ID.FreeYouTubeToDVDConverter &&
						!GetControlVisible(stopButton))
					{
						OnPageLoaded(sender, null);
						return;
					}
					getBannerParamsAndShowBannerInThread(100);
					ProcessDownloads(args.Item);
					return;

				case AlnoZa.Controls.ListItemActionType.PauseButtonClicked:
					UpdateDownloadingItems(args.Item);
					return;

				case AlnoZa.Controls.ListItemActionType.StopButtonClicked:
					CleanupOutputFiles(args.Item);
					return;

				case AlnoZa.Controls.ListItemActionType.FormatButtonClicked:
					if (args.Item.IsMultiItem)
					{
						ShowDownloadOptions(args.Item);
						return;
					}
					// A choice only exists with more than one stream, so a missing item info or a
					// single stream just notifies the list that it was activated.
					if (!DownloadHelpers.DownloadUtilities.TryGetItemInfo(args.Item, out userData) ||
						userData.StreamDefs == null ||
						userData.StreamDefs.Count <= 1)
					{
						downloadList.NotifyParentEvent(AlnoZa.Controls.Dl2View.ParentEvent.Activated);
						return;
					}
					// The flag starts from the first stream and is ANDed with every stream, the
					// first included, so it stays true only if all are unknown; for unknown, mp4,
					// unknown it ends false and the menu is shown.
					onlyUnknownVF = userData.StreamDefs[0].VideoFormat ==
						AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
					foreach (VssHelpers.StreamDef vsd in userData.StreamDefs)
					{
						onlyUnknownVF &= vsd.VideoFormat == AlnoZa.dlhpr_extern.WebMediaFormatType.MEDIA_FORMAT_TYPE_UNKNOWN;
					}
					if (onlyUnknownVF)
					{
						downloadList.NotifyParentEvent(AlnoZa.Controls.Dl2View.ParentEvent.Activated);
						return;
					}
					ShowStreamContextMenu(args.Item);
					return;

				case AlnoZa.Controls.ListItemActionType.LearnMoreButtonClicked:
					HandleDownloadError(args.Item);
					return;

				case AlnoZa.Controls.ListItemActionType.OutputFolderButtonClicked:
					OpenOutputFolder();
					return;

				case AlnoZa.Controls.ListItemActionType.PlayButtonClicked:
					if (args.Item.IsMultiItem)
						return;
					// The converted file is preferred; the downloaded file is opened when the
					// converted one does not exist.
					fileToOpen = (args.Item.UserData as Utils.DliItemInfo).OutputFileNameAfterConversion;
					if (!FileExists(fileToOpen))
						fileToOpen = (args.Item.UserData as Utils.DliItemInfo).OutputFileNameAfterDownloading;
					DownloadHelpers.DownloadUtilities.OpenFileOrUrl(fileToOpen);
					return;

				case AlnoZa.Controls.ListItemActionType.CancelOpeningClick:
					// The playlist parser is stopped only when the user answers Yes.
					drslt = Utils.MessageBoxEx.Show(this, StringTable.StringTable.GetString(13956),
						GetMessageCaption(), System.Windows.Forms.MessageBoxButtons.YesNo);
					if (drslt == System.Windows.Forms.DialogResult.Yes)
						StopPlaylistParser(args.Item);
					return;

				default:
					return;
			}
		}

	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private void StopPlaylistParser( Utils.DliItem item )
	    {
	        // Only playlist items are handled, and only while a parser exists; an exception thrown
	        // by RemoveTask is caught and does not reach the caller.
	        if ( item.Kind != Utils.DliItem.ItemKind.Playlist )
		        return;
	        if ( playlistParser == null )
		        return;
	        try
	        {
		        playlistParser.RemoveTask((item.UserData as Utils.DliItemInfo).Id);
	        }
	        catch ( Exception e ) {e.ToString();}
	    }

	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private void BuildFormatMenu(
		  Utils.DliItemInfo itemInfo )
	    {
		    Utils.VssHelpers.StreamDef selectedFormat, bestAudio;
	        ulong fileSz;

	        // Clearing first means the menu lists only this item's streams, and the fixed entries
	        // added below must be added again on every build.
	        contextMenu.Items.Clear();
	        contextMenu.Tag = itemInfo;

	        selectedFormat = itemInfo.GetSelectedFormat();
	        bestAudio = itemInfo.GetBestAudioStream();
	        // The best audio stream's size is passed into every label, so each entry shows a size
	        // that includes the audio; it is 0 when there is no audio stream.
	        fileSz = (ulong)(
		        bestAudio == null ?
		        0L : (long)bestAudio.Size );

	        foreach ( Utils.VssHelpers.StreamDef streamDef in itemInfo.StreamDefs )
	        {
		        System.Windows.Forms.ToolStripMenuItem tsi =
			        new System.Windows.Forms.ToolStripMenuItem(
			        Utils.VssHelpers.StreamDefToLongString( streamDef, fileSz ) );

		        AddItemClickHandler( tsi, new EventHandler( OnFormatMenuItemClick ) );
		        SetItemTag( tsi, streamDef );
		        // The entry equal to the currently selected format is shown checked.
		        if ( selectedFormat.Equals( streamDef ) )
			        SetMenuItemChecked( tsi, true );
		        contextMenu.Items.Add( tsi );
	        }

	        contextMenu.Items.Add( new System.Windows.Forms.ToolStripSeparator() );
	        contextMenu.Items.Add( presetsMenu );
	        contextMenu.Items.Add( new System.Windows.Forms.ToolStripSeparator() );
	        contextMenu.Items.Add( helpMenuItem );
	    }

	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private void OnFormatMenuItemClick( object sender,
		  EventArgs e )
	    {
		    Utils.DliItemInfo dli;
	        ulong fileId;

	        // The item comes from the menu's Tag and the stream from the clicked entry's tag; if
	        // either is missing or the sender is not a menu item, nothing changes.
	        dli = contextMenu.Tag as Utils.DliItemInfo;
	        if ( dli == null )
		        return;

	        if (!( sender is
			         System.Windows.Forms.ToolStripMenuItem ))
		        return;

	        if ( GetItemTag( sender as System.Windows.Forms.ToolStripMenuItem ) == null )
		        return;

	        fileId = ( GetItemTag(
		        sender as System.Windows.Forms.ToolStripMenuItem ) as VssHelpers.StreamDef ).Id;
	        UpdateItemEstimate( dli, fileId );
	    }

	    /// <summary>
	    /// Returns early when a cancel has been requested. Passing null to ProcessDownloads starts the
	    /// list as a whole rather than one row.
	    /// </summary>
	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private void OnPageLoaded(
		object sender,
		  EventArgs e)
	    {
		        if ( Log.IsDebugEnabled )
			        Log.Debug(StringTable.StringTable.GetString(14092));
		        bool cancelRequested = false;

		        CheckCancelRequested(out cancelRequested);
	        if (cancelRequested)
		        return;

	        // The flag is set before the banner is shown; OnProgressTick clears it again.
	        bannerShown = true;
	        getBannerParamsAndShowBannerInThread(100);
	        ProcessDownloads(null);
	    }

	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private void OnDownloadButtonClick(object sender,
		  EventArgs e)
	    {
		    string CbtText;
		        // The clipboard is read only while the cancel button is enabled and the clipboard
		        // holds text; that text is then loaded as a URL list.
		        if ( !IsControlEnabled( cancelButton ) )
			        return;
		        if ( !ClipboardContainsText() )
			        return;

		        CbtText = (string)GetClipboardText();
		        GetTextLength( CbtText );

		    LoadUrlList( CbtText, false, false, true, false, false );
	    }

	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private void OnProgressTick(object sender,
		  EventArgs e)
	    {
		        if ( Log.IsDebugEnabled )
			        Log.Debug(StringTable.StringTable.GetString(14148));
		        // Resets the banner flag and the progress indicator, then calls CleanupOutputFiles
		        // with null, as OnPageLoaded does with ProcessDownloads.
		        bannerShown = false;
	        changeProgressState( Utils.UIProgressState.NoProgress );
	        CleanupOutputFiles( null );
	    }

	    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private void UpdateItemEstimate(
		  Utils.DliItemInfo itemInfo,
		  ulong fileId  )
	    {
			Utils.DliItem item;
			Utils.VssHelpers.StreamDef bestAudio;
			ulong audioSize;

			if (Log.IsDebugEnabled)
				Log.Debug(StringTable.StringTable.GetString(14196));

			// Rows not found by Id are left unchanged, and so are multi-items, even though the
			// audio size is computed before that check.
			if (!TryFindItemByIdInList(itemInfo.Id, out item))
				return;

			bestAudio = itemInfo.GetBestAudioStream();
			audioSize = ( bestAudio != null ?
				( ulong )bestAudio.Size : 0 );

			if (item.IsMultiItem)
				return;

			// The new file Id is stored before GetSelectedFormat is called, so the format text and
			// the size both describe the newly chosen stream plus the audio size.
			itemInfo.SelectedItemFileId = fileId;
			item.SelectedFormat = Utils.VssHelpers.StreamDefToLongString(
				itemInfo.GetSelectedFormat(), audioSize );
			item.EstimatedSize = Utils.VssHelpers.GetStreamSizeStr(
				 itemInfo.GetSelectedFormat(), audioSize );

			if (Log.IsDebugEnabled)
				Log.Debug(StringTable.StringTable.GetString(14274));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		    private string BuildArgumentString(
		  string first,
		  string second,
		  string third)
	    {
		    // Joins the three arguments with two table strings, in the order first, second, table
		    // string, third, table string; for "a", "b", "c" the result is "ab", the first table
		    // string, "c", then the second table string.
		    string[] parts;
		        parts = new string[5];
		        parts[0] = first;
		        parts[1] = second;
		        parts[2] = StringTable.StringTable.GetString(14352);
		        parts[3] = third;
		        parts[4] = StringTable.StringTable.GetString(14358);
		        return string.Concat(parts);
	    }
	}
}
