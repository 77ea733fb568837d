using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using UILibrary.Properties;

namespace UILibrary
{
    public static partial class CommonFunctions
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOW = 5;
        private const int GWL_HWNDPARENT = -8;

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong32(IntPtr hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr")]
        private static extern IntPtr SetWindowLongPtr64(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// The program Photoshop ran from, kept when ClosePhotoshop ends it so that it can be
        /// started again.
        /// </summary>
        private static string m_PhotoshopPath;

        /// <summary>
        /// The main window of the running Photoshop, or IntPtr.Zero when there is none or it is
        /// hidden.
        /// </summary>
        public static IntPtr GetPhotoshop()
        {
            foreach (Process process in GetPhotoshopProcesses())
            {
                if (process.MainWindowHandle != IntPtr.Zero)
                {
                    return process.MainWindowHandle;
                }
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// Makes Photoshop's main window the owner of window, so that it stays above Photoshop and
        /// goes with it.
        /// </summary>
        public static void AttachToPhotoshop(Window window)
        {
            new WindowInteropHelper(window).Owner = GetPhotoshop();
        }

        /// <summary>
        /// Makes Photoshop's main window the owner of another program's window.
        /// </summary>
        public static void AttachToPhotoshop(IntPtr window)
        {
            SetOwner(window, GetPhotoshop());
        }

        /// <summary>
        /// Fuses the program to the app named processName ("photoshop", "ue4editor", ...): its
        /// main window becomes the owner of every window of this program and of the previewer's,
        /// and of Photoshop's when the app is another one.
        /// </summary>
        public static void AttachAllToProcess(string processName)
        {
            IntPtr owner = IntPtr.Zero;
            foreach (Process process in Process.GetProcesses())
            {
                if (ProcessNameOf(process).Equals(processName, StringComparison.OrdinalIgnoreCase) && process.MainWindowHandle != IntPtr.Zero)
                {
                    owner = process.MainWindowHandle;
                    break;
                }
            }
            if (owner == IntPtr.Zero)
            {
                return;
            }

            foreach (Window window in Application.Current.Windows)
            {
                new WindowInteropHelper(window).Owner = owner;
            }
            Process previewer = GetPreviewerProcess();
            if (previewer != null && !previewer.HasExited)
            {
                SetOwner(previewer.MainWindowHandle, owner);
            }
            IntPtr photoshop = GetPhotoshop();
            if (photoshop != owner)
            {
                SetOwner(photoshop, owner);
            }
        }

        /// <summary>
        /// Brings Photoshop's window to the front.
        /// </summary>
        public static void ActivatePhotoshop()
        {
            IntPtr photoshop = GetPhotoshop();
            if (photoshop != IntPtr.Zero)
            {
                SetForegroundWindow(photoshop);
            }
        }

        /// <summary>
        /// Brings the window of the app cross-app mode works with (Settings.CrossAppName) to the
        /// front.
        /// </summary>
        public static void ActivateCrossApp()
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (ProcessNameOf(process).Equals(Settings.Default.CrossAppName, StringComparison.OrdinalIgnoreCase) && process.MainWindowHandle != IntPtr.Zero)
                {
                    SetForegroundWindow(process.MainWindowHandle);
                    return;
                }
            }
        }

        /// <summary>
        /// Shows Photoshop's window again after it was hidden.
        /// </summary>
        public static void ShowPhotoshop(IntPtr photoshop)
        {
            if (photoshop != IntPtr.Zero)
            {
                ShowWindow(photoshop, SW_SHOW);
            }
        }

        /// <summary>
        /// Starts Photoshop (the program ClosePhotoshop ended, else the one registered for its
        /// automation), waits until it answers and hides its window.
        /// </summary>
        public static void StarPhotoshopInvisible()
        {
            if (m_PhotoshopPath != null && GetPhotoshopProcesses().Count == 0)
            {
                Process.Start(new ProcessStartInfo(m_PhotoshopPath) { WindowStyle = ProcessWindowStyle.Hidden });
            }

            EvvezoPSWrapper.m_App = null;
            WaitForPhotoshop();

            // The window may show up a little after Photoshop first answers.
            IntPtr photoshop = GetPhotoshop();
            for (int i = 0; i < 10 && photoshop == IntPtr.Zero && GetPhotoshopProcesses().Count > 0; i++)
            {
                Thread.Sleep(500);
                photoshop = GetPhotoshop();
            }
            if (photoshop != IntPtr.Zero)
            {
                ShowWindow(photoshop, SW_HIDE);
                Settings.Default.InvisiblePS = true;
            }
        }

        /// <summary>
        /// Ends every Photoshop process, keeping the program's path for StarPhotoshopInvisible,
        /// and drops the cached application.
        /// </summary>
        public static void ClosePhotoshop()
        {
            foreach (Process process in GetPhotoshopProcesses())
            {
                try
                {
                    if (m_PhotoshopPath == null)
                    {
                        m_PhotoshopPath = process.MainModule.FileName;
                    }
                    process.Kill();
                    process.WaitForExit(10000);
                }
                catch (Exception)
                {
                    // A process that already ended, or that may not be ended, is left as it is.
                }
            }
            EvvezoPSWrapper.m_App = null;
        }

        private static List<Process> GetPhotoshopProcesses()
        {
            var photoshops = new List<Process>();
            foreach (Process process in Process.GetProcesses())
            {
                if (ProcessNameOf(process).ToLower().Contains("photoshop"))
                {
                    photoshops.Add(process);
                }
            }
            return photoshops;
        }

        /// <summary>
        /// The process's name, or "" for one that ended meanwhile.
        /// </summary>
        private static string ProcessNameOf(Process process)
        {
            try
            {
                return process.ProcessName;
            }
            catch (InvalidOperationException)
            {
                return "";
            }
        }

        private static void SetOwner(IntPtr window, IntPtr owner)
        {
            if (window == IntPtr.Zero)
            {
                return;
            }
            if (IntPtr.Size == 8)
                SetWindowLongPtr64(window, GWL_HWNDPARENT, owner);
            else
                SetWindowLong32(window, GWL_HWNDPARENT, owner.ToInt32());
        }
    }
}
