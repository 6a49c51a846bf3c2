using System;
using System.IO;

using AlnoZa.AppFx;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        // Texts and values of LoadUrlList (Main.UrlInput).
        /// <summary>The optionsShow3DFormats engine setting: on.</summary>
        private const string Message0Locale = "1";
        /// <summary>The optionsShow3DFormats engine setting: off.</summary>
        private const string Message1Locale = "0";
        /// <summary>Appended to a file URL that the warning shows cut short.</summary>
        private const string FileUrlsEscapingLocale = "...";
        /// <summary>Reported when the engine cannot normalise a pasted URL.</summary>
        private const string Url2Locale = "URL normalization failed";
        /// <summary>Reported when the engine rejects a pasted URL.</summary>
        private const string YourLinkIsNotCorrectLocale = "Your link is not correct";

        /// <summary>
        /// Whether two folder paths name the same folder: compared as full paths, without a
        /// trailing separator and regardless of case.
        /// </summary>
        private static bool IsSamePath(string first, string second)
        {
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
                return false;
            try
            {
                first = Path.GetFullPath(first);
                second = Path.GetFullPath(second);
            }
            catch (Exception)
            {
                // A path that cannot be resolved is compared as written.
            }
            char[] separators = { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar };
            return string.Equals(first.TrimEnd(separators), second.TrimEnd(separators), StringComparison.OrdinalIgnoreCase);
        }
    }
}
