namespace AlnoZa.Utils
{
    /// <summary>
    /// Settings as one text: records of name, divider and value, each record ended by the record
    /// divider ("name=value\n").
    /// </summary>
    public static class PropsBuffer
    {
        public static readonly string s_strNameValueDivider = "=";
        public static readonly string s_strRecordDivider = "\n";
    }
}
