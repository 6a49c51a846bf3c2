// Replaces the native tag library's file helper (TagAdapter.FileHelper): a frame is taken from a
// video with Debian's ffmpeg.
using System;
using System.Diagnostics;
using System.IO;

namespace TagAdapter
{
    public static class FileHelper
    {
        /// <summary>
        /// Saves a representative frame of the video's first seconds as a JPEG in the temporary
        /// folder and returns its path; null when the file has no video or ffmpeg fails.
        /// </summary>
        public static string ExtractFrame(string mediaFile)
        {
            string pictureFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            ProcessStartInfo start = new ProcessStartInfo("ffmpeg");
            start.Arguments = string.Format("-nostdin -v error -y -i \"{0}\" -map 0:v:0 -vf thumbnail -frames:v 1 \"{1}\"", mediaFile, pictureFile);
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            start.RedirectStandardError = true;
            using (Process process = Process.Start(start))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode == 0 && File.Exists(pictureFile) && new FileInfo(pictureFile).Length > 0)
                {
                    return pictureFile;
                }
            }
            if (File.Exists(pictureFile))
            {
                File.Delete(pictureFile);
            }
            return null;
        }
    }
}
