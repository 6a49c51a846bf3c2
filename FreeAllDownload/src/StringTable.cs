namespace FreeAllDownload
{
    /// <summary>
    /// Inside this namespace both call shapes of the hidden-string look-up, StringTable.Get(N) and
    /// StringTable.StringTable.GetString(N), reach the same table.
    /// </summary>
    internal class StringTable : global::StringTable.StringTableScope
    {
        public static string Get(int id)
        {
            return global::StringTable.StringTable.Get(id);
        }

        public static string GetString(int id)
        {
            return global::StringTable.StringTable.GetString(id);
        }

        public static string GetHiddenString(int id)
        {
            return global::StringTable.StringTable.GetHiddenString(id);
        }
    }
}
