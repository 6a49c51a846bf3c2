/*
 * Runs the application as a single instance, using a named mutex to decide whether this process
 * becomes the running instance or only hands its command line to one that is already running. The
 * first instance shows a splash image, builds the main form, may pass it a URL taken from the
 * command line, and runs the message loop. Startup exceptions other than CaughtAndHandledException
 * end in an error dialog. A later launch finds another process with the same name, sends it the
 * joined arguments through WM_COPYDATA, brings its window forward and exits. The remaining members
 * are one-line wrappers over framework calls that Main uses at each step.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AlnoZa.Utils;
using AlnoZa.AppFxApi;
using AlnoZa.Resources;
using AlnoZa.DialogForms;

namespace StartupLauncher {
    internal static class StartupHelper {
        /// <summary>
        /// Win32 message number for WM_COPYDATA; its lParam points to a COPYDATASTRUCT that the
        /// receiving window reads.
        /// </summary>
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Holds the Mutex for the whole run, so the named kernel object stays open and later
        /// launches see createdNew as false.
        /// </summary>
        private static object instanceMutex;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [STAThread]
        internal static void Main() {
            // createCrashHandler fills this value through ref; Main does not read it again.
            nint crashHandler = default;
            AlnoZa.Utils.SystemHelper.createCrashHandler(ref crashHandler);
            // Both settings must be applied before the first window exists;
            // SetCompatibleTextRenderingDefault throws InvalidOperationException once a window has
            // been created.
            ApplyVisualStyles();
            SetTextRenderingCompatibility(false);
            ReleaseResources();

            // GetCommandLineArgs puts the executable path at index 0, so real arguments start at
            // index 1.
            string[] args = (string[])GetCommandArgs();
            // The executing assembly's simple name serves as the mutex prefix, as the process name
            // to match, and as the key for the dialog texts.
            string programName = (string)GetAssemblyNameText(GetAssemblyName(GetCurrentAssembly()));
            AlnoZa.Utils.Splash splash = null;
            // Every launch with the same assembly name builds the same mutex name, so all of them
            // contend for one object.
            string mutexName = (string)ConcatStrings(programName, StringTable.StringTable.GetString(47918));
            bool createdNew = true;
            // createdNew is true only when this call created the named mutex; if another process
            // already holds it, this launch takes the forwarding path below.
            instanceMutex = new Mutex(true, mutexName, out createdNew);

            if (createdNew) {
                try {
                    // A missing resource or unreadable image is swallowed so startup goes on;
                    // splash then stays null, which the later null checks allow for.
                    splash = AlnoZa.Utils.Splash.ShowSplash(programName, new System.Drawing.Bitmap((System.IO.Stream)OpenManifestResource(ResolveType(typeof(AlnoZa.Resources.CommonData).TypeHandle).Assembly, StringTable.StringTable.GetString(47932))));
                }
                catch {
                }

                FreeAllDownload.Main x;
                try {
                    x = new FreeAllDownload.Main();
                    x.SetSplash(splash);

                    // Only the first real argument is considered; any others are ignored here.
                    if (args.Length > 1) {
                        string run = args[1];
                        // IndexOf returns 0 only when the text starts with the prefix, so an
                        // argument becomes the URL unless it begins with either table string. For
                        // example, with a prefix "x", the argument "abc" gives -1 and is stored.
                        if (IndexOfText(run, StringTable.StringTable.GetString(48022)) != 0 &&
                            IndexOfText(run, StringTable.StringTable.GetString(48048)) != 0) {
                            x.m_sUrlFromTheCommandLine = run;
                        }
                    }

                    // Application.Run blocks until the main form closes, so exceptions from
                    // constructing the form or from the run itself reach the handlers below.
                    RunApplication(x);
                }
                catch (AlnoZa.AppFxApi.CaughtAndHandledException) {
                    // The splash can still be open when startup fails, so it is closed before any
                    // dialog appears.
                    if (splash != null) {
                        CloseForm(splash);
                    }
                    x = null;
                }
                catch (System.TypeLoadException tle) {
                    if (splash != null) {
                        CloseForm(splash);
                    }
                    // The dialog text is the system error title, then a table string, then the
                    // exception message, shown in SystemError mode.
                    string sMessage = (string)JoinThreeStrings(GetSystemErrorTitle(), StringTable.StringTable.GetString(48068), GetExceptionMessage(tle));
                    ShowRetCodeForm scf = new ShowRetCodeForm(Programs.GetHumanName(programName), sMessage, ShowRetCodeForm.Mode.SystemError);
                    SetFormIcon(scf, FreeAllDownload.Properties.Resources.main_icon);
                    scf.ShowModal(null);
                }
                catch (System.Exception ex) {
                    if (splash != null) {
                        CloseForm(splash);
                    }
                    // Any other exception uses InternalError mode and also passes the program page
                    // URL substring to the dialog.
                    ShowRetCodeForm scf = new ShowRetCodeForm(Programs.GetHumanName(programName), (string)GetExceptionMessage(ex), ShowRetCodeForm.Mode.InternalError);
                    scf.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring(programName);
                    SetFormIcon(scf, FreeAllDownload.Properties.Resources.main_icon);
                    scf.ShowModal(null);
                }
                // The first instance returns here and never reaches the forwarding code.
                return;
            }

            nint targetWindow = System.IntPtr.Zero;
            System.Diagnostics.Process[] processes = (System.Diagnostics.Process[])GetAllProcesses();
            foreach (System.Diagnostics.Process process in processes) {
                // Names are lowercased before comparing; ProcessName has no ".exe" extension, so a
                // match needs the executable to carry the assembly name.
                if (!TextEquals(ToLowerText(GetProcessName(process)), ToLowerText(programName))) {
                    continue;
                }
                // This process also matches by name, so its own Id is skipped.
                if (GetProcessId(process) == GetProcessId(GetCurrentProcessInfo())) {
                    continue;
                }
                // The loop stops at the first other match even if its MainWindowHandle is zero, in
                // which case nothing is sent.
                targetWindow = GetMainWindowHandle(process);
                break;
            }

            if (IsDifferentHandle(targetWindow, System.IntPtr.Zero)) {
                string commandLine = "";
                // Every argument, including the executable path at index 0, is followed by the
                // separator; args {"a.exe","u"} with separator s gives "a.exe" + s + "u" + s.
                foreach (string arg in args) {
                    commandLine = (string)JoinThreeStrings(commandLine, arg, StringTable.StringTable.GetString(48074));
                }

                // The encoded bytes are used only for their count.
                byte[] bytes = (byte[])EncodeToBytes(GetDefaultEncoding(), commandLine);
                int length = bytes.Length;
                AlnoZa.Utils.WinApi.COPYDATASTRUCT copyData = default;
                copyData.dwData = ToIntPtr(100);
                copyData.lpData = commandLine;
                // cbData is the encoded byte count plus one for a terminating null.
                copyData.cbData = length + 1;
                // SendMessage waits until the target window has handled the message, so the data
                // is delivered before the focus change.
                AlnoZa.Utils.WinApi.SendMessage(targetWindow, WM_COPYDATA, 0, ref copyData);
                AlnoZa.Utils.WinApi.SetForegroundWindow(targetWindow);
            }

            // No message loop was started in this path, so Main returns right after this call.
            ExitApplication();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ApplyVisualStyles() { Application.EnableVisualStyles();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetTextRenderingCompatibility(bool e) { Application.SetCompatibleTextRenderingDefault(e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ReleaseResources() {
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCommandArgs() { return Environment.GetCommandLineArgs();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentAssembly() { return System.Reflection.Assembly.GetExecutingAssembly();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object e) { return ((System.Reflection.Assembly)e).GetName();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAssemblyNameText(object e) { return ((System.Reflection.AssemblyName)e).Name;
        }

        /// <summary>
        /// String concatenation treats a null operand as empty.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object e, object m) { return (string)e+(string)m;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static System.Type ResolveType(System.RuntimeTypeHandle e) { return System.Type.GetTypeFromHandle(e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object OpenManifestResource(object e, object m) { return ((System.Reflection.Assembly)e).GetManifestResourceStream((string)m);
        }

        /// <summary>
        /// String.IndexOf(string) compares using the current culture, and it returns 0 for an empty
        /// search string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object e, object m) { return ((string)e).IndexOf((string)m);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void RunApplication(object e) { Application.Run((System.Windows.Forms.Form)e);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CloseForm(object e) { ((System.Windows.Forms.Form)e).Close();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetSystemErrorTitle() { return CommonData.SystemError;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object e) { return ((System.Exception)e).Message;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object JoinThreeStrings(object e, object m, object o) { return (string)e+(string)m+(string)o;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(object e, object m) { ((System.Windows.Forms.Form)e).Icon = (System.Drawing.Icon)m;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetAllProcesses() { return Process.GetProcesses();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object e) { return ((System.Diagnostics.Process)e).ProcessName;
        }

        /// <summary>
        /// ToLower uses the current culture's casing rules.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object e) { return ((string)e).ToLower();
        }

        /// <summary>
        /// String.Equals(string) compares ordinally, so both sides are lowercased first.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool TextEquals(object e, object m) { return ((string)e).Equals((string)m);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetProcessId(object e) { return ((System.Diagnostics.Process)e).Id;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcessInfo() { return Process.GetCurrentProcess();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static nint GetMainWindowHandle(object e) { return ((System.Diagnostics.Process)e).MainWindowHandle;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsDifferentHandle(System.IntPtr e, nint m) { return e!=m;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetDefaultEncoding() { return Encoding.Default;
        }

        /// <summary>
        /// Encoding.Default depends on the runtime: the system ANSI code page on .NET Framework,
        /// UTF-8 on .NET Core and later.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EncodeToBytes(object e, object m) { return ((System.Text.Encoding)e).GetBytes((string)m);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static nint ToIntPtr(int e) { return (System.IntPtr)e;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void ExitApplication() { Application.Exit();
        }
    }
}
