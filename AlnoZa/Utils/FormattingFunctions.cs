using System;
using System.Globalization;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>Parsing and formatting of the small values kept in the settings.</summary>
    public static partial class FormattingFunctions
    {
        /// <summary>True for "true", "yes", "on" or a nonzero number (any case, blanks ignored).</summary>
        public static bool IsTrueValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            string v = value.Trim();
            int number;
            if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number != 0;
            }
            return v.Equals("true", StringComparison.OrdinalIgnoreCase)
                || v.Equals("yes", StringComparison.OrdinalIgnoreCase)
                || v.Equals("on", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads a stored size or position: "WxH", "X,Y" or "WxH/H2", where the part after '/' is
        /// the height and wins over the one before it ("0x0/600" gives 0 and 600). A part that is
        /// not a number leaves its value as it was.
        /// </summary>
        public static void ParseSizeString(string value, ref int width, ref int height)
        {
            if (string.IsNullOrEmpty(value))
            {
                return;
            }
            string[] halves = value.Split('/');
            string[] parts = halves[0].Split(new char[] { 'x', 'X', ',' });
            int number;
            if (int.TryParse(parts[0].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                width = number;
            }
            if (parts.Length > 1 && int.TryParse(parts[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                height = number;
            }
            if (halves.Length > 1 && int.TryParse(halves[1].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                height = number;
            }
        }

        /// <summary>Writes the German umlauts and sharp s as two plain letters (ä → ae, ß → ss).</summary>
        public static string ReplaceUmlauts(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            StringBuilder sb = new StringBuilder(text.Length + 8);
            foreach (char c in text)
            {
                switch (c)
                {
                    case 'ä': sb.Append("ae"); break;
                    case 'ö': sb.Append("oe"); break;
                    case 'ü': sb.Append("ue"); break;
                    case 'Ä': sb.Append("Ae"); break;
                    case 'Ö': sb.Append("Oe"); break;
                    case 'Ü': sb.Append("Ue"); break;
                    case 'ß': sb.Append("ss"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>The number the text holds, or defaultValue when it holds none.</summary>
        public static int StrToIntDef(string text, int defaultValue)
        {
            int number;
            if (text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            return defaultValue;
        }

        /// <summary>True when the text is a host name or an IP address a proxy can have.</summary>
        public static bool IsProxyNameValid(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }
            return Uri.CheckHostName(name.Trim()) != UriHostNameType.Unknown;
        }
    }
}
