using System;
using System.Text;

namespace AlnoZa.Utils
{
    /// <summary>
    /// Scrambles the passwords kept in the settings, keyed by the setting's name, so that they
    /// are not stored as plain text. This hides them from a glance; it is not encryption.
    /// </summary>
    public static partial class ecdc
    {
        /// <summary>
        /// encode: the text's UTF-8 bytes, each mixed (XOR) with the key's bytes in turn, as
        /// Base64. Otherwise the reverse; a value that is not Base64 gives null.
        /// </summary>
        public static string make(string text, string key, bool encode)
        {
            if (string.IsNullOrEmpty(text))
            {
                return text;
            }
            byte[] keyBytes = Encoding.UTF8.GetBytes(key ?? "");
            byte[] data;
            if (encode)
            {
                data = Encoding.UTF8.GetBytes(text);
            }
            else
            {
                try
                {
                    data = Convert.FromBase64String(text);
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            for (int i = 0; i < data.Length && keyBytes.Length > 0; i++)
            {
                data[i] ^= keyBytes[i % keyBytes.Length];
            }
            return encode ? Convert.ToBase64String(data) : Encoding.UTF8.GetString(data);
        }
    }
}
