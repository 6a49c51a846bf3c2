/*
 * Part of the Main form, which derives from DvsMain, is kept here in three pieces. The first is a
 * set of static helpers that take controls and handlers as plain objects, cast them to WinForms
 * types to set properties or attach events, and return localized troubleshooting text for
 * connection errors. The second, AppVersion, parses a major.minor version string into two integers
 * and compares other versions against them. The third, SettingsStore, is a layout adjuster: Init
 * records the form and the baseline font and positions of its controls, and Adjust later rescales
 * for high DPI and re-centres controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Each helper in this group casts its object arguments to the WinForms type it needs, so a
        /// target of another type throws InvalidCastException at the cast. A handler argument must
        /// already be the exact delegate type the event uses, such as EventHandler or
        /// MouseEventHandler.
        /// </summary>
        internal static void AddDropDownOpenedHandler(object e, object m) => ((ToolStripDropDownItem)e).DropDownOpened += (EventHandler)m;

        internal static void SetCheckOnClick(object e, bool m) => ((ToolStripMenuItem)e).CheckOnClick = m;

        internal static void AddCheckedChangedHandler(object e, object m) => ((ToolStripMenuItem)e).CheckedChanged += (EventHandler)m;

        internal static void SetToolStripForeColor(object e, Color m) => ((ToolStripItem)e).ForeColor = m;

        internal static void SetComboDropDownStyle(object e, ComboBoxStyle m) => ((ComboBox)e).DropDownStyle = m;

        internal static void SetFormattingEnabled(object e, bool m) => ((ListControl)e).FormattingEnabled = m;

        internal static void AddComboDrawItemHandler(object e, object m) => ((ComboBox)e).DrawItem += (DrawItemEventHandler)m;

        internal static void AddComboMeasureItemHandler(object e, object m) => ((ComboBox)e).MeasureItem += (MeasureItemEventHandler)m;

        internal static void AddComboSelectedIndexChangedHandler(object e, object m) => ((ComboBox)e).SelectedIndexChanged += (EventHandler)m;

        /// <summary>
        /// The colour is read from SystemColors on every call and is not cached, so it follows the
        /// system setting in effect at that moment.
        /// </summary>
        internal static Color GetWindowColor() => SystemColors.Window;

        internal static void SetControlContextMenu(object e, object m) => ((Control)e).ContextMenuStrip = (ContextMenuStrip)m;

        internal static void SetTabStop(object e, bool m) => ((Control)e).TabStop = m;

        internal static void AddMouseMoveHandler(object e, object m) => ((Control)e).MouseMove += (MouseEventHandler)m;

        internal static void SetNotifyIconContextMenu(object e, object m) => ((NotifyIcon)e).ContextMenuStrip = (ContextMenuStrip)m;

        internal static void AddNotifyIconMouseClickHandler(object e, object m) => ((NotifyIcon)e).MouseClick += (MouseEventHandler)m;

        internal static void SetPictureBoxTabStop(object e, bool m) => ((PictureBox)e).TabStop = m;

        internal static void SetAutoScaleMode(object e, AutoScaleMode m) => ((ContainerControl)e).AutoScaleMode = m;

        /// <summary>
        /// The live child collection is returned typed as object, so callers must cast it back to
        /// Control.ControlCollection before adding children.
        /// </summary>
        internal static object GetFormControls(object e) => ((Control)e).Controls;

        internal static void SetControlName(object e, object m) => ((Control)e).Name = (string)m;

        internal static void AddActivatedHandler(object e, object m) => ((Form)e).Activated += (EventHandler)m;

        internal static void AddLoadHandler(object e, object m) => ((Form)e).Load += (EventHandler)m;

        internal static void AddShownHandler(object e, object m) => ((Form)e).Shown += (EventHandler)m;

        internal static void AddLocationChangedHandler(object e, object m) => ((Control)e).LocationChanged += (EventHandler)m;

        internal static void AddHelpRequestedHandler(object e, object m) => ((Control)e).HelpRequested += (HelpEventHandler)m;

        internal static void AddResizeHandler(object e, object m) => ((Control)e).Resize += (EventHandler)m;

        /// <summary>
        /// With true, ResumeLayout runs pending layout at once; with false, it only lifts the
        /// suspension, and layout waits for a later PerformLayout.
        /// </summary>
        internal static void ResumeChildLayout(object e, bool m) => ((Control)e).ResumeLayout(m);

        internal static void PerformChildLayout(object e) => ((Control)e).PerformLayout();

        /// <summary>
        /// EndInit closes an earlier BeginInit on the same component, so this call belongs after
        /// that component's properties have been set.
        /// </summary>
        internal static void EndInitialization(object e) => ((ISupportInitialize)e).EndInit();

        internal static void ResumeLayoutDeferred(object e, bool m) => ((Control)e).ResumeLayout(m);

        internal static void PerformControlLayoutDeferred(object e) => ((Control)e).PerformLayout();

        /// <summary>
        /// These getters read the localized resource class, so the text they return depends on the
        /// UI culture current when they are called.
        /// </summary>
        internal static string GetTimeoutHint() => global::AlnoZa.YouTubeResources.Strings.InternetConnectionError;

        internal static string GetConnectionHint() => global::AlnoZa.YouTubeResources.Strings.NetworkConnectionRefused;

        internal static void SetTabIndex(object e, int m) => ((Control)e).TabIndex = m;

        internal static string GetErrorCaption() => global::AlnoZa.YouTubeResources.Strings.Description;

        internal static string GetSuggestionsHeader() => global::AlnoZa.YouTubeResources.Strings.Resolution;

        internal static string GetRetryLinkText() => global::AlnoZa.YouTubeResources.Strings.TryYTDownloaderLite;

        internal static void SetLinkArea(object e, LinkArea m) => ((LinkLabel)e).LinkArea = m;

        internal static string GetRetryDescription() => global::AlnoZa.YouTubeResources.Strings.ToDownloadSingleLink;

        internal static void SetUseCompatibleTextRendering(object e, bool m) => ((LinkLabel)e).UseCompatibleTextRendering = m;

        internal static string GetSiteIntroText() => global::AlnoZa.YouTubeResources.Strings.MakeSureYouCanSuccessfully;

        internal static string GetSiteLinkText() => global::AlnoZa.YouTubeResources.Strings.AccessVideoWithBrowser;

        internal static object GetLinks(object e) => ((LinkLabel)e).Links;

        /// <summary>
        /// LinkCollection.Add marks a range of the label's text as a link, using a start index and
        /// a length. The third argument is stored as the new link's LinkData, and the created Link
        /// is returned as object.
        /// </summary>
        internal static object AddLink(object e, int m, int o, object x) => ((LinkLabel.LinkCollection)e).Add(m, o, x);

        internal static string GetFirewallText() => global::AlnoZa.YouTubeResources.Strings.TemporarilyDisableSoftware;

        internal static string GetProxyIntroText() => global::AlnoZa.YouTubeResources.Strings.IfNetworkBehindProxy;

        internal static string GetProxyLinkText() => global::AlnoZa.YouTubeResources.Strings.ConfigureOurSoftware;

        internal static string GetProxySuffixText() => global::AlnoZa.YouTubeResources.Strings.ToUseProxy;

        internal static string GetSupportLinkText() => global::AlnoZa.YouTubeResources.Strings.ContactSupportTeam;

        internal static string GetSupportSuffixText() => global::AlnoZa.YouTubeResources.Strings.DescribeProblem;

        internal static string GetFooterText() => global::AlnoZa.YouTubeResources.Strings.ContactInternetProvider;

        /// <summary>
        /// Holds a version as two integers, major and minor. Anything the constructor cannot parse
        /// leaves the affected part at 0.
        /// </summary>
        internal class AppVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public AppVersion(string version)
            {
                if (IsTrue())
                {
                    ShowFailure();
                }

                // Splitting happens at the last dot, so every dot before it stays in the left
                // part. A string with no dot leaves both parts at 0.
                var num = LastIndexOfChar(version, '.');
                if (num != -1)
                {
                    // Every occurrence of a lookup-table string is removed from the left part
                    // before it is parsed as the major number.
                    var text = (string)ReplaceText(SubstringRange(version, 0, num),
                        global::StringTable.StringTable.GetHiddenString(44078), "");
                    // An empty left part, as in ".5", skips parsing entirely, so minor also stays
                    // 0 even when the right part is numeric.
                    if (!IsEmptyText(text))
                    {
                        if (!int.TryParse(text, out major))
                        {
                            major = 0;
                        }

                        // Example: "3.12" has its last dot at index 1. The left part "3" gives
                        // major 3, provided the removed string does not occur in it, and the right
                        // part "12" gives minor 12.
                        text = (string)SubstringFrom(version, num + 1);
                        if (!int.TryParse(text, out minor))
                        {
                            minor = 0;
                        }
                    }
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsNewerThanText(string version)
            {
                var num = IndexOfText(version, global::StringTable.StringTable.GetHiddenString(44084));
                if (num == -1)
                {
                    return false;
                }

                // The search starts one character after the first match, so only text to its right
                // is checked.
                if (IndexOfTextFrom(version, global::StringTable.StringTable.GetHiddenString(44090), num + 1) !=
                    -1)
                {
                    return false;
                }

                if (num != TextLength(version) - 1)
                {
                    // The right part starts one character past the match, so the split assumes a
                    // one-character separator.
                    var text = (string)SubstringRange(version, 0, num);
                    var text2 = (string)SubstringFrom(version, num + 1);
                    // ParseNumber uses int.Parse, so a non-numeric part here throws instead of
                    // falling back to 0 as the constructor does.
                    return IsNewerThan(ParseNumber(text), ParseNumber(text2));
                }

                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool IsNewerThan(int versionMajor, int versionMinor)
            {
                return versionMajor > major || (versionMajor == major && versionMinor > minor);
            }

            /// <summary>
            /// Both fields are written only by the constructor and default to 0.
            /// </summary>
            private int minor;

            private int major;

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ShowFailure()
            {
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int LastIndexOfChar(object e, char m)
            {
                return ((string)e).LastIndexOf(m);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object SubstringRange(object e, int m, int o)
            {
                return ((string)e).Substring(m, o);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ReplaceText(object e, object m, object o)
            {
                return ((string)e).Replace((string)m, (string)o);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsEmptyText(object e)
            {
                return string.IsNullOrEmpty((string)e);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object SubstringFrom(object e, int m)
            {
                return ((string)e).Substring(m);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsTrue()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsFalse()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int IndexOfText(object e, object m)
            {
                return ((string)e).IndexOf((string)m);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int IndexOfTextFrom(object e, object m, int o)
            {
                return ((string)e).IndexOf((string)m, o);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int TextLength(object e)
            {
                return ((string)e).Length;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int ParseNumber(object e)
            {
                // Throws FormatException for non-numeric text and OverflowException for values
                // outside the int range.
                return int.Parse((string)e);
            }
        }

        private partial class SettingsStore : LayoutAdjusterBase
        {
            /// <summary>
            /// This is the form passed to Init and cast back to Main by every adjust method, so
            /// Init must run before Adjust.
            /// </summary>
            private object owner;

            private object baseFont;

            private Point originalTopLocation;

            private Point originalBottomLocation;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Init(Form resizeForm = null)
            {
                // The baseline font and positions are captured once here. Later DPI adjustments
                // are computed from them rather than from the current values, so repeated calls do
                // not compound.
                base.Init(resizeForm);
                owner = resizeForm;
                baseFont = GetControlFont(((Main)owner).contentPanel);
                originalTopLocation = GetControlLocation(((Main)owner).presetComboBox);
                originalBottomLocation = GetControlLocation(((Main)owner).cancelButton);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void Adjust(bool onProcess, bool layouting)
            {
                // DPI runs before culture, so centring reads control widths after any font change
                // has been applied.
                AdjustOnDpiChange();
                AdjustOnCultureChange(onProcess);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void AdjustOnCultureChange(bool onProcess)
            {
                // Each control is centred horizontally in contentPanel with left = (panelWidth −
                // controlWidth) / 2, using integer division. For example, a 400-pixel panel and a
                // 75-pixel button give a left of 162.
                SetControlLeft(((Main)owner).aboutButton,
                    (GetControlWidth(((Main)owner).contentPanel) -
                     GetControlWidth(((Main)owner).aboutButton)) / 2);
                SetControlLeft(((Main)owner).aboutLink,
                    (GetControlWidth(((Main)owner).contentPanel) -
                     GetControlWidth(((Main)owner).aboutLink)) / 2);
                SetControlLeft(((Main)owner).copyLinkHintLabel,
                    (GetControlWidth(((Main)owner).contentPanel) -
                     GetControlWidth(((Main)owner).copyLinkHintLabel)) / 2);
                SetControlLeft(((Main)owner).downloadLinkLabel,
                    (GetControlWidth(((Main)owner).contentPanel) -
                     GetControlWidth(((Main)owner).downloadLinkLabel)) / 2);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override void AdjustOnDpiChange()
            {
                // Adjustment happens only above 96 DPI, the standard 100% scale. At 96 or below,
                // the font and position are left as they are.
                if (((Main)owner).dpiX > 96f)
                {
                    // The font is shrunk to 90% of the baseline size while keeping its family and
                    // style, so a 10 pt baseline becomes 9 pt.
                    SetControlFont(((Main)owner).contentPanel,
                        new Font((FontFamily)GetFontFamily(baseFont),
                            0.9f * GetFontSize(baseFont), GetFontStyle(baseFont)));
                    // The combo box moves one pixel up from its original position, not from its
                    // current one, so repeated calls keep it at the same spot.
                    SetControlLocation(((Main)owner).presetComboBox,
                        new Point(originalTopLocation.X, originalTopLocation.Y - 1));
                }

                SetControlText(((Main)owner).contentPanel,
                    GetControlText(((Main)owner).contentPanel));
            }
        }
    }
}
