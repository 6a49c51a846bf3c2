namespace AlnoZa.Utils
{
    /// <summary>Network defaults.</summary>
    public static partial class WebDefs
    {
        /// <summary>The proxy port used when none is given.</summary>
        public const int kDefaultProxyPort = 8080;
    }
}
