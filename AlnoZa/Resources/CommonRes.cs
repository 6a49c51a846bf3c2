namespace AlnoZa.Resources
{
    /// <summary>Status formats shared by the maker's programs (English).</summary>
    public static class CommonRes
    {
        /// <summary>The status of a row while it converts; {0} is the percentage done.</summary>
        public static string ConversionStopFormat { get { return "Converting {0:0}%"; } }
    }
}
