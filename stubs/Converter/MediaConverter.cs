// Replaces the native media converter (AlnoZa.VideoUtils.MediaConverter): the queued files are
// converted one after another by Debian's ffmpeg, with the preset's codecs, bitrates, sample rate,
// channels, frame size and rate; progress comes from ffmpeg's output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using AlnoZa.Utils;

namespace AlnoZa.VideoUtils
{
    /// <summary>
    /// A queue of conversion tasks worked off on a thread of its own. Each task gets a job id
    /// (from 1) that the events name. The events are raised on the converter's thread: first
    /// conversionStartEventHandler (and outputNameChanged when the output had to be renamed),
    /// then progressEventHandler, and at the end either completedEventHandler or, when ffmpeg
    /// fails, errorEventHandler with ffmpeg's exit code (-1 if it could not be started). A task
    /// removed while it runs is stopped and raises nothing more.
    /// </summary>
    public class MediaConverter
    {
        public delegate void OnErrorEventHandler(ulong jobId, int errorCode);
        public delegate void OnCompletedEventHandler(ulong jobId);
        public delegate void OnOutputNameChangedEventHandler(object userData, string fileName);
        public delegate void OnConversionStartEventHandler(ulong jobId, object userData);
        public delegate void OnProgressEventHandler(ulong jobId, double percentsComplete);

        public event OnErrorEventHandler errorEventHandler;
        public event OnCompletedEventHandler completedEventHandler;
        public event OnOutputNameChangedEventHandler outputNameChanged;
        public event OnConversionStartEventHandler conversionStartEventHandler;
        public event OnProgressEventHandler progressEventHandler;

        /// <summary>Audio format codes of setAudioPreset (Preset.AudioFormat).</summary>
        public const int AudioFormatCopy = -2;
        public const int AudioFormatDefault = 0;
        public const int AudioFormatMp3 = 1;
        public const int AudioFormatAac = 2;
        public const int AudioFormatVorbis = 3;
        public const int AudioFormatAc3 = 4;
        public const int AudioFormatFlac = 5;
        public const int AudioFormatPcm = 6;
        public const int AudioFormatOpus = 7;

        /// <summary>1: conversions run below normal priority.</summary>
        public static int convPriority;

        /// <summary>1: ffmpeg decodes with the hardware when it can.</summary>
        public static int acceleratorActivated;

        /// <summary>false: an output file that already exists is kept and the output gets an indexed name.</summary>
        public bool overrideExistingFiles;

        /// <summary>The settings a task converts with, taken from the presets when it is added.</summary>
        private class Settings
        {
            public bool HasAudio;
            public int AudioFormat;
            public int AudioBitrate;
            public int AudioSampleRate;
            public int AudioChannels;

            public bool HasVideo;
            public string VideoCodec;
            public string Container;
            public double VideoFrameRate;
            public int VideoBitrate;
            public int VideoWidth;
            public int VideoHeight;
            public bool KeepAspectRatio;

            public Settings Copy()
            {
                return (Settings)MemberwiseClone();
            }
        }

        private class Task
        {
            public ulong Id;
            public string Source;
            public string Destination;
            public object UserData;
            public bool CopyAudio;
            public Settings Settings;
            public FfmpegProcess Run = new FfmpegProcess();
            public bool Removed;
        }

        private static readonly object presetSync = new object();
        private static readonly Settings preset = new Settings();
        private static long lastJobId;

        private readonly ILogWriter log;
        private readonly object sync = new object();
        private readonly List<Task> queue = new List<Task>();
        private Task current;
        private Thread worker;

        public MediaConverter(ILogWriter log)
        {
            this.log = log;
        }

        /// <summary>The audio settings for the tasks added from now on (bitrate in kbit/s, 0 = keep the source's).</summary>
        public static void setAudioPreset(int format, int bitrate, int sampleRate, int channels)
        {
            lock (presetSync)
            {
                preset.HasAudio = true;
                preset.AudioFormat = format;
                preset.AudioBitrate = bitrate;
                preset.AudioSampleRate = sampleRate;
                preset.AudioChannels = channels;
            }
        }

        /// <summary>
        /// The video settings for the tasks added from now on: the ffmpeg encoder ("" = no video,
        /// "copy" = the source's video unchanged), the container (ffmpeg format name, "" = by the
        /// output's extension), frame rate, bitrate in kbit/s and frame size (0 = keep the
        /// source's). keepAspectRatio fits the picture into the frame size without stretching it.
        /// </summary>
        public static void setVideoPreset(string codec, string container, double frameRate, int bitrate, int width, int height, bool keepAspectRatio)
        {
            lock (presetSync)
            {
                preset.HasVideo = true;
                preset.VideoCodec = codec;
                preset.Container = container;
                preset.VideoFrameRate = frameRate;
                preset.VideoBitrate = bitrate;
                preset.VideoWidth = width;
                preset.VideoHeight = height;
                preset.KeepAspectRatio = keepAspectRatio;
            }
        }

        /// <summary>
        /// Queues the conversion of source into destination with the current presets. userData
        /// names the task for removeTask and comes back in the start and output-name events.
        /// copyAudio keeps the source's audio unchanged. startNow starts the converter at once;
        /// otherwise the task waits for start().
        /// </summary>
        public void addTask(string source, string destination, object userData, bool copyAudio, bool startNow)
        {
            Task task = new Task();
            task.Id = (ulong)Interlocked.Increment(ref lastJobId);
            task.Source = source;
            task.Destination = destination;
            task.UserData = userData;
            task.CopyAudio = copyAudio;
            lock (presetSync)
            {
                task.Settings = preset.Copy();
            }

            lock (sync)
            {
                queue.Add(task);
            }

            if (log != null)
                log.Debug("Conversion task " + task.Id + " queued: '" + source + "' -> '" + destination + "'");

            if (startNow)
                start();
        }

        public void removeTask(object userData)
        {
            removeTasks(new List<object> { userData });
        }

        /// <summary>Takes the tasks of these user data out of the queue and stops the one running, if among them.</summary>
        public void removeTasks(List<object> userData)
        {
            lock (sync)
            {
                queue.RemoveAll(t => userData.Contains(t.UserData));
                if (current != null && userData.Contains(current.UserData))
                    Stop(current);
            }
        }

        public void removeAllTasks()
        {
            lock (sync)
            {
                queue.Clear();
                if (current != null)
                    Stop(current);
            }
        }

        /// <summary>Starts working off the queue unless the converter already runs; it stops when the queue is empty.</summary>
        public void start()
        {
            lock (sync)
            {
                if (worker != null || queue.Count == 0)
                    return;

                worker = new Thread(Work);
                worker.IsBackground = true;
                worker.Name = "MediaConverter";
                worker.Start();
            }
        }

        /// <summary>True while no task is queued or running.</summary>
        public bool isFinished
        {
            get
            {
                lock (sync)
                {
                    return current == null && queue.Count == 0;
                }
            }
        }

        /// <summary>True when tasks wait in the queue.</summary>
        public bool isQueuedTasks()
        {
            lock (sync)
            {
                return queue.Count > 0;
            }
        }

        private void Stop(Task task)
        {
            task.Removed = true;
            task.Run.Kill();
            if (log != null)
                log.Debug("Conversion task " + task.Id + " removed");
        }

        private void Work()
        {
            while (true)
            {
                Task task;
                lock (sync)
                {
                    if (queue.Count == 0)
                    {
                        current = null;
                        worker = null;
                        return;
                    }
                    task = queue[0];
                    queue.RemoveAt(0);
                    current = task;
                }

                Convert(task);

                lock (sync)
                {
                    current = null;
                }
            }
        }

        private void Convert(Task task)
        {
            string destination = task.Destination;
            if (!overrideExistingFiles && File.Exists(destination))
            {
                destination = FileUtils.AppendIndexToFileName(destination);
                if (outputNameChanged != null)
                    outputNameChanged(task.UserData, destination);
            }

            if (conversionStartEventHandler != null)
                conversionStartEventHandler(task.Id, task.UserData);

            int result = task.Run.Run(BuildArguments(task, destination), log,
                percent =>
                {
                    if (!task.Removed && progressEventHandler != null)
                        progressEventHandler(task.Id, percent);
                },
                convPriority == 1);

            if (task.Removed)
                return;

            if (result == 0)
            {
                if (log != null)
                    log.Debug("Conversion task " + task.Id + " completed: '" + destination + "'");
                if (completedEventHandler != null)
                    completedEventHandler(task.Id);
                return;
            }

            // A failed conversion leaves no half-written output behind.
            if (File.Exists(destination))
                File.Delete(destination);

            if (errorEventHandler != null)
                errorEventHandler(task.Id, result);
        }

        private static string BuildArguments(Task task, string destination)
        {
            Settings s = task.Settings;
            StringBuilder args = new StringBuilder();

            if (acceleratorActivated == 1)
                args.Append("-hwaccel auto ");

            args.Append("-i ").Append(FfmpegProcess.Quote(task.Source)).Append(' ');

            if (s.HasVideo)
            {
                if (string.IsNullOrEmpty(s.VideoCodec))
                {
                    args.Append("-vn ");
                }
                else
                {
                    args.Append("-c:v ").Append(s.VideoCodec).Append(' ');
                    if (s.VideoCodec != "copy")
                    {
                        if (s.VideoBitrate > 0)
                            args.Append("-b:v ").Append(s.VideoBitrate).Append("k ");
                        if (s.VideoWidth > 0 && s.VideoHeight > 0)
                        {
                            if (s.KeepAspectRatio)
                                args.AppendFormat("-vf \"scale={0}:{1}:force_original_aspect_ratio=decrease,scale=trunc(iw/2)*2:trunc(ih/2)*2\" ", s.VideoWidth, s.VideoHeight);
                            else
                                args.AppendFormat("-vf scale={0}:{1} ", s.VideoWidth, s.VideoHeight);
                        }
                        if (s.VideoFrameRate > 0)
                            args.Append("-r ").Append(s.VideoFrameRate.ToString(CultureInfo.InvariantCulture)).Append(' ');
                    }
                }
            }

            if (task.CopyAudio || (s.HasAudio && s.AudioFormat == AudioFormatCopy))
            {
                args.Append("-c:a copy ");
            }
            else if (s.HasAudio)
            {
                string encoder = AudioEncoder(s.AudioFormat);
                if (encoder != null)
                    args.Append("-c:a ").Append(encoder).Append(' ');
                if (s.AudioBitrate > 0)
                    args.Append("-b:a ").Append(s.AudioBitrate).Append("k ");
                if (s.AudioSampleRate > 0)
                    args.Append("-ar ").Append(s.AudioSampleRate).Append(' ');
                if (s.AudioChannels > 0)
                    args.Append("-ac ").Append(s.AudioChannels).Append(' ');
            }

            if (s.HasVideo && !string.IsNullOrEmpty(s.Container))
                args.Append("-f ").Append(s.Container).Append(' ');

            args.Append("-y ").Append(FfmpegProcess.Quote(destination));
            return args.ToString();
        }

        /// <summary>The ffmpeg encoder of an audio format code; null lets ffmpeg take the container's default.</summary>
        private static string AudioEncoder(int format)
        {
            switch (format)
            {
                case AudioFormatMp3: return "libmp3lame";
                case AudioFormatAac: return "aac";
                case AudioFormatVorbis: return "libvorbis";
                case AudioFormatAc3: return "ac3";
                case AudioFormatFlac: return "flac";
                case AudioFormatPcm: return "pcm_s16le";
                case AudioFormatOpus: return "libopus";
                default: return null;
            }
        }
    }
}
