// Replaces the native video functions (AlnoZa.VideoUtils.VideoFunctions): streams are probed with
// Debian's ffprobe; iTunes playlists go to the iTunes stand-in, which is never installed.
using System.Collections.Generic;
using System.Diagnostics;
using AlnoZa.VideoFileToIPOD_EXTERN;

namespace AlnoZa.VideoUtils
{
    public static partial class VideoFunctions
    {
        /// <summary>True when the file has a video stream that is not just an attached cover picture.</summary>
        public static bool containsVideoStream(string filePath)
        {
            ProcessStartInfo start = new ProcessStartInfo("ffprobe");
            start.Arguments = string.Format("-v error -show_entries stream=codec_type:stream_disposition=attached_pic -of csv=p=0 \"{0}\"", filePath);
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            start.RedirectStandardOutput = true;
            string output;
            using (Process process = Process.Start(start))
            {
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
            }
            foreach (string line in output.Split('\n'))
            {
                if (line.Trim() == "video,0")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Makes an iTunes playlist of the files; throws, as iTunes is not installed here.</summary>
        public static void CreateITunesPlaylist(IList<string> fileNames, string description)
        {
            ITunesApp.CreatePlaylist(fileNames, description);
        }
    }
}
