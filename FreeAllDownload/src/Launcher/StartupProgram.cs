/*
 * Starts the application as a single instance, with a named mutex built from the assembly name
 * deciding whether this process is the first. A later process finds the running one by process
 * name, sends it its own command line in a COPYDATASTRUCT message, brings its window to the front
 * and exits. The first process shows a splash bitmap, builds the main form, passes it the splash
 * and an optional URL argument, and runs the message loop. It reports startup exceptions in a
 * dialog, and the small methods below each wrap one cast, call or constant behind a NoInlining
 * boundary.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Drawing;
using System.Runtime.CompilerServices;
using AlnoZa.Utils;
using AlnoZa.DialogForms;
using AlnoZa.AppFxApi;

namespace Launcher
{
    static class StartupProgram
    {
        /// <summary>
        /// Kept in a static field so the mutex object stays reachable while the process runs;
        /// nothing here releases it, so ownership lasts until the process exits.
        /// </summary>
        static Mutex instanceMutex;

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Run()
        {
IntPtr crashHandler = IntPtr.Zero;
AlnoZa.Utils.SystemHelper.createCrashHandler(ref crashHandler);
EnableVisualStyles();
// This must run before any control is created, which is why it comes before the splash and the
// main form.
SetTextRenderingCompatibility(false);
InitializeHost();
// Element 0 is the program path, so a user-supplied URL, if any, is at index 1.
string[] args = (string[])Environment.GetCommandLineArgs();
string programName = (string)((AssemblyName)Assembly.GetExecutingAssembly().GetName()).Name;
FreeAllDownload.Main mainForm = null;
Splash splash = null;
string mutexName = programName + "-mutex";
bool createdNew = true;
// initiallyOwned is true, so the first process owns the mutex at once; createdNew comes back false
// when another process already created a mutex with this name.
instanceMutex = new Mutex(true, mutexName, out createdNew);
if (!createdNew) {
	IntPtr hWnd = IntPtr.Zero;
	Process[] processes = Process.GetProcesses();
	// Process names are compared case-insensitively and this process's own Id is skipped; the
	// first match wins. If that match's MainWindowHandle is zero, nothing is forwarded.
	for (int i = 0; i < processes.Length; i++) {
		if (processes[i].ProcessName.ToLower().Equals(programName.ToLower())) {
			if (processes[i].Id != Process.GetCurrentProcess().Id) {
				hWnd = processes[i].MainWindowHandle;
				break;
			}
		}
	}
	if (hWnd != IntPtr.Zero) {
		string commandLine = "";
		for (int i = 0; i < args.Length; i++) {
			commandLine = commandLine + args[i] + " ";
		}
		WinApi.COPYDATASTRUCT copyData = new WinApi.COPYDATASTRUCT();
		copyData.dwData = (IntPtr)100;
		copyData.lpData = commandLine;
		// The size adds one byte for the terminating null to the default-encoding byte count; the
		// 17-character string above in a single-byte code page gives 18.
		copyData.cbData = Encoding.Default.GetBytes(commandLine).Length + 1;
		// SendMessage waits until the other window has handled the message, so the data is read
		// before this process goes on.
		WinApi.SendMessage(hWnd, 74, 0, ref copyData);

		WinApi.SetForegroundWindow(hWnd);
	}

	// No message loop exists yet, so Run simply returns and this process ends without a window.
	ExitApplication();
} else {
  try {
    // Any failure while loading or showing the splash is ignored and leaves splash null, which is
    // why each catch below checks it before closing.
    splash = Splash.ShowSplash(programName, new Bitmap(typeof(global::AlnoZa.Resources.CommonData).Assembly.GetManifestResourceStream("AlnoZa.Resources.main_splash.bmp")));
  } catch {
  }
  try {
    mainForm = new FreeAllDownload.Main();
    mainForm.SetSplash(splash);
    if (args.Length > 1) {
	    String argument = args[1];
	    if (argument.IndexOf("FindUrlInClipboard") != 0 && argument.IndexOf("TranslateUrlInClipboard") != 0) {
		    mainForm.m_sUrlFromTheCommandLine = argument;
	    }
    }
    Application.Run(mainForm);

  } catch (CaughtAndHandledException) {
    if (splash != null) {
      CloseForm(splash);
    }
  } catch (System.TypeLoadException ex) {
    // A type that failed to load is reported as a system error: the resource title, a newline,
    // then the exception text.
    if (splash != null) {
      CloseForm(splash);
    }
    String message = global::AlnoZa.Resources.CommonData.SystemError + Environment.NewLine + ex.Message;
    ShowRetCodeForm k = new ShowRetCodeForm(Programs.GetHumanName(programName), message, ShowRetCodeForm.Mode.SystemError);
    k.Icon = global::FreeAllDownload.Properties.Resources.main_icon;
    k.ShowModal(null);

  } catch (Exception ex) {
    if (splash != null) {
      CloseForm(splash);
    }
    ShowRetCodeForm k = new ShowRetCodeForm(Programs.GetHumanName(programName), ex.Message, ShowRetCodeForm.Mode.InternalError);
    // Unlike the type-load case, the internal-error dialog also gets a program page URL substring
    // for this program name.
    k.ProgramPageUrlSubstring = Programs.GetProgramPageUrlSubstring(programName);
    k.Icon = global::FreeAllDownload.Properties.Resources.main_icon;
    k.ShowModal(null);
  }
}
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void EnableVisualStyles()
        {
Application.EnableVisualStyles();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTextRenderingCompatibility(bool e)
        {
Application.SetCompatibleTextRenderingDefault(e);

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void InitializeHost()
        {
hLOo41OoMCq8qWjowA.th1Ibv0eyuMCKOgEsa.Yw4tjx6zGDLfF();

        }


        /// <summary>
        /// Returns the array as object, so callers must cast it back to string[].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCommandLineArgs()
        {
return Environment.GetCommandLineArgs();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExecutingAssembly()
        {
return Assembly.GetExecutingAssembly();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyName(object e)
        {
// These wrappers take object parameters and cast them, so an argument of the wrong type throws
// InvalidCastException.
return ((Assembly)e).GetName();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetAssemblyShortName(object e)
        {
return ((AssemblyName)e).Name;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatStrings(object e, object m)
        {
return (string)e + (string)m;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static global::System.Type GetTypeFromHandle(RuntimeTypeHandle e)
        {
return Type.GetTypeFromHandle(e);

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetManifestResourceStream2(object e, object m)
        {
return ((Assembly)e).GetManifestResourceStream((string)m);

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int IndexOfText(object e, object m)
        {
// Returns 0 for a prefix match and -1 when the text is absent, which is what Run tests for.
return ((String)e).IndexOf((string)m);

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RunForm(object e)
        {
Application.Run((Form)e);

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void CloseForm(object e)
        {
((Form)e).Close();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetSystemErrorTitle()
        {
return global::AlnoZa.Resources.CommonData.SystemError;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetExceptionMessage(object e)
        {
return ((Exception)e).Message;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ConcatThreeStrings(object e, object m, object o)
        {
return (string)e + (string)m + (string)o;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFormIcon(object e, object m)
        {
((Form)e).Icon = (Icon)m;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcesses()
        {
return Process.GetProcesses();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetProcessName(object e)
        {
return ((Process)e).ProcessName;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object ToLowerText(object e)
        {
return ((String)e).ToLower();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TextEquals(object e, object m)
        {
// Compares case-sensitively; Run lowers both names first to ignore case.
return ((String)e).Equals((string)m);

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetProcessId(object e)
        {
return ((Process)e).Id;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetCurrentProcess()
        {
return Process.GetCurrentProcess();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr GetMainWindowHandle(object e)
        {
return ((Process)e).MainWindowHandle;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HandleDiffers(IntPtr e, IntPtr m)
        {
// True when the handles differ, e.g. a found window handle against IntPtr.Zero.
return e != m;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetDefaultEncoding()
        {
return Encoding.Default;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static object GetEncodedBytes(object e, object m)
        {
return ((Encoding)e).GetBytes((string)m);

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static IntPtr ToIntPtr(int e)
        {
// Converts an int the same way Run builds dwData.
return (IntPtr)e;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ExitApplication()
        {
// Ends the message loops on all threads.
Application.Exit();

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
// Returns a constant, independent of any state.
return true;

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
return false;

        }
    }
}
