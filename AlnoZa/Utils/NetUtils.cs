using System;
using System.ComponentModel;
using System.Diagnostics;
using AlnoZa.AppFx;

namespace AlnoZa.Utils
{
    public static class NetUtils
    {
        /// <summary>The stored UseProxy setting: the index of the options form's proxy list.</summary>
        public enum ProxyConfiguration
        {
            NoProxy = 0,
            SystemProxy = 1,
            ManualProxy = 2
        }

        /// <summary>
        /// Opens the address in the default browser; 0 when it was handed over, else an error code.
        /// Only pages on this machine (where DvsUrls' service root points) are handed over: an
        /// address elsewhere is refused and logged, so nothing outside is opened.
        /// </summary>
        public static int OpenUrlInBrowser(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                return -1;
            }
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !(uri.IsLoopback || uri.IsFile))
            {
                Logger.GetLogger("NetUtils").Info("Not opened, not on this machine: " + url);
                return -1;
            }
            try
            {
                ProcessStartInfo psi = new ProcessStartInfo(url);
                psi.UseShellExecute = true;
                Process.Start(psi);
                return 0;
            }
            catch (Win32Exception e)
            {
                return e.NativeErrorCode != 0 ? e.NativeErrorCode : -1;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>Opens the store page in the user's language; 0 when it was handed over.</summary>
        public static int OpenStoreUrl()
        {
            return OpenUrlInBrowser(LocaleUtils.FormatDvsStringWithCultureID(DvsUrls.StoreUrl, false, 0, false));
        }

        /// <summary>The proxy's address with its port, e.g. "10.0.0.1" and "3128" give "http://10.0.0.1:3128".</summary>
        public static string MakeFullAdress(string address, string port)
        {
            string full = address.Contains("://") ? address : DvsUrls.kHttpPrefix + address;
            return string.IsNullOrEmpty(port) ? full : full.TrimEnd('/') + ":" + port;
        }
    }
}
