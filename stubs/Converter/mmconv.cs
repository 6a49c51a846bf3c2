// Replaces the native muxing and audio functions (AlnoZa.VideoUtils.mmconv) with runs of Debian's
// ffmpeg. Each returns 0 on success, otherwise ffmpeg's exit code (-1 if it could not be started).
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using AlnoZa.AppFx;
using AlnoZa.Utils;

namespace AlnoZa.VideoUtils
{
    public static class mmconv
    {
        private static readonly ILogWriter log = Logger.GetLogger("mmconv");

        /// <summary>Puts the video of videoFile and the audio of audioFile, both unchanged, into outputFile.</summary>
        public static int uniteStreams(string videoFile, string audioFile, string outputFile)
        {
            return new FfmpegProcess().Run(
                "-i " + FfmpegProcess.Quote(videoFile) + " -i " + FfmpegProcess.Quote(audioFile)
                + " -map 0:v:0 -map 1:a:0 -c copy -y " + FfmpegProcess.Quote(outputFile),
                log, null, false);
        }

        /// <summary>
        /// Writes the audio of inputFile, unchanged, into outputFile. The container follows the
        /// output's extension; a name without a plain one gets the audio's own: M4A for AAC (the
        /// extension the program gives audio streams), MP3, Ogg, FLAC, else Matroska audio.
        /// </summary>
        public static int audioConvRaw(string inputFile, string outputFile)
        {
            string format = "";
            if (!Regex.IsMatch(Path.GetExtension(outputFile), @"^\.[A-Za-z0-9]+$"))
            {
                switch (AudioCodec(inputFile))
                {
                    case "aac": format = "-f ipod "; break;
                    case "mp3": format = "-f mp3 "; break;
                    case "vorbis": case "opus": format = "-f ogg "; break;
                    case "flac": format = "-f flac "; break;
                    default: format = "-f matroska "; break;
                }
            }
            return new FfmpegProcess().Run(
                "-i " + FfmpegProcess.Quote(inputFile) + " -vn -c:a copy " + format + "-y " + FfmpegProcess.Quote(outputFile),
                log, null, false);
        }

        /// <summary>The ffprobe name of the file's first audio codec, "" when it has none or cannot be read.</summary>
        private static string AudioCodec(string file)
        {
            ProcessStartInfo start = new ProcessStartInfo("ffprobe",
                "-v error -select_streams a:0 -show_entries stream=codec_name -of csv=p=0 " + FfmpegProcess.Quote(file));
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            start.RedirectStandardOutput = true;
            using (Process process = Process.Start(start))
            {
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output.Trim();
            }
        }
    }
}
