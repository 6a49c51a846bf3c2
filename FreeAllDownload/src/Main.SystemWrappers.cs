/*
 * Static one-line forwarders that most of the form's code can call in place of the framework,
 * resource and download-library members they wrap. Most take their arguments typed as object, cast
 * them to the concrete type, such as Control, Form, string, StringBuilder, PerformanceCounter or
 * Thread, and perform one call or property access. NoInlining keeps each one a separate call
 * instead of being folded into its caller by the JIT. No state is kept here; each wrapper behaves
 * like the member it forwards to, with its exceptions and null rules, and throws
 * InvalidCastException when an argument has the wrong runtime type. Some must be used in pairs or
 * in order: EnterLock before ExitLock, and the counter setters before ReadCounterNextValue.
 */
using AlnoZa.AppFx;
using AlnoZa.Resources;
using AlnoZa.Utils;
using static AlnoZa.Utils.VssHelpers;
using AlnoZa.YouTubeResources;
using DownloadCore;
using DownloadHelpers;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void EnterLock(object e)
		{
			// Must be balanced by ExitLock on the same object from the same thread, or the lock
			// stays held and other threads entering it block.
			Monitor.Enter(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCollectionEnumerator(object e)
		{
			// Returns a non-generic IEnumerator; GetEnumeratorCurrent then reads its items once
			// the caller has moved it with MoveNext.
			return ((CollectionBase)e).GetEnumerator();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnumeratorCurrent(object e)
		{
			// Reading Current before the first MoveNext or after the end of the collection throws
			// InvalidOperationException.
			return ((IEnumerator)e).Current;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNativeWrapper(object e)
		{
			// Passes the object unchanged to DownloadUtilities.IsActiveState and returns that
			// result as it is.
			return DownloadUtilities.IsActiveState(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlEnabled(object e, bool m)
		{
			((Control)e).Enabled = m;
		}

		/// <summary>
		/// Clears through the ICollection&lt;DliItem&gt; interface, so it accepts any collection of
		/// that item type, while ClearDliList needs a concrete List&lt;DliItem&gt;.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearDliItems(object e)
		{
			((ICollection<DliItem>)e).Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ExitLock(object e)
		{
			// Throws SynchronizationLockException if the calling thread does not hold the lock
			// taken by EnterLock.
			Monitor.Exit(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetToolItemEnabled(object e, bool m)
		{
			((ToolStripItem)e).Enabled = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFormIcon(object e)
		{
			// May return null when the form has no icon set.
			return ((Form)e).Icon;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFormIcon2(object e, object m)
		{
			((Form)e).Icon = (Icon)m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object CombineDelegates(object e, object m)
		{
			// Delegate.Combine tolerates null: combining null with a handler returns that handler,
			// so it can build an invocation list starting from an empty event field.
			return Delegate.Combine((Delegate)e, (Delegate)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RemoveFormClosingHandler(object e, object m)
		{
			((Form)e).FormClosing -= (FormClosingEventHandler)m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetDliItemCount(object e)
		{
			// Only works on a concrete List<DliItem>; GetDliCollectionCount accepts any
			// ICollection<DliItem>.
			return ((List<DliItem>)e).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBusyState(object e, bool m)
		{
			((DownloadQueueStore)e).IsActive = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearDliList(object e)
		{
			((List<DliItem>)e).Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringsEqual2(object e, object m)
		{
			// Instance Equals is ordinal and case-sensitive, and throws NullReferenceException
			// when the first string is null; StringsNotEqual uses the operator and accepts null on
			// both sides.
			return ((string)e).Equals((string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object InvokeOnControl(object e, object m, object o)
		{
			// Control.Invoke runs the delegate on the control's UI thread and blocks the caller
			// until it finishes, returning the delegate's return value; the array supplies its
			// parameters.
			return ((Control)e).Invoke((Delegate)m, (object[])o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetClipboardText()
		{
			// Clipboard access needs an STA thread; an empty string comes back when the clipboard
			// holds no text.
			return Clipboard.GetText();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StartThread(object e, object m)
		{
			((Thread)e).Start(m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool HandlesEqual(IntPtr e, IntPtr m)
		{
			// Compares the raw handle values only.
			return e == m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Type GetObjectType(object e)
		{
			return e.GetType();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ProcessPendingMessages()
		{
			// Pumps the pending window messages, so event handlers can run re-entrantly in the
			// middle of the calling method.
			Application.DoEvents();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileExtension(object e)
		{
			// Returns the extension with its dot, for example ".mp4" for "c:\\v\\clip.mp4", and an
			// empty string when there is none.
			return Path.GetExtension((string)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int CompareStrings(object e, object m, bool o)
		{
			// The bool chooses case-insensitive comparison; the result is negative, zero or
			// positive, so "abc" against "ABC" with true gives 0.
			return string.Compare((string)e, (string)m, o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCancelFlag(object e, bool m)
		{
			((CancelEventArgs)e).Cancel = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void HideControl(object e)
		{
			((Control)e).Hide();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void StopTimer(object e)
		{
			((System.Windows.Forms.Timer)e).Stop();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWaitCursor()
		{
			return Cursors.WaitCursor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlCursor(object e, object m)
		{
			((Control)e).Cursor = (Cursor)m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ReleaseNativeObject(object e)
		{
			// Forwards the object unchanged to DownloadUtilities.ProcessItemArtwork.
			DownloadUtilities.ProcessItemArtwork(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDefaultCursor()
		{
			return Cursors.Default;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlHeight(object e, int m)
		{
			((Control)e).Height = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlText(object e)
		{
			return ((Control)e).Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlTop(object e)
		{
			return ((Control)e).Top;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlHeight2(object e)
		{
			return ((Control)e).Height;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlLocation(object e, Point m)
		{
			((Control)e).Location = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBuyJustForTemplate()
		{
			return CommonData.BuyJustFor_template;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatString(object e, object m)
		{
			// Throws FormatException when the template refers to a placeholder past {0}, since
			// only one argument is given.
			return string.Format((string)e, m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetToolItemVisible(object e, bool m)
		{
			((ToolStripItem)e).Visible = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetResourceString(object e, object m)
		{
			// Returns null when the resource manager has no string under that key.
			return ((ResourceManager)e).GetString((string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBestQualityText()
		{
			return CommonData.BestQuality;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatThreeStrings(object e, object m, object o)
		{
			// A null part is treated as an empty string.
			return string.Concat((string)e, (string)m, (string)o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CopyFile(object e, object m)
		{
			// This File.Copy overload throws IOException if the destination already exists.
			File.Copy((string)e, (string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatStringArray(object e)
		{
			return string.Concat((string[])e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDirectoryPath(object e)
		{
			// For "c:\\v\\clip.mp4" this gives "c:\\v"; a root path gives null.
			return Path.GetDirectoryName((string)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileNameWithoutExt(object e)
		{
			// For "c:\\v\\song.mp3" this gives "song".
			return Path.GetFileNameWithoutExtension((string)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void MoveFile(object e, object m)
		{
			// Throws IOException when the destination file already exists.
			File.Move((string)e, (string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AppendTextToFile(object e, object m)
		{
			// Creates the file if it does not exist, then appends the text.
			File.AppendAllText((string)e, (string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetStreamDefCount(object e)
		{
			return ((List<StreamDef>)e).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatWithFourArguments(object e, object m, object o, object x)
		{
			return string.Format((string)e, m, o, x);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatWithArray(object e, object m)
		{
			// The array is passed as the params argument list, so element 0 fills {0}, element 1
			// fills {1}, and so on.
			return string.Format((string)e, (object[])m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterCategory(object e, object m)
		{
			((PerformanceCounter)e).CategoryName = (string)m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterName(object e, object m)
		{
			((PerformanceCounter)e).CounterName = (string)m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetRunningAssembly()
		{
			// Used together with GetAssemblyName and GetAssemblyNameText to reach the simple name
			// of the running assembly.
			return Assembly.GetExecutingAssembly();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyName(object e)
		{
			return ((Assembly)e).GetName();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAssemblyNameText(object e)
		{
			return ((AssemblyName)e).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCounterInstanceName(object e, object m)
		{
			((PerformanceCounter)e).InstanceName = (string)m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static float ReadCounterNextValue(object e)
		{
			// Category, counter and, where the category needs one, instance name must be set
			// first; rate-type counters return 0 on their first read because two samples are
			// needed.
			return ((PerformanceCounter)e).NextValue();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetProcessorCount()
		{
			return Environment.ProcessorCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCurrentProcessInfo()
		{
			return Process.GetCurrentProcess();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long GetWorkingSetBytes(object e)
		{
			// Returns the working set captured when the Process object was obtained, not a live
			// value.
			return ((Process)e).WorkingSet64;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFileNameOnly(object e)
		{
			return Path.GetFileName((string)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendFormattedText(object e, object m, object o)
		{
			// Returns the same builder, so calls can be chained.
			return ((StringBuilder)e).AppendFormat((string)m, o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetInformationText()
		{
			return CommonData.Information;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUnsupportedFilesByiTunesText()
		{
			return Strings.UnsupportedFilesByiTunesExist;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDontAskAgainText()
		{
			return CommonData.DontAskAgain;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ExitApplication()
		{
			Application.Exit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAgeVerificationText()
		{
			return Strings.ThisVideoRequiresAgeVerificationDoItNow;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageBoxWithOwner(object e, object m, object o, MessageBoxButtons x, MessageBoxIcon y)
		{
			// The first argument is the owner window the box is modal to; the DialogResult tells
			// which button closed it.
			return MessageBox.Show((IWin32Window)e, (string)m, (string)o, x, y);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SleepThread(int e)
		{
			// Blocks the calling thread; on the UI thread the window stops responding for that
			// many milliseconds.
			Thread.Sleep(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTimerTag(object e, object m)
		{
			((System.Windows.Forms.Timer)e).Tag = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetErrorDescription(uint e)
		{
			// Passes the numeric code to DownloadUtilities.GetErrorMessage and returns its text.
			return DownloadUtilities.GetErrorMessage(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNoVideoToDownloadText()
		{
			return Strings.NoVideoToDownload;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringContains(object e, object m)
		{
			return ((string)e).Contains((string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ForwardNativeCall(object e, ulong m, object o)
		{
			// Forwards all three arguments unchanged to DownloadUtilities.SetItemErrorStatus.
			DownloadUtilities.SetItemErrorStatus(e, m, o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlTopOffset(object e)
		{
			// Reads the same Top property as GetControlTop.
			return ((Control)e).Top;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Size GetFormClientSize(object e)
		{
			// ClientSize excludes the borders and title bar.
			return ((Form)e).ClientSize;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlLeft2(object e)
		{
			return ((Control)e).Left;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlWidth2(object e)
		{
			return ((Control)e).Width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConcatObjectArray(object e)
		{
			// Null elements become empty strings; other elements are joined using their ToString
			// text.
			return string.Concat((object[])e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTempDirectory()
		{
			return Path.GetTempPath();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SaveImageToFile(object e, object m)
		{
			((Image)e).Save((string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendString(object e, object m)
		{
			return ((StringBuilder)e).Append((string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBuilderLength(object e, int m)
		{
			((StringBuilder)e).Length = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBuilderCapacity(object e, int m)
		{
			((StringBuilder)e).Capacity = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object TrimString(object e)
		{
			return ((string)e).Trim();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDefaultWebProxy(object e)
		{
			// Replaces the process-wide default proxy, which then applies to later WebRequest
			// instances that use the default.
			WebRequest.DefaultWebProxy = (IWebProxy)e;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool ConvertToBool(object e)
		{
			// A null argument gives false, while a string other than "true" or "false" throws
			// FormatException.
			return Convert.ToBoolean(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object ConvertToString(object e)
		{
			// A null argument gives an empty string.
			return Convert.ToString(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object AppendFormattedArray(object e, object m, object o)
		{
			return ((StringBuilder)e).AppendFormat((string)m, (object[])o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNoVideoSelectedText()
		{
			return Strings.NoVideoSelected;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectVideosText()
		{
			return Strings.SelectVideosToDownload;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object FormatThreeArguments(object e, object m, object o)
		{
			return string.Format((string)e, m, o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetDliCollectionCount(object e)
		{
			return ((ICollection<DliItem>)e).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object StartProcess2(object e)
		{
			// Returns null when no new process was started, for example when an already running
			// process handled the request.
			return Process.Start((ProcessStartInfo)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetControlFont(object e)
		{
			return ((Control)e).Font;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlFont(object e, object m)
		{
			((Control)e).Font = (Font)m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetProcessWindowStyle(object e, ProcessWindowStyle m)
		{
			((ProcessStartInfo)e).WindowStyle = m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringEndsWith(object e, object m)
		{
			return ((string)e).EndsWith((string)m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetNoValidUrlsText()
		{
			return Strings.NoValidUrlsInClipboard;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetConfirmText()
		{
			return CommonData.Confirm;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsNativeHandleValid(object e)
		{
			// Passes the object to DownloadUtilities.IsNotExcluded and returns that result
			// unchanged.
			return DownloadUtilities.IsNotExcluded(e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetSmallerInt(int e, int m)
		{
			return Math.Min(e, m);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object SubstringOf(object e, int m, int o)
		{
			// Takes o characters starting at index m: "abcdef" with 2 and 3 gives "cde"; throws
			// ArgumentOutOfRangeException if m plus o exceeds the length.
			return ((string)e).Substring(m, o);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetTooManyVideosText()
		{
			return Strings.TooManyVideos;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetChooseSpecificVideosText()
		{
			return Strings.ChooseSpecificVideosPlaylistsToDownload;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageBoxWithIcon(object e, object m, MessageBoxButtons o, MessageBoxIcon x)
		{
			return MessageBox.Show((string)e, (string)m, o, x);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageBox(object e)
		{
			return MessageBox.Show((string)e);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDownloadingErrorText()
		{
			return Strings.DownloadingError;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUseCookiesText()
		{
			return Strings.UseCookiesWillBeEnabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool StringsNotEqual(object e, object m)
		{
			// Uses the string inequality operator, which compares values and treats two nulls as
			// equal.
			return (string)e != (string)m;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetUrlNotSupportedText()
		{
			return Strings.URLNotSupported;
		}
	}
}
