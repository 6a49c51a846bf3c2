using System;
using System.IO;

namespace AlnoZa.Utils
{
    public static partial class FileUtils
    {
        /// <summary>The longest full path a file may have (MAX_PATH less the terminator).</summary>
        private const int MaxPathLength = 259;

        /// <summary>
        /// A new path in folder for a temporary file, without extension: the prefix (or, with no
        /// prefix, the title) made safe, and a random part so that no two calls meet.
        /// </summary>
        public static string GetTempFileName(string title, string folder, string prefix)
        {
            string name = MakeSafeName(string.IsNullOrEmpty(prefix) ? title : prefix);
            if (string.IsNullOrEmpty(name))
            {
                name = "tmp";
            }
            string path = Path.Combine(folder, name + "_" + Guid.NewGuid().ToString("N").Substring(0, 8));
            return MakeCorrectPathLenght(path);
        }

        /// <summary>Shortens the file name (not the folder or extension) so the path fits MaxPathLength.</summary>
        public static string MakeCorrectPathLenght(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length <= MaxPathLength)
            {
                return path;
            }
            string folder = Path.GetDirectoryName(path) ?? "";
            string ext = Path.GetExtension(path);
            string name = Path.GetFileNameWithoutExtension(path);
            int keep = name.Length - (path.Length - MaxPathLength);
            if (keep < 1)
            {
                keep = 1;
            }
            return Path.Combine(folder, name.Substring(0, Math.Min(keep, name.Length)) + ext);
        }
    }
}
