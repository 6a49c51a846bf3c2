/*
 * Collects small static helpers for PlaylistForm, most of which cast their object arguments to one
 * WinForms, string, collection, marshaling or threading type and forward to a single member or
 * static call. None keeps any state, so each result depends only on the arguments and on the
 * static properties read. Because parameters are typed object, a wrong argument type fails with
 * InvalidCastException inside the helper. A null passed where an instance member is then used
 * fails with NullReferenceException. Paired helpers such as EnterMonitor and ExitMonitor, or
 * SuspendControlLayout and ResumeControlLayout, depend on callers invoking them in matched order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.Controls;
using AlnoZa.Presets;
using AlnoZa.Resources;
using AlnoZa.AppFxApi;
using AlnoZa.VideoUtils;
using AlnoZa.YouTubeResources;

namespace FreeAllDownload
{
    public partial class PlaylistForm : LocalizableForm, IPlaylist
    {
        /// <summary>
        /// Returns a constant and reads nothing, so a condition built on it always takes its true
        /// branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        /// <summary>
        /// Returns a constant false, so a condition built on it never takes its true branch.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// Delegate.Combine returns the other argument when one is null, so null plus h gives h,
        /// and h1 plus h2 gives a multicast that runs h1 then h2. Two delegates of different types
        /// throw ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object CombineHandlers(object source, object value)
        {
            return Delegate.Combine((Delegate)source, (Delegate)value);
        }

        /// <summary>
        /// Delegate.Remove drops the last occurrence of value's invocation list. It returns source
        /// unchanged when value is absent and null once nothing remains.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object RemoveHandler(object source, object value)
        {
            return Delegate.Remove((Delegate)source, (Delegate)value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InvokeExternalAction()
        {
        }

        /// <summary>
        /// Returns the runtime type, so a derived form instance reports the derived type rather
        /// than Form. A null target throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type GetObjectType(object target)
        {
            return target.GetType();
        }

        /// <summary>
        /// The name comes back typed as object, so callers cast it back to string before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetMemberName(object member)
        {
            return ((MemberInfo)member).Name;
        }

        /// <summary>
        /// Maps a runtime handle, such as one taken from typeof, back to its Type object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Type TypeFromHandle(RuntimeTypeHandle handle)
        {
            return Type.GetTypeFromHandle(handle);
        }

        /// <summary>
        /// Top is the y-coordinate in pixels relative to the parent's client area.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetControlTop(object control)
        {
            return ((Control)control).Top;
        }

        /// <summary>
        /// A zero width or height in MaximumSize means no limit on that axis. A control already
        /// larger than the new maximum is shrunk to fit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlMaximumSize(object control, Size value)
        {
            ((Control)control).MaximumSize = value;
        }

        /// <summary>
        /// Allocates a new boxed object and copies the unmanaged bytes into it. The pointer must
        /// address at least as many bytes as the layout of structureType needs.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object PtrToStructureOfType(IntPtr pointer, Type structureType)
        {
            return Marshal.PtrToStructure(pointer, structureType);
        }

        /// <summary>
        /// Compares raw addresses only, so IntPtr.Zero against IntPtr.Zero gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsPointerNotEqual(IntPtr left, IntPtr right)
        {
            return left != right;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetPrimaryScreen()
        {
            return Screen.PrimaryScreen;
        }

        /// <summary>
        /// Bounds covers the whole display, taskbar included, in virtual-screen coordinates. A
        /// screen placed left of the primary one therefore has a negative X.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Rectangle GetScreenBounds(object screen)
        {
            return ((Screen)screen).Bounds;
        }

        /// <summary>
        /// With deleteOld true, Marshal frees substructures referenced by the memory's previous
        /// contents. Pass false for freshly allocated memory that never held this structure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteStructureToPtr(object structure, IntPtr pointer, bool deleteOld)
        {
            Marshal.StructureToPtr(structure, pointer, deleteOld);
        }

        /// <summary>
        /// Focus returns false when the control cannot take focus, for example while it is hidden
        /// or disabled.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FocusControl(object control)
        {
            return ((Control)control).Focus();
        }

        /// <summary>
        /// Setting true starts a WinForms timer that raises Tick on the UI thread, and setting
        /// false stops it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTimerEnabled(object timer, bool value)
        {
            ((System.Windows.Forms.Timer)timer).Enabled = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FormWindowState GetWindowState(object form)
        {
            return ((Form)form).WindowState;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlTop(object control, int value)
        {
            ((Control)control).Top = value;
        }

        /// <summary>
        /// Only the height changes, so Top stays fixed and the bottom edge moves. MinimumSize and
        /// MaximumSize still clamp the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlHeight(object control, int value)
        {
            ((Control)control).Height = value;
        }

        /// <summary>
        /// Refresh invalidates the control and its children and repaints them at once, rather than
        /// queueing the paint.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RefreshControl(object control)
        {
            ((Control)control).Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListItemTag(object item, object value)
        {
            ((ListViewItem)item).Tag = value;
        }

        /// <summary>
        /// A null or empty string gives true, while " " gives false. A non-string argument throws
        /// at the cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsNullOrEmptyText(object text)
        {
            return string.IsNullOrEmpty((string)text);
        }

        /// <summary>
        /// The item's Text is the first column and is the same value as SubItems[0].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListItemText(object item, object value)
        {
            ((ListViewItem)item).Text = (string)value;
        }

        /// <summary>
        /// Index 0 of SubItems is the item's own text, so the first sub-item a caller adds lands at
        /// index 1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListItemSubItems(object item)
        {
            return ((ListViewItem)item).SubItems;
        }

        /// <summary>
        /// Converts a fractional count, for example 90.5 to one minute 30.5 seconds. NaN throws
        /// ArgumentException, and values beyond the TimeSpan range throw OverflowException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static TimeSpan ToTimeSpanFromSeconds(double seconds)
        {
            return TimeSpan.FromSeconds(seconds);
        }

        /// <summary>
        /// Appends a new sub-item at the end and returns it. Its index equals the collection count
        /// before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AddSubItemText(object subItems, object text)
        {
            return ((ListViewItem.ListViewSubItemCollection)subItems).Add((string)text);
        }

        /// <summary>
        /// On an item inside a ListView, changing Checked can raise the list's ItemCheck and
        /// ItemChecked events, so subscribed handlers also run for changes made in code.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetListItemChecked(object item, bool value)
        {
            ((ListViewItem)item).Checked = value;
        }

        /// <summary>
        /// Returns the list's live collection, so later adds and removals show up through the
        /// returned object.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListViewItems(object listView)
        {
            return ((ListView)listView).Items;
        }

        /// <summary>
        /// Returns the added item. Adding an item that already belongs to a ListView throws
        /// ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AddListViewItem(object items, object item)
        {
            return ((ListView.ListViewItemCollection)items).Add((ListViewItem)item);
        }

        /// <summary>
        /// Visible reads false whenever any parent is hidden, even if the control's own flag is
        /// set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsControlVisible(object control)
        {
            return ((Control)control).Visible;
        }

        /// <summary>
        /// The enumerator walks the live collection. Changing the collection during enumeration
        /// makes MoveNext throw InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListViewItemEnumerator(object items)
        {
            return ((ListView.ListViewItemCollection)items).GetEnumerator();
        }

        /// <summary>
        /// Current is only valid after MoveNext has returned true; before that, or after it returns
        /// false, it is undefined.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEnumeratorCurrent(object enumerator)
        {
            return ((IEnumerator)enumerator).Current;
        }

        /// <summary>
        /// The Tag is null for items that never had one assigned.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListItemTag(object item)
        {
            return ((ListViewItem)item).Tag;
        }

        /// <summary>
        /// Index 0 is the item's own text column. An index at or beyond the count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSubItemAt(object subItems, int index)
        {
            return ((ListViewItem.ListViewSubItemCollection)subItems)[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSubItemText(object subItem, object value)
        {
            ((ListViewItem.ListViewSubItem)subItem).Text = (string)value;
        }

        /// <summary>
        /// Replaces {0} with arg, for example "{0} items" with 3 gives "3 items". A null format
        /// throws ArgumentNullException, and a {1} placeholder throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatText(object format, object arg)
        {
            return string.Format((string)format, arg);
        }

        /// <summary>
        /// Null parts count as empty, so null plus "a" gives "a".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatTexts(object first, object second)
        {
            return string.Concat((string)first, (string)second);
        }

        /// <summary>
        /// Removing a handler that is not attached leaves the event unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void UnsubscribeItemChecked(object listView, object handler)
        {
            ((ListView)listView).ItemChecked -= (ItemCheckedEventHandler)handler;
        }

        /// <summary>
        /// Adding the same handler twice makes it run twice per event, so each subscription needs
        /// exactly one matching removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeItemChecked(object listView, object handler)
        {
            ((ListView)listView).ItemChecked += (ItemCheckedEventHandler)handler;
        }

        /// <summary>
        /// Returns false once the end is reached, and from then on Current must not be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool MoveToNextItem(object enumerator)
        {
            return ((IEnumerator)enumerator).MoveNext();
        }

        /// <summary>
        /// Throws InvalidCastException when the enumerator does not implement IDisposable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void DisposeEnumerator(object disposable)
        {
            ((IDisposable)disposable).Dispose();
        }

        /// <summary>
        /// ItemChecked fires after the change, so the returned item's Checked already holds the new
        /// state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCheckedItem(object args)
        {
            return ((ItemCheckedEventArgs)args).Item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsListItemChecked(object item)
        {
            return ((ListViewItem)item).Checked;
        }

        /// <summary>
        /// Index is the item's position in the list's Items collection at the moment of the check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetCheckEventIndex(object args)
        {
            return ((ItemCheckEventArgs)args).Index;
        }

        /// <summary>
        /// An index outside zero to Count minus one throws ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetListViewItemAt(object items, int index)
        {
            return ((ListView.ListViewItemCollection)items)[index];
        }

        /// <summary>
        /// ItemCheck fires before the change, so CurrentValue is the state the item still has.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static CheckState GetCheckEventCurrentValue(object args)
        {
            return ((ItemCheckEventArgs)args).CurrentValue;
        }

        /// <summary>
        /// Assigning NewValue overrides the outcome. Setting it back to CurrentValue cancels the
        /// user's toggle.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCheckEventNewValue(object args, CheckState value)
        {
            ((ItemCheckEventArgs)args).NewValue = value;
        }

        /// <summary>
        /// The column index is zero-based in the order of the list's Columns collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetClickedColumn(object args)
        {
            return ((ColumnClickEventArgs)args).Column;
        }

        /// <summary>
        /// Lowercases using the current culture, so results can differ between cultures for some
        /// letters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object text)
        {
            return ((string)text).ToLower();
        }

        /// <summary>
        /// Contains is ordinal and case-sensitive, and an empty value always matches. Lowercasing
        /// both sides first with ToLowerText gives case-insensitive matching.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TextContains(object text, object value)
        {
            return ((string)text).Contains((string)value);
        }

        /// <summary>
        /// Fills {0} and {1} from the two arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatTextTriple(object format, object arg0, object arg1)
        {
            return string.Format((string)format, arg0, arg1);
        }

        /// <summary>
        /// Indeterminate shows the third box state, and it also makes Checked read true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCheckBoxState(object checkBox, CheckState value)
        {
            ((CheckBox)checkBox).CheckState = value;
        }

        /// <summary>
        /// Layout requests are held until the matching ResumeControlLayout runs. Suspend calls
        /// nest, so each one needs its own resume.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SuspendControlLayout(object control)
        {
            ((Control)control).SuspendLayout();
        }

        /// <summary>
        /// The cast requires exactly List&lt;DliItem&gt;, so another collection type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetDliItemCount(object list)
        {
            return ((List<DliItem>)list).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCommonDataOf()
        {
            return CommonData.Of;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCommonVideos()
        {
            return CommonData.Videos;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDiscSpaceText()
        {
            return AlnoZa.YouTubeResources.Strings.DiscSpace;
        }

        /// <summary>
        /// The array's elements fill {0}, {1} and so on in order. A null array throws
        /// ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object FormatTextWithArray(object format, object args)
        {
            return string.Format((string)format, (object[])args);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlText(object control, object value)
        {
            ((Control)control).Text = (string)value;
        }

        /// <summary>
        /// ResumeLayout without arguments performs any pending layout at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ResumeControlLayout(object control)
        {
            ((Control)control).ResumeLayout();
        }

        /// <summary>
        /// Blocks until the lock is free. The same thread may enter again, and it must then call
        /// ExitMonitor once per entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnterMonitor(object lockObject)
        {
            Monitor.Enter(lockObject);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetControlText(object control)
        {
            return ((Control)control).Text;
        }

        /// <summary>
        /// Uses a culture-sensitive search and returns -1 when value is absent. An empty value
        /// returns 0, and "abc" with "c" returns 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int FindTextIndex(object text, object value)
        {
            return ((string)text).IndexOf((string)value);
        }

        /// <summary>
        /// A thread that does not hold the lock gets SynchronizationLockException here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExitMonitor(object lockObject)
        {
            Monitor.Exit(lockObject);
        }

        /// <summary>
        /// Checked is also true while the box is Indeterminate.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsCheckBoxChecked(object checkBox)
        {
            return ((CheckBox)checkBox).Checked;
        }

        /// <summary>
        /// Enumerates the collection's inner list. Changing the collection during the walk makes
        /// MoveNext throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCollectionEnumerator(object collection)
        {
            return ((CollectionBase)collection).GetEnumerator();
        }

        /// <summary>
        /// Reads Visible, so the result is false while any parent is hidden.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsControlShown(object control)
        {
            return ((Control)control).Visible;
        }

        /// <summary>
        /// File.Exists returns false instead of throwing for null, empty or invalid paths,
        /// inaccessible files and directories.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool FileExists(object path)
        {
            return File.Exists((string)path);
        }

        /// <summary>
        /// Passes its argument to DownloadHelpers.DownloadUtilities.OpenFileOrUrl and does nothing
        /// else.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void HandleExternalItem(object target)
        {
            DownloadHelpers.DownloadUtilities.OpenFileOrUrl(target);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetUrlIsProcessingText()
        {
            return AlnoZa.YouTubeResources.Strings.UrlIsProcessing;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetStopProcessQuestionText()
        {
            return AlnoZa.YouTubeResources.Strings.StopProcessQuestion;
        }

        /// <summary>
        /// Passes both arguments to DownloadHelpers.DownloadUtilities.ConfirmYesNo and returns its
        /// boolean unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CompareExternalValues(object first, object second)
        {
            return DownloadHelpers.DownloadUtilities.ConfirmYesNo(first, second);
        }

        /// <summary>
        /// Forwards the state to DownloadHelpers.DownloadUtilities.IsActiveState and returns its
        /// answer.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsExternalValid(object state)
        {
            return DownloadHelpers.DownloadUtilities.IsActiveState(state);
        }

        /// <summary>
        /// KeyChar is the produced character, so the Enter key arrives as a carriage return.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static char GetPressedKeyChar(object args)
        {
            return ((KeyPressEventArgs)args).KeyChar;
        }

        /// <summary>
        /// Accepts any collection that implements ICollection&lt;DliItem&gt;, not only
        /// List&lt;DliItem&gt;.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetDliCollectionCount(object collection)
        {
            return ((ICollection<DliItem>)collection).Count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemEnabled(object item, bool value)
        {
            ((ToolStripItem)item).Enabled = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsToolStripItemEnabled(object item)
        {
            return ((ToolStripItem)item).Enabled;
        }

        /// <summary>
        /// Clipboard access requires an STA thread, and other threads get ThreadStateException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClipboardData(object data)
        {
            Clipboard.SetDataObject(data);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeTexts(object first, object second, object third)
        {
            return string.Concat((string)first, (string)second, (string)third);
        }

        /// <summary>
        /// Blocks until the dialog closes and returns the button that closed it, typically OK or
        /// Cancel.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static DialogResult ShowCommonDialog(object dialog, object owner)
        {
            return ((CommonDialog)dialog).ShowDialog((IWin32Window)owner);
        }

        /// <summary>
        /// Returns the same builder, so calls can be chained.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object AppendFormattedText(object builder, object format, object arg)
        {
            return ((StringBuilder)builder).AppendFormat((string)format, arg);
        }

        /// <summary>
        /// FileName is only meaningful after ShowDialog returned OK; it is empty when no file was
        /// chosen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSelectedFileName(object dialog)
        {
            return ((FileDialog)dialog).FileName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void WriteText(object writer, object text)
        {
            ((TextWriter)writer).Write((string)text);
        }

        /// <summary>
        /// Close flushes buffered text and releases the writer. Writing afterwards throws
        /// ObjectDisposedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseWriter(object writer)
        {
            ((TextWriter)writer).Close();
        }

        /// <summary>
        /// A shorter length truncates, and zero empties the builder while keeping its capacity. A
        /// longer length pads with null characters, and a negative value throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBuilderLength(object builder, int value)
        {
            ((StringBuilder)builder).Length = value;
        }

        /// <summary>
        /// A capacity below the current Length throws ArgumentOutOfRangeException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBuilderCapacity(object builder, int value)
        {
            ((StringBuilder)builder).Capacity = value;
        }

        /// <summary>
        /// FocusedItem is null when no item has focus, so callers must test before use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetFocusedListItem(object listView)
        {
            return ((ListView)listView).FocusedItem;
        }

        /// <summary>
        /// Index is -1 for an item that is not in a ListView.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetListItemIndex(object item)
        {
            return ((ListViewItem)item).Index;
        }

        /// <summary>
        /// Later items shift down by one. Removing several by index while moving forward skips
        /// items, so walking from the end keeps indices valid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RemoveListViewItemAt(object items, int index)
        {
            ((ListView.ListViewItemCollection)items).RemoveAt(index);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearListViewItems(object items)
        {
            ((ListView.ListViewItemCollection)items).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool DirectoryExists(object path)
        {
            return Directory.Exists((string)path);
        }

        /// <summary>
        /// On a form shown with ShowDialog, setting a value other than None closes the form and
        /// returns that value to the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormDialogResult(object form, DialogResult value)
        {
            ((Form)form).DialogResult = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlVisible(object control, bool value)
        {
            ((Control)control).Visible = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearPresets(object presets)
        {
            ((List<Preset>)presets).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemVisible(object item, bool value)
        {
            ((ToolStripItem)item).Visible = value;
        }

        /// <summary>
        /// Disabling a control also disables all of its children.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlEnabled(object control, bool value)
        {
            ((Control)control).Enabled = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetStreamDefCount(object streams)
        {
            return ((List<VssHelpers.StreamDef>)streams).Count;
        }

        /// <summary>
        /// The position is in screen coordinates, not relative to any control.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowDropDownAt(object dropDown, Point position)
        {
            ((ToolStripDropDown)dropDown).Show(position);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetToolStripItems(object toolStrip)
        {
            return ((ToolStrip)toolStrip).Items;
        }

        /// <summary>
        /// Clear detaches the items without disposing them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ClearToolStripItems(object items)
        {
            ((ToolStripItemCollection)items).Clear();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetControlTag(object control, object value)
        {
            ((Control)control).Tag = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeToolStripItemClick(object item, object handler)
        {
            ((ToolStripItem)item).Click += (EventHandler)handler;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetToolStripItemTag(object item, object value)
        {
            ((ToolStripItem)item).Tag = value;
        }

        /// <summary>
        /// Shows or hides the check mark beside the menu item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetMenuItemChecked(object menuItem, bool value)
        {
            ((ToolStripMenuItem)menuItem).Checked = value;
        }

        /// <summary>
        /// Returns the index at which the item was added.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int AddToolStripItem(object items, object item)
        {
            return ((ToolStripItemCollection)items).Add((ToolStripItem)item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSetDefaultFormatText()
        {
            return AlnoZa.YouTubeResources.Strings.SetDefaultFormat;
        }

        /// <summary>
        /// DropDownItemClicked fires for a click on any child item, and its event args name the
        /// clicked item.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeDropDownItemClicked(object item, object handler)
        {
            ((ToolStripDropDownItem)item).DropDownItemClicked += (ToolStripItemClickedEventHandler)handler;
        }

        /// <summary>
        /// DropDownOpening fires before the drop-down appears, so a handler can rebuild
        /// DropDownItems with current entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SubscribeDropDownOpening(object item, object handler)
        {
            ((ToolStripDropDownItem)item).DropDownOpening += (EventHandler)handler;
        }

        /// <summary>
        /// Looks the name up for the current UI culture and returns null when no resource has that
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetResourceString(object resourceManager, object name)
        {
            return ((System.Resources.ResourceManager)resourceManager).GetString((string)name);
        }

        /// <summary>
        /// Returns the live child collection, so items added to it appear in the drop-down.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDropDownItems(object item)
        {
            return ((ToolStripDropDownItem)item).DropDownItems;
        }
    }
}
