using System.Text;

namespace AlnoZa.Utils
{
    public static partial class Functions
    {
        /// <summary>
        /// Text from the download engine as a .NET string. The managed engine (dlhpr) already
        /// hands back plain .NET strings, so the text is returned as it is.
        /// </summary>
        public static string Utf8ToUnicode(string text)
        {
            return text;
        }

        /// <summary>A path or text as the UTF-8 bytes that the download engine (dlhpr) reads back.</summary>
        public static byte[] UnicodeToByteArray(string text)
        {
            return Encoding.UTF8.GetBytes(text ?? "");
        }
    }
}
