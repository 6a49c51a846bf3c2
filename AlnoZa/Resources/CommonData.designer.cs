namespace AlnoZa.Resources
{
    public static partial class CommonData
    {
        public static string InternetExplorerHasToBeClosed { get { return "Internet Explorer has to be closed"; } }
    }
}
