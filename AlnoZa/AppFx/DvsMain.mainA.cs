using System;

namespace AlnoZa.AppFx
{
    public partial class DvsMain
    {
        /// <summary>Whether the URL names a local file (file://), which the program does not download.</summary>
        protected bool isUrlFileUrl(string url)
        {
            return !string.IsNullOrEmpty(url) && url.TrimStart().StartsWith("file:", StringComparison.OrdinalIgnoreCase);
        }
    }
}
