namespace FreeAllDownload
{
    /// <summary>
    /// The option names that CommandLineHelper reads. Each option starts with Prefix; the words
    /// after it, up to the next option, are its value, joined with Separator.
    /// </summary>
    public static class CmdLineKey
    {
        public const string Prefix = "-";
        public const string Separator = " ";
        public const string Url = "-url";
        public const string UrlFile = "-urlfile";
        public const string LocationToSave = "-output";
        public const string PresetD = "-presetd";
        public const string PresetC = "-presetc";
        public const string NoDownload = "-nodownload";
        public const string RemoveUrlAfterSave = "-removeafter";
        public const string RemoveUrlAfterSaveOldStyle = "-remove";
        public const string Exit = "-exit";
        public const string Fast = "-fast";
    }
}
