// Part of the stand-in for the native media converter (MediaConverter, mmconv): runs one ffmpeg
// (Debian's package) and reads its progress from what it writes to stderr.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using AlnoZa.Utils;

namespace AlnoZa.VideoUtils
{
    /// <summary>One run of ffmpeg. Kill may be called from another thread at any time.</summary>
    internal class FfmpegProcess
    {
        /// <summary>The result when ffmpeg cannot be started at all.</summary>
        public const int StartFailed = -1;

        private static readonly Regex DurationPattern = new Regex(@"Duration:\s*(\d+):(\d+):(\d+(?:\.\d+)?)");
        private static readonly Regex TimePattern = new Regex(@"time=\s*(\d+):(\d+):(\d+(?:\.\d+)?)");

        private readonly object sync = new object();
        private Process process;
        private bool killed;

        /// <summary>
        /// Runs "ffmpeg arguments" to its end and returns its exit code (0 = success). progress,
        /// when given, receives the percentage done (the time ffmpeg has reached against the
        /// first input's duration). lowPriority runs ffmpeg below normal priority.
        /// </summary>
        public int Run(string arguments, ILogWriter log, Action<double> progress, bool lowPriority)
        {
            ProcessStartInfo start = new ProcessStartInfo("ffmpeg", "-nostdin -hide_banner " + arguments);
            start.UseShellExecute = false;
            start.CreateNoWindow = true;
            start.RedirectStandardError = true;

            if (log != null)
                log.Debug("ffmpeg " + start.Arguments);

            lock (sync)
            {
                if (killed)
                    return StartFailed;
                try
                {
                    process = Process.Start(start);
                }
                catch (Exception ex)
                {
                    if (log != null)
                        log.Error("Cannot start ffmpeg: " + ex.Message);
                    return StartFailed;
                }

                if (lowPriority)
                {
                    try
                    {
                        process.PriorityClass = ProcessPriorityClass.BelowNormal;
                    }
                    catch (InvalidOperationException)
                    {
                        // ffmpeg has already ended.
                    }
                }
            }

            double duration = 0;
            Queue<string> lastLines = new Queue<string>();
            string line;
            // ffmpeg ends each progress report with '\r', which ReadLine also takes as a line end.
            while ((line = process.StandardError.ReadLine()) != null)
            {
                lastLines.Enqueue(line);
                if (lastLines.Count > 5)
                    lastLines.Dequeue();

                Match m;
                if (duration == 0 && (m = DurationPattern.Match(line)).Success)
                {
                    duration = Seconds(m);
                }
                else if (progress != null && duration > 0 && (m = TimePattern.Match(line)).Success)
                {
                    progress(Math.Min(100.0, Seconds(m) * 100.0 / duration));
                }
            }

            process.WaitForExit();
            int exitCode;
            lock (sync)
            {
                exitCode = process.ExitCode;
                process.Dispose();
                process = null;
            }

            if (exitCode != 0 && !killed && log != null)
                log.Error("ffmpeg failed with code " + exitCode + ": " + string.Join(" | ", lastLines.ToArray()));

            return exitCode;
        }

        /// <summary>Stops the run: a running ffmpeg is killed, a run not yet started never starts.</summary>
        public void Kill()
        {
            lock (sync)
            {
                killed = true;
                if (process != null)
                {
                    try
                    {
                        process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                        // ffmpeg has already ended.
                    }
                }
            }
        }

        /// <summary>A file name as one argument of the command line.</summary>
        public static string Quote(string path)
        {
            return "\"" + path.Replace("\"", "\\\"") + "\"";
        }

        private static double Seconds(Match m)
        {
            return int.Parse(m.Groups[1].Value) * 3600
                + int.Parse(m.Groups[2].Value) * 60
                + double.Parse(m.Groups[3].Value, CultureInfo.InvariantCulture);
        }
    }
}
