using System;
using System.Reflection;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace FreeAllDownload.Tests
{
    /// <summary>
    /// Starts the program's main window in this process the way its start does (new Main, then
    /// the first Show runs Init and Shown), in a data folder of its own, and reaches its members.
    /// </summary>
    internal sealed class MainHarness
    {
        public readonly Main Main;
        public readonly string DataFolder;

        private MainHarness(Main main, string dataFolder)
        {
            Main = main;
            DataFolder = dataFolder;
        }

        /// <summary>Runs the test body on a UI thread against a shown main window, then closes it.</summary>
        public static void Run(Action<MainHarness> body, string dataFolder = null)
        {
            dataFolder = dataFolder ?? TestEnvironment.NewFolder("data");
            // One main window at a time: libgdiplus crashes when windows on several UI threads
            // measure text at once (test classes run in parallel).
            lock (OneWindowAtATime)
            {
                RunAlone(body, dataFolder);
            }
        }

        private static readonly object OneWindowAtATime = new object();

        private static void RunAlone(Action<MainHarness> body, string dataFolder)
        {
            TestEnvironment.OnUiThread(() =>
            {
                Environment.SetEnvironmentVariable("FREEALLDOWNLOAD_DATA", dataFolder);
                Main main = new Main();
                bool shown = false;
                main.Shown += (s, e) => shown = true;
                main.Show();
                // Mono's WindowsFormsSynchronizationContext posts to a control of the first UI
                // thread of the process; here each start has its own thread, so posts (e.g. the
                // update check's answer) are sent to this window's thread, as in the program.
                System.Threading.SynchronizationContext.SetSynchronizationContext(new UiContext(main));
                TestEnvironment.WaitFor(() => shown, 20000);
                try
                {
                    body(new MainHarness(main, dataFolder));
                }
                finally
                {
                    main.Close();
                    main.Dispose();
                    // The program's process ends here; in the test process its workers are ended
                    // instead, and the static detection turn is freed, so that the next test's
                    // window starts as a new process would.
                    foreach (string name in new[] { "downloadHelper", "detectHelper" })
                    {
                        VideoDownloadHelper helper = (VideoDownloadHelper)typeof(Main).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(main);
                        if (helper != null)
                        {
                            helper.Close();
                            System.Threading.Thread worker = (System.Threading.Thread)typeof(VideoDownloadHelper).GetField("workerThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(helper);
                            if (worker != null)
                            {
                                worker.Join(10000);
                            }
                        }
                    }
                    ((System.Threading.ManualResetEvent)typeof(VideoDownloadHelper)
                        .GetField("detectionDoneEvent", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Set();
                }
            });
        }

        public object Call(string method, params object[] args)
        {
            MethodInfo info = null;
            foreach (MethodInfo m in typeof(Main).GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public))
            {
                if (m.Name == method && m.GetParameters().Length == args.Length)
                {
                    info = m;
                }
            }
            if (info == null)
            {
                throw new MissingMethodException(typeof(Main).Name, method);
            }
            return info.Invoke(Main, args);
        }

        public T Field<T>(string name)
        {
            for (Type type = typeof(Main); type != null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    return (T)field.GetValue(Main);
                }
            }
            throw new MissingFieldException(typeof(Main).Name, name);
        }

        public PropsProvider Settings
        {
            get { return Main.GetProvider(); }
        }

        public AlnoZa.Controls.Dl2View List
        {
            get { return Field<AlnoZa.Controls.Dl2View>("downloadList"); }
        }

        /// <summary>Adds URLs the way Paste does (Main.UrlInput LoadUrlList).</summary>
        public void Paste(string urls)
        {
            Call("LoadUrlList", urls, true, false, true, false, false);
        }

        /// <summary>Waits, pumping messages, until the list has an item in the state.</summary>
        public DliItem WaitForItem(Func<DliItem, bool> condition, int timeoutMs = 60000)
        {
            DliItem found = null;
            TestEnvironment.WaitFor(() =>
            {
                foreach (DliItem item in List.Items.ToArray())
                {
                    if (condition(item))
                    {
                        found = item;
                        return true;
                    }
                }
                return false;
            }, timeoutMs);
            return found;
        }
    }

    /// <summary>Runs posted and sent callbacks on the thread of one window.</summary>
    internal sealed class UiContext : System.Threading.SynchronizationContext
    {
        private readonly Control control;

        public UiContext(Control control)
        {
            this.control = control;
        }

        public override void Post(System.Threading.SendOrPostCallback d, object state)
        {
            control.BeginInvoke(d, state);
        }

        public override void Send(System.Threading.SendOrPostCallback d, object state)
        {
            control.Invoke(d, state);
        }

        public override System.Threading.SynchronizationContext CreateCopy()
        {
            return this;
        }
    }
}
