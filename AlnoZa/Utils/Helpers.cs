namespace AlnoZa.Utils
{
    public static partial class Helpers
    {
        /// <summary>The program's public key for the tag writer; this build carries none.</summary>
        public static string GetPk()
        {
            return "";
        }
    }
}
