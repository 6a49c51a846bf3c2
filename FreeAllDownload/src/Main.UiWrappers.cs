/*
 * Static helpers that each cast `object` arguments to one concrete type (string, `Form`,
 * `Control`, `WebClient`, dialog and drawing types) and make one framework, resource or
 * `DownloadUtilities` call, usually returning the result boxed as `object`. They keep no state of
 * their own; the only shared data they touch is a `DownloadQueueStore`'s `CurrentItem`, written by
 * `AddItem` and read by `GetCurrentItem`. Each argument must be of the exact type named in its
 * cast, or an `InvalidCastException` is raised. A null receiver passes the cast and then fails
 * with `NullReferenceException` at the member call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using AlnoZa.AppFx;
using AlnoZa.dlhpr_extern;
using AlnoZa.Resources;
using AlnoZa.Utils;
using DownloadCore;
using DownloadHelpers;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// The answer comes wholly from `DownloadUtilities.IsYouTubeUrlType`; this wrapper adds no
		/// checks of its own.
		/// </summary>
		internal static bool IsSupportedUrlType(UrlType urlType)
		{
			return DownloadUtilities.IsYouTubeUrlType(urlType);
		}

		internal static void CloseForm(object form)
		{
			((Form)form).Close();
		}

		/// <summary>
		/// Forces a full blocking collection of all generations on the calling thread, so each call
		/// costs a pause proportional to the live heap.
		/// </summary>
		internal static void CollectGarbage()
		{
			GC.Collect();
		}

		/// <summary>
		/// Returns -1 when the char is absent. For example, "clip.mp4" with '.' gives 4, and
		/// `SubstringFrom(text, 5)` then yields "mp4".
		/// </summary>
		internal static int StringLastIndexOfChar(object text, char value)
		{
			return ((string)text).LastIndexOf(value);
		}

		/// <summary>
		/// A `startIndex` equal to the length returns an empty string. A negative `startIndex` or
		/// one past the end throws `ArgumentOutOfRangeException`, so a -1 from a failed search must
		/// not be passed unchanged.
		/// </summary>
		internal static object SubstringFrom(object text, int startIndex)
		{
			return ((string)text).Substring(startIndex);
		}

		/// <summary>
		/// `string.IndexOf(string)` compares using the current culture and returns 0 for an empty
		/// `value`.
		/// </summary>
		internal static int StringIndexOf(object text, object value)
		{
			return ((string)text).IndexOf((string)value);
		}

		/// <summary>
		/// Separators are whole strings. With "," and `None`, "a,,b" gives ["a","","b"]; with
		/// `RemoveEmptyEntries` it gives ["a","b"].
		/// </summary>
		internal static object SplitString(object text, object separators, StringSplitOptions options)
		{
			return ((string)text).Split((string[])separators, options);
		}

		/// <summary>
		/// Both arguments go unchanged to `DownloadUtilities.CalculateProgress`, and its float is
		/// returned as is.
		/// </summary>
		internal static float ParseFloat(object value, bool flag)
		{
			return DownloadUtilities.CalculateProgress(value, flag);
		}

		/// <summary>
		/// "clip.flv" with "mp4" or ".mp4" gives "clip.mp4". A path without an extension gets one
		/// appended, and a null extension strips it.
		/// </summary>
		internal static object ChangeFileExtension(object path, object extension)
		{
			return Path.ChangeExtension((string)path, (string)extension);
		}

		/// <summary>
		/// The proxy applies to later requests made by this client. Assigning null makes the client
		/// connect directly.
		/// </summary>
		internal static void SetWebClientProxy(object client, object proxy)
		{
			((WebClient)client).Proxy = (IWebProxy)proxy;
		}

		/// <summary>
		/// Blocks the calling thread until the whole file is written. An existing file at
		/// `fileName` is overwritten, and a network failure surfaces as `WebException`.
		/// </summary>
		internal static void DownloadFileTo(object client, object address, object fileName)
		{
			((WebClient)client).DownloadFile((string)address, (string)fileName);
		}

		/// <summary>
		/// The search starts at `startIndex`, so repeated calls can walk through multiple matches
		/// by passing the previous hit plus the match length.
		/// </summary>
		internal static int StringIndexOfFrom(object text, object value, int startIndex)
		{
			return ((string)text).IndexOf((string)value, startIndex);
		}

		/// <summary>
		/// Formats with the current culture; no padding or grouping is applied.
		/// </summary>
		internal static object IntToString(int value)
		{
			return Convert.ToString(value);
		}

		/// <summary>
		/// The cast is to the concrete `WebProxy` class, so any other `IWebProxy` implementation
		/// fails here rather than receiving credentials.
		/// </summary>
		internal static void SetProxyCredentials(object proxy, object credentials)
		{
			((WebProxy)proxy).Credentials = (ICredentials)credentials;
		}

		/// <summary>
		/// Resource text is returned boxed as `object`; callers cast it back to string before
		/// display.
		/// </summary>
		internal static object GetConversionErrorText()
		{
			return AlnoZa.YouTubeResources.Strings.ConversionError;
		}

		/// <summary>
		/// The list must be exactly `List&lt;string&gt;`; the returned array is a separate copy, so
		/// later list changes do not affect it.
		/// </summary>
		internal static object ListToArray(object list)
		{
			return ((List<string>)list).ToArray();
		}

		/// <summary>
		/// An index outside 0..Length-1 throws `IndexOutOfRangeException`.
		/// </summary>
		internal static char GetCharAt(object text, int index)
		{
			return ((string)text)[index];
		}

		/// <summary>
		/// `StartsWith(string)` is culture-sensitive and returns true for an empty `value`.
		/// </summary>
		internal static bool StringStartsWith(object text, object value)
		{
			return ((string)text).StartsWith((string)value);
		}

		internal static int GetListCount(object list)
		{
			return ((List<string>)list).Count;
		}

		/// <summary>
		/// Returns false if the timeout elapses before the handle is signaled. A value of 0 polls
		/// without blocking, and -1 waits indefinitely.
		/// </summary>
		internal static bool WaitHandleWaitOne(object waitHandle, int millisecondsTimeout)
		{
			return ((WaitHandle)waitHandle).WaitOne(millisecondsTimeout);
		}

		/// <summary>
		/// Forwards the item to `DownloadUtilities.LoadThumbnail` and returns nothing.
		/// </summary>
		internal static void ReleaseResource(object item)
		{
			DownloadUtilities.LoadThumbnail(item);
		}

		internal static object GetPlaylistText()
		{
			return CommonData.Playlist;
		}

		internal static object GetVideoText()
		{
			return CommonData.Video;
		}

		internal static void ActivateForm(object form)
		{
			((Form)form).Activate();
		}

		internal static object GetVideoMaybePartOfPlaylistText()
		{
			return AlnoZa.YouTubeResources.Strings.VideoMaybePartOfPlaylist;
		}

		internal static object GetDontAskAgainText2()
		{
			return CommonData.DontAskAgain_EnableInOptions;
		}

		internal static object GetVideoAlreadyInListText()
		{
			return CommonData.VideoAlreadyInList;
		}

		internal static object GetReDownloadUrlText()
		{
			return AlnoZa.YouTubeResources.Strings.ReDownloadUrl;
		}

		/// <summary>
		/// Returns whatever object was stored in the timer's `Tag`, or null if none was set.
		/// </summary>
		internal static object GetTimerTag(object timer)
		{
			return ((System.Windows.Forms.Timer)timer).Tag;
		}

		internal static object GetNotEnoughSpaceText()
		{
			return AlnoZa.YouTubeResources.Strings.NotEnoughSpaceForUrls;
		}

		/// <summary>
		/// Formatting of the byte count is done entirely by `DownloadUtilities.FormatFileSize` with
		/// the given flag.
		/// </summary>
		internal static object FormatSize(ulong size, bool flag)
		{
			return DownloadUtilities.FormatFileSize(size, flag);
		}

		/// <summary>
		/// For example, "C:\Videos\a.mp4" yields "C:\".
		/// </summary>
		internal static object GetDirectoryRootPath(object path)
		{
			return Directory.GetDirectoryRoot((string)path);
		}

		/// <summary>
		/// Forwards the item to `DownloadUtilities.CleanupItemFiles`.
		/// </summary>
		internal static void ShowNotice(object item)
		{
			DownloadUtilities.CleanupItemFiles(item);
		}

		/// <summary>
		/// Replaces the store's `CurrentItem` rather than appending, so a second call discards the
		/// first item; `GetCurrentItem` reads back the last value set.
		/// </summary>
		internal static void AddItem(object store, object item)
		{
			((DownloadQueueStore)store).CurrentItem = (DliItem)item;
		}

		internal static object GetCurrentItem(object store)
		{
			return ((DownloadQueueStore)store).CurrentItem;
		}

		internal static void SetTimerEnabled(object timer, bool enabled)
		{
			((System.Windows.Forms.Timer)timer).Enabled = enabled;
		}

		internal static bool IsControlEnabled(object control)
		{
			return ((Control)control).Enabled;
		}

		internal static bool IsToolStripItemVisible(object item)
		{
			return ((ToolStripItem)item).Visible;
		}

		internal static object GetPlayDownloadedVideoText()
		{
			return CommonData.PlayDownloadedVideo;
		}

		internal static void SetToolStripItemText(object item, object text)
		{
			((ToolStripItem)item).Text = (string)text;
		}

		internal static object GetPlayDownloadedAudioFileText()
		{
			return CommonData.PlayDownloadedAudioFile;
		}

		internal static bool IsToolStripItemEnabled(object item)
		{
			return ((ToolStripItem)item).Enabled;
		}

		/// <summary>
		/// Removes every item from the collection, leaving the menu or strip empty until new items
		/// are added.
		/// </summary>
		internal static void ClearToolStripItems(object items)
		{
			((ToolStripItemCollection)items).Clear();
		}

		internal static void SetToolStripItemName(object item, object name)
		{
			((ToolStripItem)item).Name = (string)name;
		}

		internal static void SetToolStripItemSize(object item, Size size)
		{
			((ToolStripItem)item).Size = size;
		}

		/// <summary>
		/// Reads the whole file into memory, detecting encoding from a byte-order mark and
		/// otherwise assuming UTF-8. A missing file throws `FileNotFoundException`.
		/// </summary>
		internal static object ReadFileText(object path)
		{
			return File.ReadAllText((string)path);
		}

		/// <summary>
		/// This wrapper and the next two each call one parameterless `DownloadQueueStore` method
		/// and return nothing.
		/// </summary>
		internal static void LoadQueueSavedState(object store)
		{
			((DownloadQueueStore)store).LoadSavedState();
		}

		internal static void StopProcessing(object store)
		{
			((DownloadQueueStore)store).LoadQueue();
		}

		internal static void RefreshItems(object store)
		{
			((DownloadQueueStore)store).Reset();
		}

		/// <summary>
		/// Clipboard calls need an STA thread; from any other thread they throw
		/// `ThreadStateException`.
		/// </summary>
		internal static void SetClipboardData(object data)
		{
			Clipboard.SetDataObject(data);
		}

		/// <summary>
		/// Passing an owner makes the dialog modal to that window. The returned result tells OK
		/// from Cancel.
		/// </summary>
		internal static DialogResult ShowDialogWithOwner(object dialog, object owner)
		{
			return ((CommonDialog)dialog).ShowDialog((IWin32Window)owner);
		}

		internal static object GetFileDialogFileName(object dialog)
		{
			return ((FileDialog)dialog).FileName;
		}

		internal static void WriteText(object writer, object text)
		{
			((TextWriter)writer).Write((string)text);
		}

		internal static void CloseWriter(object writer)
		{
			((TextWriter)writer).Close();
		}

		internal static object GetWarningText()
		{
			return CommonData.Warning;
		}

		internal static object GetThirdPartyAccountNoteText()
		{
			return AlnoZa.YouTubeResources.Strings.NoteSome3rdPartyAcc;
		}

		internal static Point GetFormLocation(object form)
		{
			return ((Form)form).Location;
		}

		/// <summary>
		/// Returns the full bounds of the display containing the point, including taskbar area. It
		/// can be compared with `GetFormLocation` before calling `SetFormLocation`.
		/// </summary>
		internal static Rectangle GetScreenBounds(Point point)
		{
			return Screen.GetBounds(point);
		}

		internal static void SetFormLocation(object form, Point location)
		{
			((Form)form).Location = location;
		}

		internal static object GetCopyLinkPasteHereText()
		{
			return CommonData.CopyLinkPasteHere;
		}

		internal static void SetControlHeight2(object control, int height)
		{
			((Control)control).Height = height;
		}

		internal static object GetLoginNicoVideoAccountText()
		{
			return AlnoZa.YouTubeResources.Strings.LoginNicoVideoAccount;
		}

		internal static void SetControlTop(object control, int top)
		{
			((Control)control).Top = top;
		}

		internal static void SetControlLeft(object control, int left)
		{
			((Control)control).Left = left;
		}

		internal static int GetControlLeft(object control)
		{
			return ((Control)control).Left;
		}

		/// <summary>
		/// Forwards the target to `DownloadUtilities.OpenFileOrUrl`.
		/// </summary>
		internal static void DisposeResource(object target)
		{
			DownloadUtilities.OpenFileOrUrl(target);
		}

		internal static void SetControlTag(object control, object tag)
		{
			((Control)control).Tag = tag;
		}

		internal static object GetControlTag(object control)
		{
			return ((Control)control).Tag;
		}

		internal static bool ClipboardContainsText()
		{
			return Clipboard.ContainsText();
		}

		internal static object GetBeAbleSetTagsText()
		{
			return CommonData.BeAbleSetTagsAfterDownloadComplete;
		}

		/// <summary>
		/// Returns which button the user pressed, chosen from the set given by `buttons`.
		/// </summary>
		internal static DialogResult ShowMessageBox(object text, object caption, MessageBoxButtons buttons)
		{
			return MessageBox.Show((string)text, (string)caption, buttons);
		}

		internal static void SetSelectedFolderPath(object dialog, object path)
		{
			((FolderBrowserDialog)dialog).SelectedPath = (string)path;
		}

		internal static DialogResult ShowCommonDialog(object dialog)
		{
			return ((CommonDialog)dialog).ShowDialog();
		}

		internal static object GetSelectedFolderPath(object dialog)
		{
			return ((FolderBrowserDialog)dialog).SelectedPath;
		}

		/// <summary>
		/// In owner-draw handlers, the background must be drawn before the text; otherwise it
		/// paints over the text. `DrawBackground` uses the highlight colour when the item is
		/// selected.
		/// </summary>
		internal static void DrawItemBackground(object args)
		{
			((DrawItemEventArgs)args).DrawBackground();
		}

		internal static void DrawItemFocusRectangle(object args)
		{
			((DrawItemEventArgs)args).DrawFocusRectangle();
		}

		/// <summary>
		/// The index is -1 when the list is empty, so callers must check it before indexing their
		/// items.
		/// </summary>
		internal static int GetDrawItemIndex(object args)
		{
			return ((DrawItemEventArgs)args).Index;
		}

		internal static object GetDrawItemGraphics(object args)
		{
			return ((DrawItemEventArgs)args).Graphics;
		}

		internal static Color GetBlackColor()
		{
			return Color.Black;
		}

		internal static Rectangle GetDrawItemBounds(object args)
		{
			return ((DrawItemEventArgs)args).Bounds;
		}

		/// <summary>
		/// Uses the implicit `Rectangle`-to-`RectangleF` conversion; integer coordinates convert
		/// exactly.
		/// </summary>
		internal static RectangleF ToRectangleF(Rectangle rectangle)
		{
			return rectangle;
		}

		/// <summary>
		/// Text wraps within the layout rectangle and is clipped to it.
		/// </summary>
		internal static void DrawStringText(object graphics, object text, object font, object brush, RectangleF layout)
		{
			((Graphics)graphics).DrawString((string)text, (Font)font, (Brush)brush, layout);
		}

		/// <summary>
		/// Setting `ItemHeight` takes effect only for lists in a variable-height owner-draw mode.
		/// </summary>
		internal static void SetMeasureItemHeight(object args, int height)
		{
			((MeasureItemEventArgs)args).ItemHeight = height;
		}

		internal static Point GetControlLocation(object control)
		{
			return ((Control)control).Location;
		}

		internal static object GetDownloadInProgressText()
		{
			return AlnoZa.YouTubeResources.Strings.DownloadInProgress;
		}

		internal static object GetStopDownloadQuestionText()
		{
			return AlnoZa.YouTubeResources.Strings.StopDownloadQuestion;
		}

		internal static void SetControlAutoSize(object control, bool autoSize)
		{
			((Control)control).AutoSize = autoSize;
		}

		internal static void AssignControlName(object control, object name)
		{
			((Control)control).Name = (string)name;
		}

		internal static void SetControlSize(object control, Size size)
		{
			((Control)control).Size = size;
		}

		internal static object GetSignInYouTubeText()
		{
			return AlnoZa.YouTubeResources.Strings.SignInYouTube;
		}

		/// <summary>
		/// The measured size includes GDI+ padding, so it is slightly larger than the glyphs
		/// themselves.
		/// </summary>
		internal static SizeF MeasureStringSize(object graphics, object text, object font)
		{
			return ((Graphics)graphics).MeasureString((string)text, (Font)font);
		}

		internal static object GetRestartBrowserText()
		{
			return AlnoZa.YouTubeResources.Strings.RestartBrowser;
		}

		internal static object GetRestartProgramText()
		{
			return AlnoZa.YouTubeResources.Strings.RestartProgram;
		}

		internal static object GetRePasteLinkText()
		{
			return AlnoZa.YouTubeResources.Strings.RePasteLink;
		}

		internal static object GetCloseBrowserQuestionText()
		{
			return AlnoZa.YouTubeResources.Strings.CloseBrowserQuestion;
		}

		internal static void SetFormSize(object form, Size size)
		{
			((Form)form).Size = size;
		}

		internal static object GetLinkClickedLink(object args)
		{
			return ((LinkLabelLinkClickedEventArgs)args).Link;
		}

		internal static object GetLinkData(object link)
		{
			return ((LinkLabel.Link)link).LinkData;
		}

		internal static object GetInstallFlashPlayerText()
		{
			return AlnoZa.YouTubeResources.Strings.InstallFlashPlayer;
		}

		/// <summary>
		/// Returns the started `Process`, or null when no new process was started, such as when an
		/// existing one was reused.
		/// </summary>
		internal static object StartProcess(object fileName, object arguments)
		{
			return Process.Start((string)fileName, (string)arguments);
		}

		internal static object GetContactToSupportText()
		{
			return AlnoZa.YouTubeResources.Strings.ContactToSupport;
		}

		internal static void DisposeComponent(object component)
		{
			((System.ComponentModel.Component)component).Dispose();
		}

		/// <summary>
		/// The point is in screen coordinates, not coordinates of any owning control.
		/// </summary>
		internal static void ShowDropDown(object dropDown, Point position)
		{
			((ToolStripDropDown)dropDown).Show(position);
		}

		/// <summary>
		/// Returns the enumerator boxed as `object`; the caller must cast it back to `IEnumerator`
		/// to iterate.
		/// </summary>
		internal static object GetArrangedElementsEnumerator(object collection)
		{
			return ((ArrangedElementCollection)collection).GetEnumerator();
		}

		internal static object GetLatestFromText()
		{
			return AlnoZa.YouTubeResources.Strings.LatestFrom;
		}

		internal static object GetLatestFunnyFromText()
		{
			return AlnoZa.YouTubeResources.Strings.LatestFunnyFrom;
		}

		/// <summary>
		/// This is the only text getter here that returns `string` rather than `object`.
		/// </summary>
		internal static string GetConnectionErrorText()
		{
			return CommonData.ConnectionError;
		}

		/// <summary>
		/// With no buttons argument, the box shows only OK.
		/// </summary>
		internal static DialogResult ShowMessageBoxWithOwner(object owner, object text, object caption)
		{
			return MessageBox.Show((IWin32Window)owner, (string)text, (string)caption);
		}

		internal static object GetCantFindTagsText()
		{
			return CommonData.CantFindTags;
		}
	}
}
