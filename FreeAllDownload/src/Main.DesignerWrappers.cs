/*
 * Thin static forwarders on the Main form, each taking loosely typed object arguments, casting
 * them to a concrete type and making one call or property access on it. They cover strings,
 * threads, processes, the registry, interop marshalling, queue-store operations, resource texts,
 * ad links and WinForms event and layout setup. No state is kept here, so any ordering comes from
 * the wrapped APIs, for example waiting for a process before reading its exit code. A wrong
 * runtime type throws InvalidCastException at the cast, and a null target throws
 * NullReferenceException on the member call, so callers must pass the exact expected types.
 */
namespace FreeAllDownload
{
    using System;
    using System.Windows.Forms;

    public partial class Main : AlnoZa.AppFx.DvsMain
    {
        /// <summary>
        /// The object is cast to string first, so a boxed non-string throws rather than being
        /// converted; a null string gives DateTime.MinValue through Convert.ToDateTime.
        /// </summary>
        internal static DateTime ParseDateTime(object e) => Convert.ToDateTime((string)e);
        /// <summary>
        /// PictureBox.Load with a path or URL blocks the calling thread until the image is read,
        /// and replaces the current Image.
        /// </summary>
        internal static void LoadImage(object e
                                       , object m) =>
            ((PictureBox)e).Load((string)m);
        internal static object GetPictureImage(object e) => ((PictureBox)e).Image;
        /// <summary>
        /// Every occurrence is replaced, for example "a/b/c" with '/' to '-' gives "a-b-c"; the
        /// original string is left unchanged.
        /// </summary>
        internal static object ReplaceChar(object e
                                           , char m
                                           , char o) =>
            ((string)e).Replace(m, o);
        /// <summary>
        /// DownloadString blocks until the whole response body is read and throws WebException on
        /// network or HTTP failure.
        /// </summary>
        internal static object DownloadText(object e, object m) =>
            ((System.Net.WebClient)e).DownloadString((string)m);
        /// <summary>
        /// Returns the first zero-based position, or -1 when the character is absent, for example
        /// "v1.2" and '.' give 2.
        /// </summary>
        internal static int FindCharIndex(object e, char m) =>
            ((string)e).IndexOf(m);
        /// <summary>
        /// Uses Version's equality operator, so two nulls compare equal and one null compares
        /// unequal without throwing.
        /// </summary>
        internal static bool VersionEquals(object e, object m) =>
            (Version)e == (Version)m;
        /// <summary>
        /// Negative, zero or positive as e is older, equal or newer; for example 1.2 against 1.10
        /// gives a negative result because components compare numerically. A null e throws, while a
        /// null m counts as smaller.
        /// </summary>
        internal static int CompareVersions(object e, object m) =>
            ((Version)e).CompareTo((Version)m);
        internal static bool SignalEvent(object e) => ((System.Threading.EventWaitHandle)e).Set();
        /// <summary>
        /// Sets only the culture used for resource lookup on that thread; it takes effect for
        /// resources loaded after the assignment.
        /// </summary>
        internal static void SetThreadUICulture(object e, object m) =>
            ((System.Threading.Thread)e).CurrentUICulture = (System.Globalization.CultureInfo)m;
        /// <summary>
        /// A Thread object can be started only once; a second call throws ThreadStateException.
        /// </summary>
        internal static void StartThread(object e) => ((System.Threading.Thread)e).Start();
        /// <summary>
        /// Forwards to the queue store's LoadItems.
        /// </summary>
        internal static void RunDownloadStep(object e) => ((DownloadCore.DownloadQueueStore)e).LoadItems();
        /// <summary>
        /// Returns the queue store's queue file path as an object.
        /// </summary>
        internal static object GetDownloadResult(object e) =>
            ((DownloadCore.DownloadQueueStore)e).GetQueueFilePath();
        internal static bool FocusControl(object e) => ((Control)e).Focus();
        /// <summary>
        /// Passes both arguments unchanged to DownloadUtilities.ShowActivationResult.
        /// </summary>
        internal static void BindControlValue(object e, object m) =>
            DownloadHelpers.DownloadUtilities.ShowActivationResult(e, m);
        internal static bool IsThreadAlive(object e) => ((System.Threading.Thread)e).IsAlive;
        internal static void AbortThread(object e) => ((System.Threading.Thread)e).Abort();
        /// <summary>
        /// Forwards to the queue store's DeleteQueueFile.
        /// </summary>
        internal static void CancelDownload(object e) => ((DownloadCore.DownloadQueueStore)e).DeleteQueueFile();
        /// <summary>
        /// The returned array includes the executable path as element 0, so real arguments start at
        /// index 1.
        /// </summary>
        internal static object GetCommandLineArguments() =>
            Environment.GetCommandLineArgs();
        /// <summary>
        /// With a null or empty character array TrimEnd removes trailing white space instead; for
        /// example "path\\\\" with '\\\\' gives "path".
        /// </summary>
        internal static object TrimEndChars(object e, object m) =>
            ((string)e).TrimEnd((char[])m);
        /// <summary>
        /// Copies unmanaged memory at e into a newly allocated boxed instance of type m, so later
        /// changes to that memory do not affect the result.
        /// </summary>
        internal static object PointerToStructure(IntPtr e, Type m) =>
            System.Runtime.InteropServices.Marshal
               .PtrToStructure(e, m);
        internal static bool IsPointerNotEqual(IntPtr e, IntPtr m) =>
            e != m;
        /// <summary>
        /// The flag o tells the marshaller to free substructures already stored at m first; it must
        /// be false when m holds uninitialized memory.
        /// </summary>
        internal static void StructureToPointer(object e
                                                , IntPtr m
                                                , bool o)
        {
            System.Runtime.InteropServices.Marshal
               .StructureToPtr(e, m, o);
        }

        /// <summary>
        /// Returns null when the subkey does not exist; o requests write access.
        /// </summary>
        internal static object OpenRegistrySubKey(object e
                                                  , object m
                                                  , bool o) =>
            ((Microsoft.Win32.RegistryKey)e).OpenSubKey((string)m, o);
        /// <summary>
        /// Returns null when the named value is missing, and the boxed value otherwise, so callers
        /// must cast to the stored kind.
        /// </summary>
        internal static object GetRegistryValue(object e, object m) =>
            ((Microsoft.Win32.RegistryKey)e).GetValue((string)m);
        /// <summary>
        /// A snapshot of processes at the time of the call; entries may have exited by the time
        /// they are read.
        /// </summary>
        internal static object GetRunningProcesses() =>
            System.Diagnostics.Process.GetProcesses();
        /// <summary>
        /// ProcessName has no file extension, so comparisons should use the bare name.
        /// </summary>
        internal static object GetProcessName(object e) =>
            ((System.Diagnostics.Process)e).ProcessName;
        internal static void SetProcessArguments(object e, object m) =>
            ((System.Diagnostics.ProcessStartInfo)e).Arguments = (string)m;
        /// <summary>
        /// Blocks with no timeout until the process ends, and must run before GetProcessExitCode,
        /// which throws if the process is still running.
        /// </summary>
        internal static void WaitForProcessExit(object e) => ((System.Diagnostics.Process)e).WaitForExit();
        internal static int GetProcessExitCode(object e) => ((System.Diagnostics.Process)e).ExitCode;
        /// <summary>
        /// Reads the Windows error number carried by a Win32Exception.
        /// </summary>
        internal static int GetNativeErrorCode(object e) => ((System.ComponentModel.Win32Exception)e).NativeErrorCode;
        internal static object GetInternetExplorerClosedMessage() =>
            AlnoZa.Resources.CommonData
               .InternetExplorerHasToBeClosed;
        /// <summary>
        /// Returns the joined URL string produced by the queue store's JoinUrls.
        /// </summary>
        internal static object GetDownloadStatus(object e) =>
            ((DownloadCore.DownloadQueueStore)e).JoinUrls();
        /// <summary>
        /// Forwards to the queue store's SaveState.
        /// </summary>
        internal static void ResetDownload(object e) => ((DownloadCore.DownloadQueueStore)e).SaveState();
        internal static object GetComboItemEnumerator(object e) => ((ComboBox.ObjectCollection)e).GetEnumerator();
        /// <summary>
        /// Returns -1 when the item is not in the combo box list.
        /// </summary>
        internal static int FindComboItemIndex(object e, object m) => ((ComboBox.ObjectCollection)e).IndexOf(m);
        internal static void RefreshControl(object e) => ((Control)e).Refresh();
        internal static bool IsMenuItemChecked(object e) => ((ToolStripMenuItem)e).Checked;
        internal static object GetDirectoryNotWritableMessage() =>
            AlnoZa.Resources.CommonData.DirectoryNotWritable;
        /// <summary>
        /// e is the message body and m the caption.
        /// </summary>
        internal static DialogResult ShowMessage(object e, object m) =>
            System.Windows.Forms.MessageBox.Show((string)e, (string)m);
        /// <summary>
        /// Removes o characters starting at index m, for example "abcdef" with 1 and 2 gives
        /// "adef"; out-of-range values throw ArgumentOutOfRangeException.
        /// </summary>
        internal static object RemoveSubstring(object e
                                               , int m
                                               , int o) =>
            ((string)e).Remove(m, o);
        /// <summary>
        /// Reads the queue store's IsActive flag.
        /// </summary>
        internal static bool IsDownloadReady(object e) => ((DownloadCore.DownloadQueueStore)e).IsActive;

        /// <summary>
        /// True when the queue store reports that at least one item has completed.
        /// </summary>
        internal static bool IsDownloadComplete(object e) => ((DownloadCore.DownloadQueueStore)e).AnyItemCompleted();
        /// <summary>
        /// The delegate must be exactly a FormClosingEventHandler or the cast throws; adding the
        /// same handler twice makes it run twice.
        /// </summary>
        internal static void AddFormClosingHandler(object e
                                                   , object m) =>
            ((Form)e).FormClosing += (FormClosingEventHandler)m;
        internal static void AddProxyChangedHandler(object e
                                                    , object m) =>
            ((AlnoZa.Troubleshooter.Troubleshooter)e).OnProxyChanged += (AlnoZa.AppFxApi.VoidDelegate)m;
        /// <summary>
        /// Blocks until the troubleshooter dialog closes, with m as its owner form.
        /// </summary>
        internal static DialogResult ShowTroubleshooterDialog(object e, object m) => ((AlnoZa.Troubleshooter.Troubleshooter)e).ShowModal((Form)m);

        internal static object GetSetDefaultFormatText() =>
            AlnoZa.YouTubeResources.Strings.SetDefaultFormat;
        internal static void AddDropDownItemClickedHandler(object e
                                                           , object m) =>
            ((ToolStripDropDownItem)e).DropDownItemClicked += (ToolStripItemClickedEventHandler)m;
        internal static void AddDropDownOpeningHandler(object e
                                                       , object m) =>
            ((ToolStripDropDownItem)e).DropDownOpening += (EventHandler)m;
        internal static object GetShowAllFormatsText() =>
            AlnoZa.YouTubeResources.Strings
               .ShowAllFormatsForThisVideo;
        internal static object GetClickedItem(object e) =>
            ((ToolStripItemClickedEventArgs)e).ClickedItem;

        /// <summary>
        /// Returns -1 when the item is not in the collection.
        /// </summary>
        internal static int FindToolStripItemIndex(object e, object m) => ((ToolStripItemCollection)e).IndexOf((ToolStripItem)m);
        internal static void SavePopularList(object e) => ((DownloadCore.DownloadQueueStore)e).SavePopularList();
        internal static object GetDragData(object e) => ((DragEventArgs)e).Data;
        /// <summary>
        /// Returns null when the drag data has no entry in the requested format.
        /// </summary>
        internal static object GetDragDataByFormat(object e, object m) => ((IDataObject)e).GetData((string)m);

        /// <summary>
        /// DragDrop is raised only if an effect other than None is set here during DragEnter or
        /// DragOver.
        /// </summary>
        internal static void SetDragEffect(object e, DragDropEffects m) => ((DragEventArgs)e).Effect = m;
        /// <summary>
        /// The three ad helpers return a link object from AdsHelper.
        /// </summary>
        internal static AlnoZa.Utils.AdsHelper.CommonAdsUrl GetFallbackAdsUrl() =>
            AlnoZa.Utils.AdsHelper.getRandomLinkFromWhiteList();
        internal static AlnoZa.Utils.AdsHelper.CommonAdsUrl GetAdsUrl() =>
            AlnoZa.Utils.AdsHelper.getRandomBannerLink();
        internal static AlnoZa.Utils.AdsHelper.CommonAdsUrl GetRetryAdsUrl() =>
            AlnoZa.Utils.AdsHelper.getRandomDvsLink();
        internal static MouseButtons GetMouseButton(object e) => ((MouseEventArgs)e).Button;
        internal static void ShowControl(object e) => ((Control)e).Show();
        internal static void SetControlWidth(object e, int m) => ((Control)e).Width = m;
        internal static void SetControlAnchor(object e, AnchorStyles m) => ((Control)e).Anchor = m;
        internal static AnchorStyles GetControlAnchor(object e) => ((Control)e).Anchor;
        internal static object GetNewVersionAvailableMessage() =>
            AlnoZa.Resources.CommonData.ANewVersionIsAvailable;
        internal static object GetDownloadItNowText() =>
            AlnoZa.Resources.CommonData.DownloadItNow;
        internal static object GetVersionUpToDateText() =>
            AlnoZa.Resources.CommonData.VersionIsUpToDate;
        internal static object GetUpdateCheckFailedMessage() =>
            AlnoZa.Resources.CommonData.UpdateCheckFailed;
        internal static object OpenRegistrySubKeyDefault(object e, object m) => ((Microsoft.Win32.RegistryKey)e).OpenSubKey((string)m);
        internal static void CloseRegistryKey(object e) => ((Microsoft.Win32.RegistryKey)e).Close();
        internal static object GetNewVersionFoundMessage() =>
            AlnoZa.Resources.CommonData.ThereIsNewVersion;
        /// <summary>
        /// Layout stays suspended until ResumeLayout is called on the same control.
        /// </summary>
        internal static void SuspendChildLayout(object e) => ((Control)e).SuspendLayout();
        internal static void BeginComponentInit(object e) => ((System.ComponentModel.ISupportInitialize)e).BeginInit();
        internal static void SuspendContainerLayout(object e) => ((Control)e).SuspendLayout();
        /// <summary>
        /// Adds the items in array order after any existing items.
        /// </summary>
        internal static void AddToolStripItemRange(object e, object m) =>
            ((ToolStripItemCollection)e).AddRange((ToolStripItem[])m);
        /// <summary>
        /// Sets properties of m from resources keyed by the name o, such as "name.Text".
        /// </summary>
        internal static void ApplyComponentResources(object e
                                                     , object m
                                                     , object o) =>
            ((System.ComponentModel.ComponentResourceManager)e).ApplyResources(m, (string)o);
        internal static void AddDropDownOpeningCancelHandler(object e, object m) =>
            ((ToolStripDropDown)e).Opening += (System.ComponentModel.CancelEventHandler)m;
        internal static void AddDropDownOpenedHandler2(object e, object m) =>
            ((ToolStripDropDown)e).Opened += (EventHandler)m;
        internal static void SetFileDialogDefaultExt(object e, object m) =>
            ((FileDialog)e).DefaultExt = (string)m;

        /// <summary>
        /// Also derives the other delays, for example 500 sets AutoPopDelay 5000, InitialDelay 500
        /// and ReshowDelay 100.
        /// </summary>
        internal static void SetToolTipAutomaticDelay(object e, int m) => ((ToolTip)e).AutomaticDelay = m;
        internal static void SetToolTipBalloon(object e, bool m) => ((ToolTip)e).IsBalloon = m;
        internal static void AddDropDownClosingHandler(object e, object m) => ((ToolStripDropDown)e).Closing += (ToolStripDropDownClosingEventHandler)m;
        internal static void SetGridColumnName(object e, object m) => ((DataGridViewColumn)e).Name = (string)m;
        /// <summary>
        /// DataGridViewBand covers both columns and rows, so the same wrapper serves either.
        /// </summary>
        internal static void SetBandReadOnly(object e, bool m) => ((DataGridViewBand)e).ReadOnly = m;
        internal static void SetCellStylePadding(object e, Padding m) => ((DataGridViewCellStyle)e).Padding = m;
        internal static void SetBandDefaultCellStyle(object e, object m) => ((DataGridViewBand)e).DefaultCellStyle = (DataGridViewCellStyle)m;
        internal static void SetBandResizable(object e, DataGridViewTriState m) => ((DataGridViewBand)e).Resizable = m;
        internal static System.Drawing.Color GetControlDarkColor() =>
            System.Drawing.SystemColors
               .ControlDark;
        internal static void SetControlBackColor(object e
                                                 , System.Drawing.Color m) =>
            ((Control)e).BackColor = m;
        internal static object GetHandCursor() =>
            System.Windows.Forms.Cursors
               .Hand;
        internal static void AddControlClickHandler(object e
                                                    , object m) =>
            ((Control)e).Click += (EventHandler)m;
        internal static void SetControlAllowDrop(object e, bool m) =>
            ((Control)e).AllowDrop = m;
        internal static object GetChildControls(object e) =>
            ((Control)e).Controls;
        internal static void AddToControlCollection(object e, object m) =>
            ((Control.ControlCollection)e).Add((Control)m);
        internal static void AddDragDropHandler(object e
                                                       , object m) =>
            ((Control)e).DragDrop += (DragEventHandler)m;
        internal static void AddDragEnterHandler(object e
                                                        , object m) =>
            ((Control)e).DragEnter += (DragEventHandler)m;
        /// <summary>
        /// Alpha is fixed at 255, and each component must lie in 0 to 255 or ArgumentException is
        /// thrown; for example 0, 102, 204 gives an opaque blue.
        /// </summary>
        internal static System.Drawing.Color ColorFromRgb(int e
                                                           , int m
                                                           , int o) =>
            System.Drawing.Color.FromArgb(e, m, o);
        internal static void SetActiveLinkColor(object e
                                                , System.Drawing.Color m) =>
            ((LinkLabel)e).ActiveLinkColor = m;
        internal static void SetLinkColor(object e
                                          , System.Drawing.Color m) =>
            ((LinkLabel)e).LinkColor = m;
        internal static void AddLinkClickedHandler(object e
                                                   , object m) =>
            ((LinkLabel)e).LinkClicked += (LinkLabelLinkClickedEventHandler)m;
        internal static System.Drawing.Color GetControlTextColor() =>
            System.Drawing.SystemColors
               .ControlText;
        internal static void SetControlForeColor(object e
                                                 , System.Drawing.Color m) =>
            ((Control)e).ForeColor = m;
        internal static System.Drawing.Color GetControlLightColor() =>
            System.Drawing.SystemColors
               .ControlLight;
        internal static System.Drawing.Color GetTransparentColor() =>
            System.Drawing.Color.Transparent;
        internal static System.Drawing.Color GetHotTrackColor() => System.Drawing.SystemColors.HotTrack;
        /// <summary>
        /// When true the button paints its back color from the current visual style rather than
        /// BackColor.
        /// </summary>
        internal static void SetUseVisualStyleBackColor(object e, bool m) => ((ButtonBase)e).UseVisualStyleBackColor = m;
        internal static System.Drawing.Color GetWhiteColor() =>
            System.Drawing.Color.White;
        /// <summary>
        /// ToolStrip's BackColor is drawn by its renderer, so the effect depends on the renderer in
        /// use.
        /// </summary>
        internal static void SetToolStripBackColor(object e
                                                   , System.Drawing.Color m) =>
            ((ToolStrip)e).BackColor = m;
    }
}
