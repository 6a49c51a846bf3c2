using System;
using System.Globalization;

namespace AlnoZa.Presets
{
    /// <summary>
    /// One conversion (or quality) preset read from the presets file: its name, category and
    /// description, the output file's extension and container, and the audio and video settings
    /// that the converter uses. Bitrates are in kbit/s, the sample rate in Hz, the frame size in
    /// pixels (0 = keep the source size) and the frame rate in frames per second (0 = keep).
    /// AudioFormat is the converter's audio format code (MediaConverter: -2 keeps the source
    /// audio, 0 is the container's default, 1 and up name an encoder). A preset without a video
    /// codec is an audio-only preset.
    /// </summary>
    public class Preset
    {
        public string Name = "";
        public string Category = "";
        public string Description = "";
        public string Extension = "";
        public string Container = "";
        public string AdditionalParams = "";

        public int AudioFormat;
        public int AudioBitrate;
        public int AudioSampleRate;
        public int AudioChannels;

        public string VideoCodec = "";
        public int VideoBitrate;
        public int VideoWidth;
        public int VideoHeight;
        public double VideoFrameRate;

        public bool IsAudioOnly()
        {
            return string.IsNullOrEmpty(VideoCodec);
        }

        public string AsString()
        {
            return string.Format(CultureInfo.InvariantCulture,
                "Name='{0}' Category='{1}' Description='{2}' Extension='{3}' Container='{4}' AudioFormat={5} AudioBitrate={6} AudioSampleRate={7} AudioChannels={8} VideoCodec='{9}' VideoBitrate={10} VideoSize={11}x{12} VideoFrameRate={13} AdditionalParams='{14}'",
                Name, Category, Description, Extension, Container, AudioFormat, AudioBitrate, AudioSampleRate, AudioChannels,
                VideoCodec, VideoBitrate, VideoWidth, VideoHeight, VideoFrameRate, AdditionalParams);
        }
    }
}
