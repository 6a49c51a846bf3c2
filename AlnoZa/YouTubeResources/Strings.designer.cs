namespace AlnoZa.YouTubeResources
{
    public static partial class Strings
    {
        public static string ShowAllFormatsForThisVideo { get { return "Show all formats for this video"; } }
    }
}
