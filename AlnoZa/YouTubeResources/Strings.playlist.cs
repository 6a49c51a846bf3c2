/*
 * Adds a fixed "Show all formats" caption to the shared partial Strings class.
 */
namespace AlnoZa.YouTubeResources
{
    public static partial class Strings
    {
        public static string ShowAllFormats { get { return "Show all formats"; } }
    }
}
