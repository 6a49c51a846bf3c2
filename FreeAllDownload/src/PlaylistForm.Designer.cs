using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DownloadHelpers;
using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Utils;
namespace FreeAllDownload
{
	public partial class PlaylistForm : LocalizableForm,IPlaylist
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void ContextMenuOpening(object e,CancelEventArgs m)
		{
			downloadView.SelectItemAtPoint(WinApi.GetCursorPos());
			int o=GetSelectedVideoItems().Count;
			cancelMenuItem.Enabled=false;
			removeRowsMenuItem.Enabled=false;
			deleteMenuItem.Enabled=(o>0);
			restartMenuItem.Enabled=!currentItem.IsBusy&&HasFailedItems();
			pauseMenuItem.Enabled=currentItem.State==DliItem.ItemState.Processing;
			copyUrlMenuItem.Enabled=(o>0);
			copyTitleMenuItem.Enabled=(o>0);
			deleteMenuItem2.Enabled=(o>0);
			helpMenuItem.Enabled=(currentItemInfo.SubItems.Count>0);
			clearSearchMenuItem.Enabled=currentItemInfo.SubItems.Count>0&&!string.IsNullOrEmpty(searchBox.Text);
			exportMenuItem.Enabled=IsSingleCompletedSelected();
			invertSelectionMenuItem.Enabled=currentItem.State==DliItem.ItemState.Ready&&!(currentItemInfo.SubItems.Count<0);
			selectAllMenuItem.Enabled=invertSelectionMenuItem.Enabled;
			largeIconsMenuItem.Enabled=selectAllMenuItem.Enabled;
			openMenuItem.Enabled=!currentItem.IsBusy;
			aboutMenuItem.Enabled=selectAllMenuItem.Enabled&&HasActiveSelection();
			moveDownMenuItem.Enabled=aboutMenuItem.Enabled;
			moveUpMenuItem.Enabled=moveDownMenuItem.Enabled;
			exitMenuItem.Enabled=(o>0);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool HasActiveSelection()
		{
		foreach(DliItem e in GetSelectedVideoItems())
		{
		if(e.State==DliItem.ItemState.Completed)return false;
		if(e.State==DliItem.ItemState.Failed)return false;
		if(e.State==DliItem.ItemState.Cancelled)return false;
		}
		return true;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		bool IsSingleCompletedSelected()
		{
			if(GetSelectedVideoItems().Count!=1)return false;
		return GetSelectedVideoItems()[0].State==DliItem.ItemState.Completed;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void CopyTitles(object e,System.EventArgs m)
		{
			if(GetSelectedVideoItems().Count==0)return;
			try
			{string o="";
		foreach(DliItem x in GetSelectedVideoItems())
		{
		if(!string.IsNullOrEmpty(o))
		o=o+StringTable.Get(44396);
		o=o+x.Title;
		}
		Clipboard.SetText(o);
		}catch(Exception)
		{}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void CopyUrls(object e,System.EventArgs m)
		{
			if(GetSelectedVideoItems().Count==0)return;
			try
			{string o="";
		foreach(DliItem x in GetSelectedVideoItems())
		{
		if(!string.IsNullOrEmpty(o))
		o=o+StringTable.Get(44404);
		o=o+x.Url;
		}
		Clipboard.SetText(o);
		}catch(Exception)
		{}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OpenSelectedUrls(object e,System.EventArgs m)
		{
			if(GetSelectedVideoItems().Count==0)return;
		foreach(DliItem o in GetSelectedVideoItems())
		{string x=o.Url;
		if(string.IsNullOrEmpty(x))continue;
		if(NetUtils.OpenUrlInBrowser(x)==0)continue;
		logWriter.Error(StringTable.Get(44412)+x+StringTable.Get(44454));
		}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void ExportSelectedUrls(object e,System.EventArgs m)
		{
			if(exportDialog.ShowDialog(this)!=DialogResult.OK)return;
			StringBuilder o=new StringBuilder();
			for(int x=0;x<currentItemInfo.SubItems.Count;x++)
		{o.AppendFormat(StringTable.Get(44482),currentItemInfo.SubItems[x].Url);}
		using(StreamWriter y=new StreamWriter(exportDialog.FileName))
		y.Write(o.ToString());
		o.Length=0;
		o.Capacity=0;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void RedownloadSelected(object e,System.EventArgs m)
		{
		foreach(DliItem o in GetSelectedVideoItems())
		{
		if(redownloadHandler==null)
		continue;
		redownloadHandler(o.Url);
		}
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void RemoveSelectedRows(object e,System.EventArgs m)
		{
			if(GetSelectedVideoItems().Count!=0)
		{
		List<int> removedRows=new List<int>();
		foreach(DliItem item in GetSelectedVideoItems())
		{
		for(int x=0;x<GetSelectedVideoItems().Count;x++)
		{
		if(IsLargePlaylist())
		{
		int y=currentItemInfo.SubItems.IndexOf(GetSelectedVideoItems()[x]);
		if(removedRows.Contains(y))continue;
		int shift=0;
		foreach(int r in removedRows)if(r<y)shift++;
		playlistView.Items.RemoveAt(y-shift);
		removedRows.Add(y);
		}
		else
		downloadView.Items.Remove(GetSelectedVideoItems()[x],false);
		}
		}
		}
		else
		{
		int o;
		if(IsLargePlaylist())
		o=playlistView.FocusedItem!=null?playlistView.FocusedItem.Index:-1;
		else
		o=downloadView.FocusedIndex;
		if(o!=-1)
		{
		if(IsLargePlaylist())
		playlistView.Items.RemoveAt(o);
		else
		downloadView.Items.Remove(downloadView.Items[o],false);
		}
		}
		UpdateVideosInfo();
		UpdateSelectAllState();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void ReloadItems(object e,System.EventArgs m)
		{
			if(currentItemInfo.SubItems.Count==0)return;
		downloadView.Items.Clear();
		playlistView.Items.Clear();
		UpdateSelectAllState();
		UpdateVideosInfo();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OpenSelectedItemFolder(object e,System.EventArgs m)
		{
			if(GetSelectedVideoItems().Count==0)return;
		DliItem o=GetSelectedVideoItems()[0];
		OpenItemLocation(o);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void OpenItemLocation(DliItem e)
		{
			DliItemInfo dli;
		if(!DownloadUtilities.TryGetItemInfo(e,out dli))return;
		string outputFile=dli.OutputFileNameAfterConversion;
		if(!File.Exists(outputFile))outputFile=dli.OutputFileNameAfterDownloading;
		if(File.Exists(outputFile)){AlnoZa.Utils.FileUtils.OpenContainingFolder(outputFile);return;}
		String fullPath;
		if(Directory.Exists(dli.OutputFolder))fullPath=dli.OutputFolder;
		else if(Directory.Exists(outputFile))fullPath=outputFile;
		else fullPath=propsProvider.getString(Defs.PN.OutputFolder.ToString());
		AlnoZa.Utils.FileUtils.OpenDirectory(fullPath);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void HandleDropDownClosing(object e,ToolStripDropDownClosingEventArgs m)
		{
			downloadView.NotifyParentEvent(Dl2View.ParentEvent.Activated);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void HandleFilterChanged(object e,EventArgs m)
		{
			UpdateControlsSelectionState(selectAllCheckBox.Checked,false);
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		void HandleConfirm(object e,EventArgs m)
		{
			DialogResult=DialogResult.OK;
		}
	Control ActiveListControl
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			if(propsProvider.getBool(Main.PropertyNames.SimplifiedPlaylist.ToString()))return playlistView;
			return downloadView;
		}
	}
	}
}
