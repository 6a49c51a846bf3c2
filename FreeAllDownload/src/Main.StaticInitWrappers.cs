/*
 * Sets class-wide defaults for the main form type once, in a static constructor, before any other
 * static member or instance is used. The rest are thin static helpers: each takes loosely typed
 * object arguments, casts them to the concrete framework type and forwards exactly one call or
 * property access. A wrong argument type fails at the cast with InvalidCastException, and a null
 * cast to a reference type passes through to the forwarded call. None of the helpers keep state,
 * so they can be called in any order except where one helper's result is the input of another.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Controls;
using AlnoZa.Presets;

using Resources = System.Resources;
using YoutubeResources = AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
	public partial class Main : DvsMain
	{
		/// <summary>
		/// Runs once per application domain before the first access to any static member. The
		/// shared-services call comes first so the assignments after it start from a prepared
		/// environment, and the initialized flag is set last so it reads true only after every
		/// default below has been assigned.
		/// </summary>
		static Main()
		{
			InitializeSharedServices();

			// Connection defaults: 10 plain, 30 with acceleration, and the acceleration cap equals
			// that default, so accelerated downloads start at the maximum.
			Main.DEFAULT_NR_OF_CONNECTIONS = 10;
			Main.DEFAULT_NR_OF_CONNECTIONS_WITH_ACCELERATION = 30;
			Main.MAX_NR_OF_CONNECTIONS_WITH_ACCELERATION = 30;
			Main.DEFAULT_MAX_VIDEO_COUNT_FOR_PLAYLIST = 3000;
			Main.NR_OF_CONNECTIONS_IF_AVG_RUNNING = 3;
			Main.DEFAULT_MAX_TITLE_SIZE = 64;

			// Downloads through a proxy use a single connection.
			Main.DEFAULT_NR_OF_CONNECTIONS_THROUGH_PROXY = 1;

			// The price is kept as display text, not as a number.
			Main.SUBSCRIPTION_PRICE = $"29.90";
			Main.DEFAULT_DATE_FORMAT = @"yyyy-MM-dd";
			Main.DownloadListFileName = $"FreeAllDownloadList.xml";
			// Resolved from the string table by numeric id when the class initializes.
			Main.NumberedLabelFormat = StringTable.StringTable.GetHiddenString(43934);

			Main.PublicKey = AlnoZa.Utils.Helpers.GetPk();
			Main.DefaultBrowser = AlnoZa.Utils.BrowserType.NoValue;
			// Starts empty and is filled at run time, keyed by a 64-bit value.
			Main.ItemCounts = new Dictionary<ulong, int>();
			Main.RetryCount = 0;

			Main.PrimaryConfigValue = StringTable.StringTable.GetHiddenString(43978);
			Main.SecondaryConfigValue = StringTable.StringTable.GetHiddenString(44004);
			Main.TertiaryConfigValue = StringTable.StringTable.GetHiddenString(44022);
			Main.QuaternaryConfigValue = StringTable.StringTable.GetHiddenString(44044);
			Main.TextValue = StringTable.StringTable.GetHiddenString(44066);

			Main.IsInitialized = true;
		}

		internal static void InitializeSharedServices()
		{
		}

		/// <summary>
		/// ToLower uses the current culture, so the result can differ between locales.
		/// </summary>
		internal static object ToLowerText(object text)
		{
			return ((string)text).ToLower();
		}
		/// <summary>
		/// Throws if oldValue is null or empty; a null newValue removes each match.
		/// </summary>
		internal static object ReplaceText(object text, object oldValue, object newValue)
		{
			return ((string)text).Replace((string)oldValue, (string)newValue);
		}
		/// <summary>
		/// string.Concat treats null arguments as empty strings, so Concat(null, "x") gives "x".
		/// </summary>
		internal static object ConcatTwo(object first, object second)
		{
			return string.Concat((string)first, (string)second);
		}
		/// <summary>
		/// If the second path is rooted it replaces the first; "dir" and "list.xml" give
		/// "dir\list.xml" on Windows.
		/// </summary>
		internal static object CombinePath(object first, object second)
		{
			return System.IO.Path.Combine((string)first, (string)second);
		}
		internal static int GetTextLength(object text)
		{
			return ((string)text).Length;
		}
		internal static object ConcatFour(object first, object second, object third, object fourth)
		{
			return string.Concat((string)first, (string)second, (string)third, (string)fourth);
		}
		/// <summary>
		/// A Windows Forms timer rejects an interval of zero or less with
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static void SetTimerInterval(object timer, int interval)
		{
			((System.Windows.Forms.Timer)timer).Interval = interval;
		}
		internal static object CreateRegistrySubKey(object key, object subKey)
		{
			return ((Microsoft.Win32.RegistryKey)key).CreateSubKey((string)subKey);
		}
		internal static void DisposeObject(object instance)
		{
			((System.IDisposable)instance).Dispose();
		}
		/// <summary>
		/// Adding the same handler twice makes it run twice per tick.
		/// </summary>
		internal static void AddTimerTickHandler(object timer, object handler)
		{
			((System.Windows.Forms.Timer)timer).Tick += (System.EventHandler)handler;
		}
		/// <summary>
		/// Local time, so differences taken across a daylight-saving change can be off by an hour.
		/// </summary>
		internal static System.DateTime GetCurrentTime()
		{
			return System.DateTime.Now;
		}
		/// <summary>
		/// Positive when first is later: 10:00:05 minus 10:00:00 gives five seconds.
		/// </summary>
		internal static System.TimeSpan GetTimeDifference(System.DateTime first, System.DateTime second)
		{
			return first - second;
		}
		internal static void StartTimer(object timer)
		{
			((System.Windows.Forms.Timer)timer).Start();
		}
		internal static bool AlwaysTrue()
		{
			return true;
		}
		internal static bool AlwaysFalse()
		{
			return false;
		}
		/// <summary>
		/// Returns false rather than throwing for null, invalid or inaccessible paths.
		/// </summary>
		internal static bool FileExists(object path)
		{
			return System.IO.File.Exists((string)path);
		}
		internal static int GetProgramCount(object programs)
		{
			return ((System.Collections.Generic.ICollection<AlnoZa.Utils.Programs.ID>)programs).Count;
		}
		/// <summary>
		/// Throws FileNotFoundException when the file does not exist.
		/// </summary>
		internal static object GetFileVersionInfo(object path)
		{
			return System.Diagnostics.FileVersionInfo.GetVersionInfo((string)path);
		}
		internal static object GetFileVersion(object versionInfo)
		{
			// Can be null when the file carries no version resource.
			return ((System.Diagnostics.FileVersionInfo)versionInfo).FileVersion;
		}
		internal static bool IsNullOrEmptyText(object text)
		{
			return string.IsNullOrEmpty((string)text);
		}
		internal static object GetExecutablePath()
		{
			return System.Windows.Forms.Application.ExecutablePath;
		}
		/// <summary>
		/// Version's operators also handle nulls on either side.
		/// </summary>
		internal static bool VersionNotEquals(object first, object second)
		{
			return (System.Version)first != (System.Version)second;
		}
		internal static bool VersionGreaterThan(object first, object second)
		{
			return (System.Version)first > (System.Version)second;
		}
		/// <summary>
		/// Used together with SetProcessFileName and StartProcess: read StartInfo, set the file
		/// name, then start, because Start reads StartInfo at that moment.
		/// </summary>
		internal static object GetProcessStartInfo(object process)
		{
			return ((System.Diagnostics.Process)process).StartInfo;
		}
		internal static void SetProcessFileName(object startInfo, object fileName)
		{
			((System.Diagnostics.ProcessStartInfo)startInfo).FileName = (string)fileName;
		}
		/// <summary>
		/// Returns false when an existing process was reused instead of a new one started.
		/// </summary>
		internal static bool StartProcess(object process)
		{
			return ((System.Diagnostics.Process)process).Start();
		}
		/// <summary>
		/// Ends the process immediately with the given code; finally blocks on other threads are
		/// not run.
		/// </summary>
		internal static void ExitApplication(int exitCode)
		{
			System.Environment.Exit(exitCode);
		}
		internal static object GetExceptionMessage(object exception)
		{
			return ((System.Exception)exception).Message;
		}
		/// <summary>
		/// Deleting a file that does not exist raises no exception.
		/// </summary>
		internal static void DeleteFile(object path)
		{
			System.IO.File.Delete((string)path);
		}
		internal static void SetAdsLogger(object logger)
		{
			AlnoZa.Utils.AdsHelper.SetLogger((AlnoZa.Utils.ILogWriter)logger);
		}
		internal static void SetFormIcon(object form, object icon)
		{
			((System.Windows.Forms.Form)form).Icon = (System.Drawing.Icon)icon;
		}
		internal static void SetNotifyIconIcon(object notifyIcon, object icon)
		{
			((System.Windows.Forms.NotifyIcon)notifyIcon).Icon = (System.Drawing.Icon)icon;
		}
		internal static void SetNotifyIconText(object notifyIcon, object text)
		{
			((System.Windows.Forms.NotifyIcon)notifyIcon).Text = (string)text;
		}
		internal static void SetNotifyIconVisible(object notifyIcon, bool visible)
		{
			((System.Windows.Forms.NotifyIcon)notifyIcon).Visible = visible;
		}
		/// <summary>
		/// Despite its name this sets PreferAudio on the comparer.
		/// </summary>
		internal static void SetPrimaryFlag(object comparer, bool value)
		{
			((Comparers.StreamComparer)comparer).PreferAudio = value;
		}
		/// <summary>
		/// Despite its name this sets SkipSizeCheck on the comparer.
		/// </summary>
		internal static void SetSecondaryFlag(object comparer, bool value)
		{
			((Comparers.StreamComparer)comparer).SkipSizeCheck = value;
		}
		/// <summary>
		/// Paired with InvokeOnControl: when true, the caller must marshal work to the control's UI
		/// thread.
		/// </summary>
		internal static bool IsInvokeRequired(object control)
		{
			return ((System.Windows.Forms.Control)control).InvokeRequired;
		}
		/// <summary>
		/// Blocks until the delegate has run on the control's thread and returns its result.
		/// </summary>
		internal static object InvokeOnControl(object control, object method)
		{
			return ((System.Windows.Forms.Control)control).Invoke((System.Delegate)method);
		}
		internal static bool IsControlVisible(object control)
		{
			return ((System.Windows.Forms.Control)control).Visible;
		}
		internal static void SetControlVisible(object control, bool visible)
		{
			((System.Windows.Forms.Control)control).Visible = visible;
		}
		/// <summary>
		/// Reads the same property as IsControlVisible.
		/// </summary>
		internal static bool GetControlVisible(object control)
		{
			return ((System.Windows.Forms.Control)control).Visible;
		}
		/// <summary>
		/// Ordinal value comparison; two nulls compare equal.
		/// </summary>
		internal static bool StringsEqual(object first, object second)
		{
			return (string)first == (string)second;
		}
		internal static bool DirectoryExists(object path)
		{
			return System.IO.Directory.Exists((string)path);
		}
		/// <summary>
		/// Creates every missing parent folder and succeeds if the folder already exists.
		/// </summary>
		internal static object CreateDirectoryPath(object path)
		{
			return System.IO.Directory.CreateDirectory((string)path);
		}
		internal static object GetSpecialFolderPath(System.Environment.SpecialFolder folder)
		{
			return System.Environment.GetFolderPath(folder);
		}
		/// <summary>
		/// Together with AddItemByText, GetItemAt, AddItemClickHandler and SetItemTag this builds a
		/// submenu: add by text, fetch the item, attach a handler and a tag.
		/// </summary>
		internal static object GetDropDownItems(object item)
		{
			return ((System.Windows.Forms.ToolStripDropDownItem)item).DropDownItems;
		}
		internal static object AddItemByText(object items, object text)
		{
			return ((System.Windows.Forms.ToolStripItemCollection)items).Add((string)text);
		}
		/// <summary>
		/// An index outside the collection throws ArgumentOutOfRangeException.
		/// </summary>
		internal static object GetItemAt(object items, int index)
		{
			return ((System.Windows.Forms.ToolStripItemCollection)items)[index];
		}
		internal static void AddItemClickHandler(object item, object handler)
		{
			((System.Windows.Forms.ToolStripItem)item).Click += (System.EventHandler)handler;
		}
		internal static void SetItemTag(object item, object tag)
		{
			((System.Windows.Forms.ToolStripItem)item).Tag = tag;
		}
		internal static int GetStringCount(object strings)
		{
			return ((System.Collections.Generic.ICollection<string>)strings).Count;
		}
		internal static object GetCurrentThread()
		{
			return System.Threading.Thread.CurrentThread;
		}
		internal static object GetThreadUICulture(object thread)
		{
			return ((System.Threading.Thread)thread).CurrentUICulture;
		}
		internal static object GetCultureName(object culture)
		{
			return ((System.Globalization.CultureInfo)culture).Name;
		}
		internal static object GetItemTag(object item)
		{
			return ((System.Windows.Forms.ToolStripItem)item).Tag;
		}
		internal static int GetArrangedElementCount(object elements)
		{
			return ((System.Windows.Forms.Layout.ArrangedElementCollection)elements).Count;
		}
		internal static void SetMenuItemChecked(object menuItem, bool isChecked)
		{
			((System.Windows.Forms.ToolStripMenuItem)menuItem).Checked = isChecked;
		}
		internal static int GetControlHeight(object control)
		{
			return ((System.Windows.Forms.Control)control).Height;
		}
		/// <summary>
		/// Throws FormatException on non-numeric text, OverflowException outside the int range and
		/// ArgumentNullException on null.
		/// </summary>
		internal static int ParseInt(object text)
		{
			return int.Parse((string)text);
		}
		/// <summary>
		/// Unlike ConcatTwo, the arguments may be any objects; their ToString results are joined
		/// and nulls count as empty.
		/// </summary>
		internal static object ConcatObjects(object first, object second)
		{
			return string.Concat(first, second);
		}
		internal static object GetSelectedComboItem(object comboBox)
		{
			return ((System.Windows.Forms.ComboBox)comboBox).SelectedItem;
		}
		internal static System.Windows.Forms.FormWindowState GetWindowState(object form)
		{
			return ((System.Windows.Forms.Form)form).WindowState;
		}
		internal static void SetWindowState(object form, System.Windows.Forms.FormWindowState state)
		{
			((System.Windows.Forms.Form)form).WindowState = state;
		}
		internal static object GetPrimaryScreen()
		{
			return System.Windows.Forms.Screen.PrimaryScreen;
		}
		/// <summary>
		/// Full screen bounds, including the area covered by the taskbar.
		/// </summary>
		internal static System.Drawing.Rectangle GetScreenBounds(object screen)
		{
			return ((System.Windows.Forms.Screen)screen).Bounds;
		}
		internal static int GetControlWidth(object control)
		{
			return ((System.Windows.Forms.Control)control).Width;
		}
		internal static void SetControlParent(object control, object parent)
		{
			((System.Windows.Forms.Control)control).Parent = (System.Windows.Forms.Control)parent;
		}
		internal static void SetControlText(object control, object text)
		{
			((System.Windows.Forms.Control)control).Text = (string)text;
		}
		internal static void SetLabelTabStop(object label, bool tabStop)
		{
			((System.Windows.Forms.Label)label).TabStop = tabStop;
		}
		/// <summary>
		/// Turns a runtime type handle back into its Type object.
		/// </summary>
		internal static System.Type ResolveType(System.RuntimeTypeHandle handle)
		{
			return System.Type.GetTypeFromHandle(handle);
		}
		internal static object GetMemberName(object member)
		{
			return ((System.Reflection.MemberInfo)member).Name;
		}
		internal static System.IntPtr GetControlHandle(object control)
		{
			return ((System.Windows.Forms.Control)control).Handle;
		}
		/// <summary>
		/// The explicit conversion throws OverflowException on 64-bit processes when the handle
		/// value exceeds the int range.
		/// </summary>
		internal static int HandleToInt(System.IntPtr handle)
		{
			return (int)handle;
		}
		internal static System.IntPtr IntToHandle(int value)
		{
			return (System.IntPtr)value;
		}
		/// <summary>
		/// Forwards the name to the resource image loader and returns what it produces.
		/// </summary>
		internal static object ProcessObject(object name)
		{
			return DownloadHelpers.DownloadUtilities.LoadResourceImage(name);
		}
		internal static void SetPictureImage(object pictureBox, object image)
		{
			((System.Windows.Forms.PictureBox)pictureBox).Image = (System.Drawing.Image)image;
		}
		internal static object GetToolStripItems(object toolStrip)
		{
			return ((System.Windows.Forms.ToolStrip)toolStrip).Items;
		}
		internal static void RemoveToolStripItem(object items, object item)
		{
			((System.Windows.Forms.ToolStripItemCollection)items).Remove((System.Windows.Forms.ToolStripItem)item);
		}
		internal static void SetToolStripItemImage(object item, object image)
		{
			((System.Windows.Forms.ToolStripItem)item).Image = (System.Drawing.Image)image;
		}
		internal static object ConvertToCharArray(object text)
		{
			return ((string)text).ToCharArray();
		}
		/// <summary>
		/// With RemoveEmptyEntries, "a,,b" split on ',' gives two parts; with None it gives three,
		/// the middle one empty.
		/// </summary>
		internal static object SplitText(object text, object separators, System.StringSplitOptions options)
		{
			return ((string)text).Split((char[])separators, options);
		}
		/// <summary>
		/// Returns the index at which the item was inserted.
		/// </summary>
		internal static int AddToolStripItem(object items, object item)
		{
			return ((System.Windows.Forms.ToolStripItemCollection)items).Add((System.Windows.Forms.ToolStripItem)item);
		}
		internal static bool MoveNextEnumerator(object enumerator)
		{
			return ((System.Collections.IEnumerator)enumerator).MoveNext();
		}
		/// <summary>
		/// Process.Start can return null when no new process is created, for example when an
		/// existing one handles the file.
		/// </summary>
		internal static object StartProcessByPath(object path)
		{
			return System.Diagnostics.Process.Start((string)path);
		}
		/// <summary>
		/// Returns -1 when nothing is selected.
		/// </summary>
		internal static int GetSelectedIndex(object listControl)
		{
			return ((System.Windows.Forms.ListControl)listControl).SelectedIndex;
		}
		internal static object GetComboItems(object comboBox)
		{
			return ((System.Windows.Forms.ComboBox)comboBox).Items;
		}
		/// <summary>
		/// Clearing the list also clears the current selection.
		/// </summary>
		internal static void ClearComboItems(object items)
		{
			((System.Windows.Forms.ComboBox.ObjectCollection)items).Clear();
		}
		/// <summary>
		/// Together with the other Detect and DownloadOnly text getters this supplies localized
		/// entries for the filter combo box, filled through ClearComboItems and AddComboItem.
		/// </summary>
		internal static object GetDetectAllText()
		{
			return AlnoZa.YouTubeResources.Strings.DetectAll;
		}
		/// <summary>
		/// Returns the zero-based index of the added entry, usable with SetSelectedIndex.
		/// </summary>
		internal static int AddComboItem(object items, object item)
		{
			return ((System.Windows.Forms.ComboBox.ObjectCollection)items).Add(item);
		}
		internal static object GetDetectOnlyPicturesText()
		{
			return AlnoZa.YouTubeResources.Strings.DetectOnlyPictures;
		}
		internal static object GetDetectOnlyVideosText()
		{
			return AlnoZa.YouTubeResources.Strings.DetectOnlyVideos;
		}
		internal static int GetComboItemCount(object items)
		{
			return ((System.Windows.Forms.ComboBox.ObjectCollection)items).Count;
		}
		/// <summary>
		/// Setting -1 clears the selection; any value below -1 or at least the item count throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		internal static void SetSelectedIndex(object listControl, int index)
		{
			((System.Windows.Forms.ListControl)listControl).SelectedIndex = index;
		}
		internal static object GetDownloadOnlyText()
		{
			return AlnoZa.YouTubeResources.Strings.DownloadOnly;
		}
		internal static int GetPresetCount(object presets)
		{
			return ((System.Collections.Generic.ICollection<AlnoZa.Presets.Preset>)presets).Count;
		}
		/// <summary>
		/// Reads the entry by position; out-of-range indexes throw.
		/// </summary>
		internal static object GetComboItemAt(object items, int index)
		{
			return ((System.Windows.Forms.ComboBox.ObjectCollection)items)[index];
		}
	}
}
