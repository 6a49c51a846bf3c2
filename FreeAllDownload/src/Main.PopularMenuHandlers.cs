/*
 * Menu click handlers for the main form, with all work handed to helpers on the rest of the
 * partial class. The history handler stops processing, gathers the collected and loaded items into
 * one list and shows them in the history form. Most other handlers pass one string from the string
 * table to LoadUrlList, sometimes followed by a date string from YouTubeHelper. Two handlers build
 * a site URL from the current UI culture and open it in the browser, logging an error if that
 * fails. The troubleshooter handler opens a modal dialog whose proxy-save event writes and applies
 * the proxy settings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using AlnoZa.AppFx;
using AlnoZa.Utils;
using AlnoZa.SubscriptionMgr2;
using AlnoZa.Controls;
using AlnoZa.DialogForms;
using AlnoZa.Troubleshooter;
using AlnoZa.AppFxApi;
using DownloadCore;
namespace FreeAllDownload {
    public partial class Main : DvsMain {
        /// <summary>
        /// Builds a new list: collected items first, then the items loaded on connectionInfo, with
        /// no removal of duplicates, so an item held in both appears twice. The form gets this
        /// separate list, so later adds or removes on either source do not change what it was
        /// given.
        /// </summary>
        void OnShowHistoryClick (object e, EventArgs m) {
            // Processing on connectionInfo is stopped before LoadedItems is read below.
            StopProcessing (connectionInfo);
            IList<DliItem> items = new List<DliItem> ();
            foreach (DliItem x in collectedItems) {
                items.Add (x);
            }
            // Loaded items always follow the collected items, so the form receives them in that
            // order.
            foreach (DliItem y in connectionInfo.LoadedItems) {
                items.Add (y);
            }
            // GetHistoryForm is called separately here and on the next line. The closing
            // handler is attached before ShowHistory, so a close that happens during display still
            // reaches OnHistoryFormClosing.
            GetHistoryForm ().FormClosing += this.OnHistoryFormClosing;
            GetHistoryForm ().ShowHistory (items, GetProvider ());
        }
        /// <summary>
        /// These three handlers pass true as the fourth flag to LoadUrlList. The link and
        /// numbered-entry handlers further down load the same kind of list with every flag false.
        /// </summary>
        void OnOpenPageOneListClick (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (22090), false, false, true, false, false);
        }
        /// <summary>
        /// The URL is the table string followed directly by the WeeklyTop date string, with no
        /// separator added here.
        /// </summary>
        void OnOpenWeeklyTopListClick (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (22176) + YouTubeHelper.GetYouTubeTopListsDateString (YouTubeHelper.YoutubeTopListType.WeeklyTop), false, false, true, false, false);
        }
        /// <summary>
        /// Same as the weekly handler, but the date string is built for the Billboard20 list type.
        /// </summary>
        void OnOpenBillboardTopListClick (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (22264) + YouTubeHelper.GetYouTubeTopListsDateString (YouTubeHelper.YoutubeTopListType.Billboard20), false, false, true, false, false);
        }
        /// <summary>
        /// The event handler is attached before ShowDialog. Proxy settings saved while the modal
        /// dialog is open, with this form as owner, are applied at once rather than after it
        /// closes.
        /// </summary>
        void OnTroubleshootClick (object e, EventArgs m) {
            Troubleshooter troubleshooter = new Troubleshooter (GetProvider (), Log);
            troubleshooter.ProxySettingsSaved += ApplyProxySettings;
            troubleshooter.ShowDialog (this);
        }
        /// <summary>
        /// Writes the settings to the registry first, then calls UpdateProxySettings, in that fixed
        /// order.
        /// </summary>
        void ApplyProxySettings () {
            WriteProxySettingsToRegistry ();
            UpdateProxySettings ();
        }
        /// <summary>
        /// Starts from the current UI culture name, such as "en-US". If it equals any of three
        /// table strings, it is replaced by a fourth. The name is put into the site template, a
        /// table-string ending is appended if missing so it is not doubled, and then the page path
        /// is appended.
        /// </summary>
        void OnOpenLinkInBrowserClick (object e, EventArgs m) {
            string lang = System.Threading.Thread.CurrentThread.CurrentUICulture.Name, u = null;
            if (lang == StringTable.GetString (22346) || lang == StringTable.GetString (22360) || lang == StringTable.GetString (22374)) {
                lang = StringTable.GetString (22388);
            }
            u = LocaleUtils.FormatDvsStringWithCultureName (DvsUrls.CompanyWwwRootUrlLangTemplate, lang, false, 0);
            if (!u.EndsWith (StringTable.GetString (22402))) {
                u = u + StringTable.GetString (22408);
            }
            string url = u + StringTable.GetString (22414);

            // A nonzero result from OpenUrlInBrowser means failure. It is only logged with the
            // full URL; no exception is thrown and the user sees no message.
            if (NetUtils.OpenUrlInBrowser (url) != 0) {
                Log.Error (StringTable.GetString (22432) + url + StringTable.GetString (22474));
            }
        }
        /// <summary>
        /// Same steps as OnOpenLinkInBrowserClick, but every string comes from different table
        /// entries. A change to the URL logic has to be made in both handlers.
        /// </summary>
        void OnOpenSupportLinkClick (object e, EventArgs m) {
            string lang = System.Threading.Thread.CurrentThread.CurrentUICulture.Name, u = null;
            if (lang == StringTable.GetString (22502) || lang == StringTable.GetString (22516) || lang == StringTable.GetString (22530)) {
                lang = StringTable.GetString (22544);
            }
            u = LocaleUtils.FormatDvsStringWithCultureName (DvsUrls.CompanyWwwRootUrlLangTemplate, lang, false, 0);
            if (!u.EndsWith (StringTable.GetString (22558))) {
                u = u + StringTable.GetString (22564);
            }
            string url = u + StringTable.GetString (22570);

            if (NetUtils.OpenUrlInBrowser (url) != 0) {
                Log.Error (StringTable.GetString (22646) + url + StringTable.GetString (22688));
            }
        }
        /// <summary>
        /// Acts only on the first selected item and ignores any others, so at least one item must
        /// be selected when this runs.
        /// </summary>
        void OnEditTitleClick (object e, EventArgs m) {
            downloadList.SelectedItems [0].EditTitle ();
        }
        /// <summary>
        /// Loads the same kind of list as OnOpenPageOneListClick, but with the fourth flag false.
        /// </summary>
        void OnOpenPageOneClick (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (22716), false, false, false, false, false);
        }
        /// <summary>
        /// Table string plus the WeeklyTop date string, as in OnOpenWeeklyTopListClick, but with
        /// every flag false.
        /// </summary>
        void OnOpenWeeklyTopListLinkClick (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (22802) + YouTubeHelper.GetYouTubeTopListsDateString (YouTubeHelper.YoutubeTopListType.WeeklyTop), false, false, false, false, false);
        }
        /// <summary>
        /// Table string plus the Billboard20 date string, with every flag false.
        /// </summary>
        void OnOpenBillboardTopListLinkClick (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (22890) + YouTubeHelper.GetYouTubeTopListsDateString (YouTubeHelper.YoutubeTopListType.Billboard20), false, false, false, false, false);
        }
        /// <summary>
        /// Each numbered entry handler from here on passes a single table string and five false
        /// flags. The handlers differ only in the table id they use.
        /// </summary>
        void OnOpenMenuEntry01Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (22972), false, false, false, false, false);
        }
        void OnOpenMenuEntry02Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23034), false, false, false, false, false);
        }
        void OnOpenMenuEntry03Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23140), false, false, false, false, false);
        }
        void OnOpenMenuEntry04Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23234), false, false, false, false, false);
        }
        void OnOpenMenuEntry05Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23316), false, false, false, false, false);
        }
        void OnOpenMenuEntry06Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23412), false, false, false, false, false);
        }
        void OnOpenMenuEntry07Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23518), false, false, false, false, false);
        }
        void OnOpenMenuEntry08Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23612), false, false, false, false, false);
        }
        void OnOpenMenuEntry09Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23708), false, false, false, false, false);
        }
        /// <summary>
        /// Entries with two-digit numbers keep the same shape; only the table id changes.
        /// </summary>
        void OnOpenMenuEntry10Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23816), false, false, false, false, false);
        }
        void OnOpenMenuEntry11Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (23914), false, false, false, false, false);
        }
        void OnOpenMenuEntry12Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24008), false, false, false, false, false);
        }
        void OnOpenMenuEntry13Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24106), false, false, false, false, false);
        }
        void OnOpenMenuEntry14Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24194), false, false, false, false, false);
        }
        void OnOpenMenuEntry15Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24292), false, false, false, false, false);
        }
        void OnOpenMenuEntry16Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24400), false, false, false, false, false);
        }
        void OnOpenMenuEntry17Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24490), false, false, false, false, false);
        }
        void OnOpenMenuEntry18Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24572), false, false, false, false, false);
        }
        void OnOpenMenuEntry19Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24664), false, false, false, false, false);
        }
        /// <summary>
        /// As with the other entries, nothing here checks the loaded string before it is passed to
        /// LoadUrlList.
        /// </summary>
        void OnOpenMenuEntry20Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24754), false, false, false, false, false);
        }
        void OnOpenMenuEntry21Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24848), false, false, false, false, false);
        }
        void OnOpenMenuEntry22Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (24952), false, false, false, false, false);
        }
        void OnOpenMenuEntry23Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (25098), false, false, false, false, false);
        }
        void OnOpenMenuEntry24Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (25146), false, false, false, false, false);
        }
        void OnOpenMenuEntry25Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (25206), false, false, false, false, false);
        }
        void OnOpenMenuEntry26Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (25268), false, false, false, false, false);
        }
        void OnOpenMenuEntry27Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (25326), false, false, false, false, false);
        }
        void OnOpenMenuEntry28Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (25388), false, false, false, false, false);
        }
        /// <summary>
        /// This last numbered entry, like the others, takes no date suffix and sets no flags.
        /// </summary>
        void OnOpenMenuEntry29Click (object e, EventArgs m) {
            LoadUrlList (StringTable.GetString (25450), false, false, false, false, false);
        }
    }
}
