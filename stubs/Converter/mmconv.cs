// Replaces the native muxing and audio functions (AlnoZa.VideoUtils.mmconv) with runs of Debian's
// ffmpeg. Each returns 0 on success, otherwise ffmpeg's exit code (-1 if it could not be started).
namespace AlnoZa.VideoUtils
{
    public static class mmconv
    {
        /// <summary>Puts the video of videoFile and the audio of audioFile, both unchanged, into outputFile.</summary>
        public static int uniteStreams(string videoFile, string audioFile, string outputFile)
        {
            return new FfmpegProcess().Run(
                "-i " + FfmpegProcess.Quote(videoFile) + " -i " + FfmpegProcess.Quote(audioFile)
                + " -map 0:v:0 -map 1:a:0 -c copy -y " + FfmpegProcess.Quote(outputFile),
                null, null, false);
        }

        /// <summary>Writes the audio of inputFile, unchanged, into outputFile (container by its extension).</summary>
        public static int audioConvRaw(string inputFile, string outputFile)
        {
            return new FfmpegProcess().Run(
                "-i " + FfmpegProcess.Quote(inputFile) + " -vn -c:a copy -y " + FfmpegProcess.Quote(outputFile),
                null, null, false);
        }
    }
}
