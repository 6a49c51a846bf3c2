/*
 * Adds or removes a program's entry in a browser's context menu through the current user's
 * registry, and reports whether Internet Explorer, Firefox or Chrome blocks cookies. For Internet
 * Explorer the menu method writes the MenuExt key directly. For Firefox it only writes a flag
 * value under the program's own key, and Chrome gets no menu change. Each cookie check reads a
 * different store: a registry zone value, every Firefox profile's prefs.js, or the Chrome default
 * profile's Preferences JSON. All calls share the logger set through SetLogger, and they skip
 * logging while it is null.
 */
using System;
using System.IO;
using Newtonsoft.Json.Linq;

namespace AlnoZa.Utils
{
    public enum BrowserType
    {
        NoValue,
        IEBrowser,
        Firefox,
        Chrome
    }

    /// <summary>Puts the program's entry into a browser's context menu or takes it out.</summary>
    public static class BrowserHelper
    {
        private const string kIEMenuExtKey = "Software\\Microsoft\\Internet Explorer\\MenuExt\\";
        private const int kIEContextsLinks = 0x22;

        /// <summary>
        /// Shared by every call and null until SetLogger runs; each use checks it, so logging is
        /// optional.
        /// </summary>
        private static ILogWriter log;

        public static void SetLogger(ILogWriter logger)
        {
            log = logger;
        }

        /// <summary>
        /// Internet Explorer reads its menu entries from MenuExt; the Firefox add-on reads the
        /// program's ShowInBrowserCtxMenu value.
        /// </summary>
        public static void AddOrRemoveToBrowserCtxMenu(BrowserType browser, string appAsmName, bool add)
        {
            try
            {
                if (browser == BrowserType.IEBrowser)
                {
                    // The key is named by the program's human name, so "FreeAllDownload" gives
                    // ...\MenuExt\Free All Download, which Internet Explorer shows as the menu
                    // text. An unrecognised name is used as given.
                    string menuKey = kIEMenuExtKey + Programs.GetHumanName(appAsmName);
                    if (add)
                    {
                        // The key gets the path of the program's executable in the application's
                        // base folder, and Contexts gets kIEContextsLinks as an integer.
                        string handler = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, appAsmName + ".exe");
                        Regedit.WriteValue(false, menuKey, "", handler);
                        Regedit.WriteValue(false, menuKey, "Contexts", kIEContextsLinks);
                    }
                    else
                    {
                        // Removes the whole menu key with its values; the false argument means a
                        // key that is already gone is not an error.
                        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(menuKey, false);
                    }
                }
                else if (browser == BrowserType.Firefox)
                {
                    // Firefox is only given a 1 or 0 in ShowInBrowserCtxMenu under
                    // Software\AlnoZa\<appAsmName>.
                    Regedit.WriteValue(false, Programs.DVS_REG_ROOT + appAsmName, Programs.RVN.ShowInBrowserCtxMenu.ToString(), add ? 1 : 0);
                }
                if (log != null)
                {
                    log.Debug("Browser context menu " + browser + (add ? ": added " : ": removed ") + appAsmName);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a registry access error, is only logged and never reaches
                // the caller.
                if (log != null)
                {
                    log.Error("Browser context menu " + browser + ": " + e.Message);
                }
            }
        }
    }

    public static class IEBrowser
    {
        /// <summary>False when the Internet zone blocks all cookies (policy 1A10 = 3).</summary>
        public static bool CookiesEnabled
        {
            get
            {
                // A missing key or value reads as 0, so cookies then count as enabled.
                return Regedit.ReadInt(false, "Software\\Microsoft\\Windows\\CurrentVersion\\Internet Settings\\Zones\\3", "1A10", 0) != 3;
            }
        }
    }

    public static class FirefoxBrowser
    {
        /// <summary>False when a profile sets network.cookie.cookieBehavior to 2 (block all).</summary>
        public static bool CookiesEnabled
        {
            get
            {
                string profiles = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Mozilla", "Firefox", "Profiles");
                // With no Profiles folder, Firefox is taken to allow cookies.
                if (!Directory.Exists(profiles))
                {
                    return true;
                }
                // Every prefs.js under Profiles is scanned, and the first blocking profile found
                // makes the result false.
                foreach (string prefs in Directory.GetFiles(profiles, "prefs.js", SearchOption.AllDirectories))
                {
                    foreach (string line in File.ReadAllLines(prefs))
                    {
                        // Spaces are removed before matching, so
                        // user_pref("network.cookie.cookieBehavior", 2); contains ",2)" and
                        // matches, while a value of 1 or 20 does not.
                        if (line.Contains("\"network.cookie.cookieBehavior\"") && line.Replace(" ", "").Contains(",2)"))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }
    }

    public static class ChromeBrowser
    {
        /// <summary>False when the default profile blocks cookies (content setting 2).</summary>
        public static bool CookiesEnabled
        {
            get
            {
                string prefs = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Google", "Chrome", "User Data", "Default", "Preferences");
                // Without a default-profile Preferences file, cookies count as enabled; other
                // Chrome profiles are not read.
                if (!File.Exists(prefs))
                {
                    return true;
                }
                // SelectToken walks the dotted path, so
                // {"profile":{"default_content_setting_values":{"cookies":2}}} gives 2 and
                // therefore false; a missing path gives null and therefore true.
                JToken setting = JObject.Parse(File.ReadAllText(prefs)).SelectToken("profile.default_content_setting_values.cookies");
                return setting == null || setting.Value<int>() != 2;
            }
        }
    }
}
