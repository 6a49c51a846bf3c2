/*
 * Converts between program ids, enum names, human-readable names, web-page slugs, registry keys
 * and install paths. Everything is derived from the enum name. Parsing turns a file name or path
 * into an ID, and GetHumanName splits the name at case changes; the slug and the install folder
 * both reuse that split.
 */
using System;
using System.IO;

namespace AlnoZa.Utils
{
    /// <summary>The maker's programs: their ids, names, registry keys and install places.</summary>
    public static partial class Programs
    {
        public enum ID
        {
            Unknown, FreeStudio, FreeAllDownload, FreeYTVDownloaderClassic, FreeYouTubeToMP3ConverterClassic,
            FreeYouTubeToiPodConverter, FreeYouTubeToiPhoneConverter, FreeYouTubeToDVDConverter, FreeYouTubeUploader,
            FreeDailymotionDownload, FreeNicoVideoDownload, FreeInstagramDownload, FreeCoubDownload,
            FreeAudioCDToMP3Converter, FreeDVDVideoConverter, FreeAudioToFlashConverter
        }

        public enum ToolID { SettingsHelper, insthpr, DVSSysReport }

        /// <summary>Value names under DVS_REG_ROOT.</summary>
        public enum RVN { Version, SharedDir, ShowInBrowserCtxMenu }

        public const string DVS_REG_KEY = "Software\\AlnoZa";
        /// <summary>
        /// The trailing backslash lets callers append a program name directly, so
        /// GetRegKey(ID.FreeStudio) gives Software\AlnoZa\FreeStudio.
        /// </summary>
        public const string DVS_REG_ROOT = DVS_REG_KEY + "\\";
        public const string STARTUP_REG_KEY = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
        public const string LogsSubDirName = "Logs";

        public static ID GetProgramID(string id)
        {
            ID result;
            // Path and extension are dropped and case is ignored, so C:\x\freestudio.exe gives
            // FreeStudio. Enum.TryParse also accepts numbers, so "3" gives
            // FreeYTVDownloaderClassic. Null, empty or an unmatched name gives Unknown.
            if (!string.IsNullOrEmpty(id) && Enum.TryParse(Path.GetFileNameWithoutExtension(id), true, out result))
            {
                return result;
            }
            return ID.Unknown;
        }

        public static string GetRegKey(ID id)
        {
            return DVS_REG_ROOT + id.ToString();
        }

        /// <summary>The program's name for people: "FreeAllDownload" gives "Free All Download".</summary>
        public static string GetHumanName(ID id)
        {
            string name = id.ToString();
            System.Text.StringBuilder human = new System.Text.StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                // A space goes before a capital only when the previous character is not a capital,
                // so runs of capitals stay joined: FreeAudioCDToMP3Converter gives "Free Audio
                // CDTo MP3 Converter".
                if (i > 0 && char.IsUpper(name[i]) && !char.IsUpper(name[i - 1]))
                {
                    human.Append(' ');
                }
                human.Append(name[i]);
            }
            return human.ToString();
        }

        public static string GetHumanName(string id)
        {
            ID programId = GetProgramID(id);
            // An unrecognised id comes back as given, without splitting.
            return programId == ID.Unknown ? id : GetHumanName(programId);
        }

        public static string GetProgramPageUrlSubstring(ID id)
        {
            return GetProgramPageUrlSubstring(id.ToString());
        }

        public static string GetProgramPageUrlSubstring(string id)
        {
            // For example, FreeAllDownload gives "free-all-download".
            return GetHumanName(id).Replace(' ', '-').ToLowerInvariant();
        }

        /// <summary>Where a sister program's executable is installed.</summary>
        public static string GetAppPath(string id)
        {
            string name = GetProgramID(id).ToString();
            // The folder uses the human name and the file uses the enum name, so FreeStudio gives
            // <InstallDir>\Free Studio\FreeStudio.exe. An unrecognised id makes the file
            // Unknown.exe.
            return Path.Combine(Path.Combine(FileUtils.InstallDir, GetHumanName(id)), name + ".exe");
        }
    }
}
