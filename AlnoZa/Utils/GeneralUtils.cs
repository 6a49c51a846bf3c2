namespace AlnoZa.Utils
{
    /// <summary>String helpers.</summary>
    public static partial class GeneralUtils
    {
        /// <summary>
        /// The file name in a path or address without its extension: the query ("?...") and
        /// fragment ("#...") are dropped, then everything up to the last '/' or '\', then the
        /// last '.' and what follows it.
        /// </summary>
        public static string GetFileNameWithoutExtension(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return path;
            }
            string name = path;
            int cut = name.IndexOfAny(new char[] { '?', '#' });
            if (cut >= 0)
            {
                name = name.Substring(0, cut);
            }
            name = name.Substring(name.LastIndexOfAny(new char[] { '/', '\\' }) + 1);
            int dot = name.LastIndexOf('.');
            return dot > 0 ? name.Substring(0, dot) : name;
        }
    }
}
