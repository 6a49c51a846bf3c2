using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>Fixed places of the program.</summary>
    public static partial class Constant
    {
        /// <summary>The data folder shared by the maker's programs, made when missing.</summary>
        public static string GetCommonAppDataFolder()
        {
            string folder = FileUtils.DataFolder;
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
