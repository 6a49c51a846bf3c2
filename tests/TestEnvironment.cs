using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace FreeAllDownload.Tests
{
    /// <summary>
    /// What the tests share: a fresh data folder, the built program, media made with ffmpeg, a
    /// local HTTP server (Range requests supported) and a UI thread to run forms on.
    /// </summary>
    internal static class TestEnvironment
    {
        private static readonly string root = Path.Combine(Path.GetTempPath(), "fad-tests-" + Process.GetCurrentProcess().Id);

        /// <summary>A new empty folder under the test run's root.</summary>
        public static string NewFolder(string name)
        {
            string folder = Path.Combine(root, name + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>The built program's folder (FreeAllDownload/bin/Debug).</summary>
        public static string ProgramFolder
        {
            get
            {
                string dir = Path.GetDirectoryName(new Uri(typeof(TestEnvironment).Assembly.CodeBase).LocalPath);
                while (!File.Exists(Path.Combine(dir, "FreeAllDownload.sln")))
                {
                    dir = Path.GetDirectoryName(dir);
                }
                return Path.Combine(dir, "FreeAllDownload", "bin", "Debug");
            }
        }

        /// <summary>Makes a short test clip with ffmpeg; the extension picks the container.</summary>
        public static string MakeMedia(string folder, string name, string ffmpegArgs = "-c:v libx264 -pix_fmt yuv420p -c:a aac")
        {
            string path = Path.Combine(folder, name);
            Run("ffmpeg", "-loglevel error -y -f lavfi -i testsrc=size=320x240:rate=25 -f lavfi -i sine=frequency=440 -t 2 " + ffmpegArgs + " -shortest \"" + path + "\"", null, 60000);
            return path;
        }

        /// <summary>
        /// An MD5 of the file's audio and video packets, as ffmpeg gives it: the same for a download
        /// that the program has since given tags and a cover.
        /// </summary>
        public static string MediaDigest(string path)
        {
            string output;
            Run("ffmpeg", "-v error -i \"" + path + "\" -map 0:V? -map 0:a? -c copy -f md5 -", null, 60000, out output);
            return output.Trim();
        }

        /// <summary>Runs a program to its end and returns its exit code and output.</summary>
        public static int Run(string file, string args, string dataFolder, int timeoutMs, out string output)
        {
            ProcessStartInfo start = new ProcessStartInfo(file, args)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            if (dataFolder != null)
            {
                start.EnvironmentVariables["FREEALLDOWNLOAD_DATA"] = dataFolder;
                start.WorkingDirectory = ProgramFolder;
            }
            using (Process p = Process.Start(start))
            {
                string stderr = null;
                Thread errReader = new Thread(() => stderr = p.StandardError.ReadToEnd());
                errReader.Start();
                // Read beside the wait, so that a program that does not end is stopped at the timeout.
                string stdout = null;
                Thread outReader = new Thread(() => stdout = p.StandardOutput.ReadToEnd());
                outReader.Start();
                if (!p.WaitForExit(timeoutMs))
                {
                    p.Kill();
                    throw new TimeoutException(file + " " + args + " did not end");
                }
                outReader.Join();
                errReader.Join();
                output = stdout + stderr;
                return p.ExitCode;
            }
        }

        public static int Run(string file, string args, string dataFolder, int timeoutMs)
        {
            string output;
            return Run(file, args, dataFolder, timeoutMs, out output);
        }

        /// <summary>
        /// Starts the program itself (its own entry point) with a command line, in its own data folder, from the
        /// built program's folder or another copy of it.
        /// </summary>
        public static int RunProgram(string args, string dataFolder, out string output, string programFolder = null)
        {
            return Run("mono", "--debug \"" + Path.Combine(programFolder ?? ProgramFolder, "FreeAllDownload.exe") + "\" " + args, dataFolder, 180000, out output);
        }

        /// <summary>
        /// Runs the action on a new STA thread with its own message loop, the way the program's
        /// start runs its windows, and waits for the loop to end (the action calls
        /// Application.ExitThread or closes its form).
        /// </summary>
        public static void OnUiThread(Action action, int timeoutMs = 120000)
        {
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    failure = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            if (!thread.Join(timeoutMs))
            {
                throw new TimeoutException("UI thread did not end");
            }
            if (failure != null)
            {
                throw new Exception("On the UI thread: " + failure.Message, failure);
            }
        }

        /// <summary>Pumps the message loop until the condition holds or the time is up.</summary>
        public static bool WaitFor(Func<bool> condition, int timeoutMs)
        {
            DateTime end = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!condition())
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return true;
        }
    }

    /// <summary>Serves the files of one folder on 127.0.0.1, with Range requests, until disposed.</summary>
    internal sealed class LocalServer : IDisposable
    {
        private HttpListener listener;
        private readonly string folder;
        private readonly Thread thread;

        public string BaseUrl { get; private set; }

        /// <summary>Bytes a second each response is held to; 0 = as fast as possible.</summary>
        public int BytesPerSecond;

        public LocalServer(string folder)
        {
            this.folder = folder;
            for (int port = 18000 + new Random().Next(2000); ; port++)
            {
                try
                {
                    BaseUrl = "http://127.0.0.1:" + port + "/";
                    listener = new HttpListener();
                    listener.Prefixes.Add(BaseUrl);
                    listener.Start();
                    break;
                }
                catch (Exception e) when (e is HttpListenerException || e is System.Net.Sockets.SocketException)
                {
                    // The port is taken (Mono reports it as a socket error): try the next one.
                    listener.Close();
                }
                catch (System.Net.Sockets.SocketException)
                {
                    // Mono reports a port that another test already holds this way.
                }
            }
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Answer(context)) { IsBackground = true }.Start();
            }
        }

        private void Answer(HttpListenerContext context)
        {
            try
            {
                string path = Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath.TrimStart('/')));
                if (!File.Exists(path))
                {
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
                }
                byte[] data = File.ReadAllBytes(path);
                long from = 0;
                string range = context.Request.Headers["Range"];
                if (range != null && range.StartsWith("bytes="))
                {
                    from = long.Parse(range.Substring(6).Split('-')[0]);
                    context.Response.StatusCode = 206;
                    context.Response.AddHeader("Content-Range", "bytes " + from + "-" + (data.Length - 1) + "/" + data.Length);
                }
                string ext = Path.GetExtension(path).ToLowerInvariant();
                context.Response.ContentType = ext == ".html" ? "text/html" : ext == ".m3u" ? "audio/x-mpegurl" : ext == ".mp3" ? "audio/mpeg" : "video/mp4";
                context.Response.ContentLength64 = data.Length - from;
                if (context.Request.HttpMethod != "HEAD")
                {
                    int chunk = BytesPerSecond > 0 ? Math.Max(1, BytesPerSecond / 10) : data.Length;
                    for (long i = from; i < data.Length; i += chunk)
                    {
                        context.Response.OutputStream.Write(data, (int)i, (int)Math.Min(chunk, data.Length - i));
                        if (BytesPerSecond > 0)
                        {
                            Thread.Sleep(100);
                        }
                    }
                }
                context.Response.Close();
            }
            catch (Exception)
            {
                try
                {
                    context.Response.Abort();
                }
                catch (Exception)
                {
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
