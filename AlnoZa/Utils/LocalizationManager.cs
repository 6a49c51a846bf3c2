using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>The languages the program has texts in.</summary>
    public static partial class LocalizationManager
    {
        /// <summary>The culture of the texts built into the program.</summary>
        public const string DefaultLanguage = "en";

        /// <summary>
        /// The default language first, then every culture that has a folder of translated
        /// resources ("de\*.resources.dll") in folder; null means the program's folder.
        /// </summary>
        public static IEnumerable<string> GetAvailableLanguages(string folder)
        {
            if (folder == null)
            {
                folder = AppDomain.CurrentDomain.BaseDirectory;
            }
            List<string> languages = new List<string>();
            languages.Add(DefaultLanguage);
            if (!Directory.Exists(folder))
            {
                return languages;
            }
            foreach (string dir in Directory.GetDirectories(folder))
            {
                string name = Path.GetFileName(dir);
                if (Directory.GetFiles(dir, "*.resources.dll").Length == 0 || languages.Contains(name))
                {
                    continue;
                }
                try
                {
                    languages.Add(CultureInfo.GetCultureInfo(name).Name);
                }
                catch (CultureNotFoundException)
                {
                    // A folder that is not named after a culture holds no translation.
                }
            }
            return languages;
        }
    }
}
