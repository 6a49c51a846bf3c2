using System;
using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>Folder and file-name helpers.</summary>
    public static partial class FileUtils
    {
        public enum DvsFolderType { AppData, CommonBin }

        /// <summary>
        /// The root of the program's data (settings, lists, log). The environment variable
        /// FREEALLDOWNLOAD_DATA moves it, so that tests and tries keep their own.
        /// </summary>
        public static string DataFolder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("FREEALLDOWNLOAD_DATA");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AlnoZa");
                }
                return folder;
            }
        }

        /// <summary>The folder the maker's programs are installed in: the parent of this program's folder.</summary>
        public static string InstallDir
        {
            get { return Path.GetDirectoryName(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)); }
        }

        public static string GetMyVideoFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos, Environment.SpecialFolderOption.DoNotVerify);
        }

        public static string GetMyMusicFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic, Environment.SpecialFolderOption.DoNotVerify);
        }

        public static string GetMyPicturesFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures, Environment.SpecialFolderOption.DoNotVerify);
        }

        public static void CreateFolder(string folder)
        {
            Directory.CreateDirectory(folder);
        }

        public static bool IsFileExists(string path)
        {
            return File.Exists(path);
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        /// <summary>Free bytes on the drive that holds the folder.</summary>
        public static ulong GetFreeSpaceOnDriveEx(string folder)
        {
            string path = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            DriveInfo best = null;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                if (drive.IsReady && path.StartsWith(drive.RootDirectory.FullName) && (best == null || drive.RootDirectory.FullName.Length > best.RootDirectory.FullName.Length))
                {
                    best = drive;
                }
            }
            return best != null ? (ulong)best.AvailableFreeSpace : 0;
        }

        /// <summary>Opens the folder that holds the file, in the system's file manager.</summary>
        public static void OpenContainingFolder(string path)
        {
            OpenDirectory(Path.GetDirectoryName(path));
        }

        public static string GetDvsPath(DvsFolderType type, string leaf)
        {
            string root = type == DvsFolderType.AppData ? DataFolder : AppDomain.CurrentDomain.BaseDirectory;
            return Path.Combine(root, leaf ?? "");
        }

        /// <summary>Deletes what the folder holds, keeping the folder; pattern null means all.</summary>
        public static void EmptyDirectory(string folder, string pattern)
        {
            if (!Directory.Exists(folder))
            {
                return;
            }
            foreach (string file in Directory.GetFiles(folder, pattern ?? "*"))
            {
                File.Delete(file);
            }
            if (pattern == null)
            {
                foreach (string dir in Directory.GetDirectories(folder))
                {
                    Directory.Delete(dir, true);
                }
            }
        }

        /// <summary>Replaces the characters that no file name may hold with '_'.</summary>
        public static string MakeSafeName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return "";
            }
            char[] chars = name.ToCharArray();
            char[] invalid = Path.GetInvalidFileNameChars();
            for (int i = 0; i < chars.Length; i++)
            {
                if (Array.IndexOf(invalid, chars[i]) >= 0 || "\\/:*?\"<>|".IndexOf(chars[i]) >= 0)
                {
                    chars[i] = '_';
                }
            }
            return new string(chars).Trim();
        }

        /// <summary>
        /// Returns the path itself while no file or folder stands there, else the first free
        /// "name (N).ext".
        /// </summary>
        public static string AppendIndexToFileName(string path)
        {
            if (!File.Exists(path) && !Directory.Exists(path))
            {
                return path;
            }
            string folder = Path.GetDirectoryName(path);
            string name = Path.GetFileNameWithoutExtension(path);
            string ext = Path.GetExtension(path);
            for (int i = 1; ; i++)
            {
                string candidate = Path.Combine(folder, string.Format("{0} ({1}){2}", name, i, ext));
                if (!File.Exists(candidate) && !Directory.Exists(candidate))
                {
                    return candidate;
                }
            }
        }
    }
}
