/*
 * Supplies fixed English texts as internal static read-only properties. Each getter returns a
 * string literal every time, with no resource lookup and no culture check. These texts therefore
 * stay in English whichever language the rest of the interface is localized to, and changing a
 * wording means editing its literal here.
 */
namespace FreeAllDownload
{
    /// <summary>
    /// The program's own texts (English) for the exit confirmation and the "report a problem"
    /// box (Main.ExitAndReport).
    /// </summary>
    internal static class Resource
    {
        internal static string unDigeoConfirm { get { return "Confirm"; } }
        internal static string unDigeoConfirmText { get { return "Not all items are downloaded. Do you want to stop the downloads and exit?"; } }
        internal static string unDigeoInqSavePath { get { return "Unfinished files in the output folder will be deleted."; } }

        internal static string unReportTitle { get { return "Report a problem"; } }
        internal static string unReport { get { return "Open the page of the selected items in the browser"; } }
        internal static string unReportQuestion { get { return "Ask the support team a question"; } }
        internal static string unReportError { get { return "Send the error details to the support team"; } }
        internal static string unReportActivity { get { return "Send a report of the program's activity"; } }
        internal static string unReportProxyInfo { get { return "If your network is behind a proxy, check the proxy settings"; } }
    }
}
