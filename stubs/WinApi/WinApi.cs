// Stand-in for the Win32 user32/uxtheme calls of AlnoZa.Utils.WinApi, WinApiGraphics and NativeMethods: there is no user32 under Mono, so each call is done with managed Windows Forms (messages go to the target window's WndProc in this process, the clipboard viewer polls the clipboard, monitors are Screen objects).
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AlnoZa.AppFx.WinAPI;

namespace AlnoZa.AppFx.WinAPI
{
    /// <summary>Delivers window messages to the windows of this process, as SendMessage would.</summary>
    public static class WindowMessages
    {
        public const int WM_DRAWCLIPBOARD = 0x0308;

        private static readonly MethodInfo wndProc = typeof(Control).GetMethod("WndProc",
            BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(Message).MakeByRefType() }, null);

        /// <summary>Runs the message through the window's WndProc on its own thread; zero when no such window exists here.</summary>
        public static IntPtr Send(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            Control target = Control.FromHandle(hWnd);
            if (target == null)
            {
                return IntPtr.Zero;
            }
            if (target.InvokeRequired)
            {
                return (IntPtr)target.Invoke(new Func<IntPtr>(delegate { return Send(hWnd, msg, wParam, lParam); }));
            }
            object[] args = { Message.Create(hWnd, msg, wParam, lParam) };
            wndProc.Invoke(target, args);
            return ((Message)args[0]).Result;
        }

        /// <summary>
        /// Sends WM_DRAWCLIPBOARD to the window each time the clipboard's text changes, starting
        /// with the text there now, for as long as the window exists. Call it on the window's thread.
        /// </summary>
        public static void WatchClipboard(IntPtr hWnd)
        {
            Timer timer = new Timer();
            string lastText = null;
            timer.Interval = 1000;
            timer.Tick += delegate
            {
                if (Control.FromHandle(hWnd) == null)
                {
                    timer.Stop();
                    timer.Dispose();
                    return;
                }
                string text;
                try
                {
                    text = Clipboard.GetText();
                }
                catch (ExternalException)
                {
                    return;
                }
                if (text != lastText)
                {
                    lastText = text;
                    Send(hWnd, WM_DRAWCLIPBOARD, IntPtr.Zero, IntPtr.Zero);
                }
            };
            timer.Start();
        }
    }
}

namespace AlnoZa.AppFx
{
    public static class NativeMethods
    {
        /// <summary>Nonzero when windows are drawn with visual styles.</summary>
        public static int IsThemeActive()
        {
            return Application.RenderWithVisualStyles ? 1 : 0;
        }
    }
}

namespace AlnoZa.Utils
{
    public static class WinApi
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            [MarshalAs(UnmanagedType.LPStr)]
            public string lpData;
        }

        public static int SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            return (int)WindowMessages.Send(hWnd, msg, wParam, lParam);
        }

        /// <summary>Sends WM_COPYDATA: the structure is handed to the window in unmanaged memory, as Windows does.</summary>
        public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref COPYDATASTRUCT lParam)
        {
            IntPtr data = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(COPYDATASTRUCT)));
            try
            {
                Marshal.StructureToPtr(lParam, data, false);
                return (int)WindowMessages.Send(hWnd, msg, (IntPtr)wParam, data);
            }
            finally
            {
                Marshal.DestroyStructure(data, typeof(COPYDATASTRUCT));
                Marshal.FreeHGlobal(data);
            }
        }

        /// <summary>Activates the window when it belongs to this process.</summary>
        public static bool SetForegroundWindow(IntPtr hWnd)
        {
            Form form = Control.FromHandle(hWnd) as Form;
            if (form == null)
            {
                return false;
            }
            form.BeginInvoke(new MethodInvoker(form.Activate));
            return true;
        }

        public static Point GetCursorPos()
        {
            return Cursor.Position;
        }

        /// <summary>Adds the window to the clipboard viewers; returns the next viewer in the chain, which is none here.</summary>
        public static int SetClipboardViewer(int hWndNewViewer)
        {
            WindowMessages.WatchClipboard((IntPtr)hWndNewViewer);
            return 0;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINT
    {
        public int X;
        public int Y;

        public POINT(int x, int y)
        {
            X = x;
            Y = y;
        }
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MINMAXINFO
    {
        public POINT ptReserved;
        public POINT ptMaxSize;
        public POINT ptMaxPosition;
        public POINT ptMinTrackSize;
        public POINT ptMaxTrackSize;
    }

    /// <summary>Monitors are the Screen objects; a monitor handle is the screen's index plus one.</summary>
    public static class WinApiGraphics
    {
        private const uint MONITORINFOF_PRIMARY = 1;

        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;

            public RECT(Rectangle r)
            {
                Left = r.Left;
                Top = r.Top;
                Right = r.Right;
                Bottom = r.Bottom;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        /// <summary>The monitor showing the window (the nearest one; the flags are not needed for that).</summary>
        public static IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags)
        {
            Screen screen = Screen.FromHandle(hwnd);
            Screen[] screens = Screen.AllScreens;
            for (int i = 0; i < screens.Length; i++)
            {
                if (screens[i].DeviceName == screen.DeviceName)
                {
                    return (IntPtr)(i + 1);
                }
            }
            return IntPtr.Zero;
        }

        public static bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi)
        {
            int index = (int)hMonitor - 1;
            Screen[] screens = Screen.AllScreens;
            if (index < 0 || index >= screens.Length)
            {
                return false;
            }
            lpmi.cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            lpmi.rcMonitor = new RECT(screens[index].Bounds);
            lpmi.rcWork = new RECT(screens[index].WorkingArea);
            lpmi.dwFlags = screens[index].Primary ? MONITORINFOF_PRIMARY : 0;
            return true;
        }
    }
}
