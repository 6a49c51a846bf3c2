namespace StringTable
{
    /// <summary>
    /// Stand-in for the program's hidden-string table. It decodes nothing and holds no text: for
    /// each id it returns a marker of its own, made of characters from Unicode's private-use area,
    /// that cannot occur in real data. A hidden separator therefore splits nothing, a hidden
    /// pattern matches nothing and a hidden marker is never found.
    /// </summary>
    public class StringTable
    {
        public static string GetString(int id)
        {
            return new string(new char[] { '\uE000', (char)(0xE100 + (id >> 12 & 0xFF)), (char)(0xF000 + (id & 0xFFF)), '\uE001' });
        }

        public static string Get(int id)
        {
            return GetString(id);
        }

        public static string GetHiddenString(int id)
        {
            return GetString(id);
        }
    }

    /// <summary>
    /// Lets code inside a namespace that has its own StringTable class also write the look-up's
    /// full name, StringTable.StringTable.
    /// </summary>
    public class StringTableScope
    {
        public class StringTable : global::StringTable.StringTable
        {
        }
    }
}
