/*
 * Gives the main window a fixed-width maximized layout, launches an external settings tool when a
 * registry flag allows it, and manages the download queue. The settings launch waits until no
 * process named "helper-process" is running, asking the user between checks. The queue members
 * share connectionInfo (queued items, current item, pending URLs) and the downloadList control.
 * AddDownloadItem places each new entry relative to connectionInfo.CurrentItem, and
 * ClearDownloadItems resets that anchor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;
using Microsoft.Win32;
using System.Xml.Serialization;

using System.Security.Cryptography;
using System.Threading;

using System.Drawing.Imaging;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

using AlnoZa.AppFx;
using AlnoZa.AppFxApi;
using AlnoZa.Controls;
using AlnoZa.Resources;
using AlnoZa.Utils;

namespace FreeAllDownload
{
    public partial class Main : DvsMain
    {
        /// <summary>
        /// Handles WM_GETMINMAXINFO by copying the MINMAXINFO from lParam into a managed struct,
        /// changing it, and copying it back. Windows only sees the changes after StructureToPtr
        /// writes them back. Width is pinned to MaximizedModeMaxWidth for the maximized, minimum
        /// and maximum track sizes, so the user can only resize vertically, between 530 and 1280
        /// pixels.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnGetMinMaxInfo(IntPtr hwnd, IntPtr IParam)
        {
            // https://learn.microsoft.com/en-us/windows/win32/winmsg/wm-getminmaxinfo
            // https://learn.microsoft.com/en-us/windows/win32/api/winuser/ns-winuser-minmaxinfo

            MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(IParam, typeof(MINMAXINFO));
            IntPtr monHndl = WinApiGraphics.MonitorFromWindow(hwnd, 2 /*MONITOR_DEFAULTTONEAREST*/);
            // If no monitor handle comes back, the struct is written back unchanged.
            if (monHndl != IntPtr.Zero)
            {
                var monInfo = new WinApiGraphics.MONITORINFO();
                WinApiGraphics.GetMonitorInfo(monHndl, ref monInfo);
                mmi.ptMaxPosition.X = MaximizedModeLeft;
                mmi.ptMaxPosition.Y = 0;
                mmi.ptMaxSize.X = MaximizedModeMaxWidth;
                // The height is taken from the primary screen, not from the window's monitor. For
                // example, a 1080-pixel-high primary screen gives a maximized height of 1044.
                mmi.ptMaxSize.Y = Screen.PrimaryScreen.Bounds.Height - 36;
                mmi.ptMaxTrackSize = new POINT(MaximizedModeMaxWidth, 1280);
                mmi.ptMinTrackSize = new POINT(MaximizedModeMaxWidth, 530);
            }
            Marshal.StructureToPtr(mmi, IParam, true);
        }

        /// <summary>
        /// Returns true only when the hardwareSubsystemEnable value under the HKLM DVS_REG_ROOT key
        /// equals 1. A missing key or value gives false. The cast expects an integer value; any
        /// other type throws, and RunSetupWhenIdle catches and logs it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsFlagSetInRegistry()
        {
            bool result = false;
            RegistryKey subKey = Registry.LocalMachine.OpenSubKey(Programs.DVS_REG_ROOT, false);
            if (subKey == null)
            {
                return result;
            }
            object regValue = subKey.GetValue("hardwareSubsystemEnable");
            if (regValue == null)
            {
                return result;
            }
            result = (int)regValue == 1;
            return result;
        }

        /// <summary>
        /// Scans every running process for one named "helper-process", compared case-insensitively,
        /// and stops at the first match.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool checkIfDwnldRunning()
        {
            bool result = false;
            string processName = "";
            Process[] processes = Process.GetProcesses();
            for (int i = 0; i < processes.Length; i++)
            {
                // Reading ProcessName can throw for a process that has exited since the snapshot.
                // Such processes are skipped so the scan continues.
                try
                {
                    processName = processes[i].ProcessName;
                    if (String.IsNullOrEmpty(processName))
                    {
                        continue;
                    }
                    if (String.Compare(processName, "helper-process", true) == 0)
                    {
                        result = true;
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        /// <summary>
        /// Returns 2 if either executable is missing from the CommonBin folder. Otherwise it
        /// returns the tool's exit code, the native error code when the launch raises
        /// Win32Exception, or 13 for any other exception. Blocks the calling thread until the tool
        /// exits.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int RunSetupTool()
        {
            string program;
            string helperProgram;
            Int32 exitCode;
            StringBuilder comdl;

            program = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin), Programs.ToolID.SettingsHelper.ToString() + ".exe");
            helperProgram = Path.Combine(FileUtils.GetDvsPath(FileUtils.DvsFolderType.CommonBin), Programs.ToolID.insthpr.ToString() + ".exe");
            if (DvsMain.Log.IsTraceEnabled)
            {
                DvsMain.Log.Trace("before fileCmdLine.Clear()" + program);
                DvsMain.Log.Trace("helper program: " + helperProgram);
            }
            if (!File.Exists(program))
            {
                if (DvsMain.Log.IsErrorEnabled)
                {
                    DvsMain.Log.Error("Settings program not found: " + program + ", skipping");
                }
                return 2;
            }
            if (!File.Exists(helperProgram))
            {
                if (DvsMain.Log.IsErrorEnabled)
                {
                    DvsMain.Log.Error("Helper program not found: " + helperProgram + ", skipping");
                }
                return 2;
            }

            exitCode = 0;
            comdl = new StringBuilder();
            // Builds the arguments as: -UWPSettings "<CommonBin>\insthpr.exe" -UWPDownload. The
            // quotes keep a helper path containing spaces as one argument.
            comdl.Append("-UWPSettings ");
            comdl.Append("\"");
            comdl.Append(helperProgram);
            comdl.Append("\" ");
            comdl.Append("-UWPDownload");
            try
            {
                ProcessStartInfo processStartInfo = new ProcessStartInfo();
                processStartInfo.FileName = program;
                processStartInfo.Arguments = comdl.ToString();
                Process process = Process.Start(processStartInfo);
                process.WaitForExit();
                exitCode = process.ExitCode;
            }
            catch (Win32Exception we)
            {
                exitCode = we.NativeErrorCode;
                if (DvsMain.Log.IsErrorEnabled)
                {
                    DvsMain.Log.Error("Error launch program: " + program + " Win32Exception: " + we.ToString());
                }
            }
            catch (Exception e)
            {
                exitCode = 13;
                if (DvsMain.Log.IsErrorEnabled)
                {
                    DvsMain.Log.Error("Error launch program: " + program + " Exception: " + e.ToString());
                }
            }
            comdl.Length = 0;
            comdl.Capacity = 0;
            return exitCode;
        }

        /// <summary>
        /// Does nothing unless the registry flag is set. If "helper-process" is running, it shows
        /// an OK/Cancel box. Each OK waits 200 ms and checks again, and Cancel gives up without
        /// launching. Any exception, including from the registry read, is logged rather than
        /// propagated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void RunSetupWhenIdle()
        {
            try
            {
                if (IsFlagSetInRegistry())
                {
                    bool canRun = false;
                    if (!checkIfDwnldRunning())
                    {
                        canRun = true;
                    }
                    else
                    {
                        string programName = Programs.GetHumanName(Id);
                        string message = (string)GetInternetExplorerClosedMessage();
                        DialogResult res = MessageBox.Show(message, programName, MessageBoxButtons.OKCancel);
                        // The loop ends only when the process is gone (canRun set) or the user
                        // picks anything other than OK.
                        while (res == DialogResult.OK)
                        {
                            Thread.Sleep(200);
                            if (!checkIfDwnldRunning())
                            {
                                canRun = true;
                                break;
                            }
                            res = MessageBox.Show(message, programName, MessageBoxButtons.OKCancel);
                        }
                    }

                    if (canRun)
                    {
                        int res = RunSetupTool();
                        // Any non-zero result is logged: a missing file (2), the tool's own
                        // failure code, or a launch error.
                        if (res != 0 && DvsMain.Log.IsErrorEnabled)
                        {
                            DvsMain.Log.Error("SetRegistryVal error " + res.ToString());
                        }
                    }
                }
            }
            catch (Exception e1)
            {
                if (DvsMain.Log.IsErrorEnabled)
                {
                    DvsMain.Log.Error("AskCaptchaSolver->IsAuthForCaptchaSolver error " + e1.ToString());
                }
            }
        }

        /// <summary>
        /// Does nothing when connectionInfo has no pending URLs. Otherwise it joins them into one
        /// string and passes it to LoadUrlList.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenSelectedItem()
        {
            if (connectionInfo.GetPendingUrls().Count <= 0)
            {
                return;
            }
            string urls = connectionInfo.JoinUrls();
            LoadUrlList(urls, true, false, true, true, false);
        }

        /// <summary>
        /// Overwrites the file DownloadListFileName in the configured output folder with one URL
        /// per line, using "\n" endings. Items are written from last to first, so a list A, B, C
        /// produces "C\nB\nA\n". Failures are only logged at debug level.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveDownloadList2()
        {
            try
            {
                String dFile = Path.Combine(GetProvider().getString(Defs.PN.OutputFolder.ToString()), DownloadListFileName);
                int count = downloadList.Items.Count;
                StringBuilder stBu = new StringBuilder();
                for (int i = count - 1; i >= 0; i--)
                {
                    stBu.AppendFormat("{0}\n", downloadList.Items[i].Url);
                }
                StreamWriter sw = new StreamWriter(dFile);
                sw.Write(stBu.ToString());
                sw.Close();
                stBu.Length = 0;
                stBu.Capacity = 0;
            }
            catch (Exception e)
            {
                DvsMain.Log.Debug("Save list error: " + e.ToString());
            }
        }

        /// <summary>
        /// Persists connectionInfo state. When SaveHistory is false, SaveState runs synchronously
        /// on the caller's thread and returns. Otherwise it runs on a new thread and this method
        /// returns at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartDownloadThread()
        {
            Thread saveDListThr;
            if (DvsMain.Log.IsDebugEnabled)
            {
                DvsMain.Log.Debug("StartSaverThrTimer");
            }
            if (GetProvider().getBool(PropertyNames.SaveHistory.ToString()) == false)
            {
                connectionInfo.SaveState();
                return;
            }
            saveDListThr = new Thread(new ThreadStart(connectionInfo.SaveState));
            saveDListThr.Start();
        }

        /// <summary>
        /// Ignores an item already in QueueItems (IndexOf match). A new item is appended to the
        /// queue, moved in downloadList next to the current item, and then made the current item,
        /// so the next addition is placed relative to it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddDownloadItem(DliItem el)
        {
            DvsMain.Log.Debug("AddDownloadItem");
            try
            {
                if (connectionInfo.QueueItems.IndexOf(el) >= 0)
                {
                    return;
                }
                connectionInfo.QueueItems.Add(el);
                // Queue membership is checked and extended outside the lock; only the list
                // reordering and CurrentItem update are serialized on syncLock2.
                lock (syncLock2)
                {
                    int ii = downloadList.Items.IndexOf(el);
                    int ind;
                    if (connectionInfo.CurrentItem != null)
                    {
                        // With no current item, the anchor is the list count, so the offset is
                        // computed from the end of the list.
                        ind = downloadList.Items.IndexOf((DliItem)connectionInfo.CurrentItem);
                    }
                    else
                    {
                        ind = downloadList.Items.Count;
                    }
                    DvsMain.Log.Debug("AddLink " + ind + " " + ii);
                    // The move is skipped when el is not in downloadList (ii is -1) or the current
                    // item is not in it (ind is -1). For example, with the current item at 5 and
                    // el at 8, Move gets 5 - 8 - 1 = -4.
                    if (ind >= 0 && ii >= 0)
                    {
                        downloadList.Items.Move(el, ind - ii - 1);
                    }
                    connectionInfo.CurrentItem = el;
                }
            }
            catch (Exception e)
            {
                DvsMain.Log.Debug("AddDownloadItem error: " + e.ToString());
            }
        }

        /// <summary>
        /// Removes every queued item from downloadList, passing false to Remove, and clears
        /// CurrentItem so the next AddDownloadItem anchors on the list count. Entries stay in
        /// QueueItems, so AddDownloadItem still treats them as duplicates. This runs without taking
        /// syncLock2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearDownloadItems()
        {
            foreach (DliItem item in connectionInfo.QueueItems)
            {
                downloadList.Items.Remove(item, false);
            }
            connectionInfo.CurrentItem = null;
        }
    }
}
