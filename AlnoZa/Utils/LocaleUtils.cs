using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Culture names and the language part of the maker's web addresses. An address template
    /// holds "{N}" where the language goes; English, the site's default, gives an empty part
    /// unless the caller asks for it.
    /// </summary>
    public static partial class LocaleUtils
    {
        private const string DefaultSiteCulture = "en-US";

        /// <summary>The cultures the site has pages in.</summary>
        public static readonly List<string> CulturesSupportedOnSite = new List<string>
        {
            "en-US", "de-DE", "fr-FR", "es-ES", "it-IT", "pt-BR", "ru-RU", "ja-JP"
        };

        /// <summary>Puts the current UI culture's name into the template's "{argIndex}".</summary>
        public static string FormatDvsStringWithCultureName(string template, bool includeDefault, int argIndex)
        {
            return FormatDvsStringWithCultureName(template, Thread.CurrentThread.CurrentUICulture.Name, includeDefault, argIndex);
        }

        /// <summary>
        /// Puts the site culture for cultureName ("de-DE") into the template's "{argIndex}"; a
        /// culture the site lacks falls back to English, which is left out unless includeDefault.
        /// </summary>
        public static string FormatDvsStringWithCultureName(string template, string cultureName, bool includeDefault, int argIndex)
        {
            string site = GetSiteCulture(cultureName);
            string part = (site == DefaultSiteCulture && !includeDefault) ? "" : site;
            return Insert(template, argIndex, part);
        }

        /// <summary>Puts the current UI culture's language id into the template's "{argIndex}".</summary>
        public static string FormatDvsStringWithCultureID(string template, bool includeDefault, int argIndex, bool withRegion)
        {
            return FormatDvsStringWithCultureID(template, Thread.CurrentThread.CurrentUICulture.Name, includeDefault, argIndex, withRegion);
        }

        /// <summary>
        /// Like FormatDvsStringWithCultureName, but puts the site's language id: the lower-case
        /// language ("de"), or language and region ("de-de") when withRegion.
        /// </summary>
        public static string FormatDvsStringWithCultureID(string template, string cultureName, bool includeDefault, int argIndex, bool withRegion)
        {
            string site = GetSiteCulture(cultureName);
            string part = "";
            if (site != DefaultSiteCulture || includeDefault)
            {
                part = withRegion ? site.ToLowerInvariant() : site.Substring(0, site.IndexOf('-')).ToLowerInvariant();
            }
            return Insert(template, argIndex, part);
        }

        /// <summary>The language's own name without the country: "de-DE" gives "Deutsch".</summary>
        public static string GetLanguageNameNoCountry(string cultureName)
        {
            CultureInfo culture = new CultureInfo(cultureName);
            if (!culture.IsNeutralCulture)
            {
                culture = culture.Parent;
            }
            string name = culture.NativeName;
            if (name.Length == 0)
            {
                return cultureName;
            }
            return culture.TextInfo.ToUpper(name[0]) + name.Substring(1);
        }

        /// <summary>The culture name as Qt writes it: "pt-BR" gives "pt_BR".</summary>
        public static string csharpLangToQtLang(string cultureName)
        {
            return string.IsNullOrEmpty(cultureName) ? "en" : cultureName.Replace('-', '_');
        }

        /// <summary>
        /// The site culture for a culture name: the same name when the site has it, else the
        /// site culture of the same language, else English.
        /// </summary>
        private static string GetSiteCulture(string cultureName)
        {
            if (string.IsNullOrEmpty(cultureName))
            {
                return DefaultSiteCulture;
            }
            foreach (string site in CulturesSupportedOnSite)
            {
                if (string.Equals(site, cultureName, StringComparison.OrdinalIgnoreCase))
                {
                    return site;
                }
            }
            int dash = cultureName.IndexOf('-');
            string language = dash < 0 ? cultureName : cultureName.Substring(0, dash);
            foreach (string site in CulturesSupportedOnSite)
            {
                if (site.StartsWith(language + "-", StringComparison.OrdinalIgnoreCase))
                {
                    return site;
                }
            }
            return DefaultSiteCulture;
        }

        private static string Insert(string template, int argIndex, string part)
        {
            return template.Replace("{" + argIndex.ToString(CultureInfo.InvariantCulture) + "}", part);
        }
    }
}
