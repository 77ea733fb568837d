using System;
using System.Diagnostics;
using System.IO;
using Microsoft.CSharp.RuntimeBinder;
using UILibrary.Properties;

namespace UILibrary
{
    /// <summary>
    /// Control of the 3D previewer, an outside program that the host window starts and holds as
    /// m_3DO (a Process). The previewer and the scripts meet through files in the "script"
    /// runtime folder: currentProject.dat names the folder the previewer shows,
    /// previewerDoneImpulse.dat changes each time an export for it is finished.
    /// </summary>
    public static partial class CommonFunctions
    {
        /// <summary>
        /// Brings the previewer's window to the front.
        /// </summary>
        public static void ActivatePreviewer()
        {
            Process previewer = GetPreviewerProcess();
            if (previewer != null && !previewer.HasExited && previewer.MainWindowHandle != IntPtr.Zero)
            {
                SetForegroundWindow(previewer.MainWindowHandle);
            }
        }

        /// <summary>
        /// Ends the previewer and every other process of the same program, and marks the previewer
        /// as not visible.
        /// </summary>
        public static void KillAllPreviewerInstances()
        {
            Process previewer = GetPreviewerProcess();
            if (previewer != null)
            {
                string name = ProcessNameOf(previewer);
                if (name != "")
                {
                    foreach (Process instance in Process.GetProcessesByName(name))
                    {
                        EndProcess(instance);
                    }
                }
                EndProcess(previewer);
            }
            Settings.Default.PreviewerIsVisible = false;
        }

        /// <summary>
        /// Tells the previewer which project folder to show.
        /// </summary>
        public static void SetPreviewerProjectPath(string path)
        {
            File.WriteAllText(Path.Combine(GetRuntimePath("script"), "currentProject.dat"), path);
        }

        /// <summary>
        /// Points the previewer at the "previewer" folder beside the active document, or at none
        /// when there is no saved document or it has no such folder.
        /// </summary>
        public static void SolvePreviewerProjectPath()
        {
            string path = "";
            try
            {
                string document = PhotoshopCustomFunctions.GetActiveDocumentFullName();
                if (!string.IsNullOrEmpty(document))
                {
                    string previewer = Path.Combine(Path.GetDirectoryName(document), "previewer");
                    if (Directory.Exists(previewer))
                    {
                        path = previewer;
                    }
                }
            }
            catch (Exception)
            {
                // No Photoshop or no document: the previewer shows no project.
            }
            SetPreviewerProjectPath(path);
        }

        /// <summary>
        /// Signals that an export for the previewer is finished.
        /// </summary>
        public static void PreviewerDoneImpulse()
        {
            File.WriteAllText(Path.Combine(GetRuntimePath("script"), "previewerDoneImpulse.dat"), DateTime.Now.Ticks.ToString());
        }

        /// <summary>
        /// Sends the active document to the previewer as the map mapType, when the previewer is
        /// visible and redraws on tweaks. parallax tells a height map to be shown as parallax
        /// rather than as displacement.
        /// </summary>
        public static void UpdatePreviewerFromActiveDocument(string mapType, bool waitUntilDone = false, bool parallax = true)
        {
            if (!(Settings.Default.RedrawOnTweak && Settings.Default.PreviewerIsVisible))
            {
                return;
            }
            RunJSXInstructionPassive("#include funcLib/BaseFunctions.jsx",
                "PropagateActiveToPreviewer(" + ToScriptString(mapType) + ", " + parallax.ToString().ToLower() + ");", waitUntilDone);
        }

        /// <summary>
        /// The previewer process the host window holds as m_3DO, or null.
        /// </summary>
        private static Process GetPreviewerProcess()
        {
            try
            {
                dynamic host = System.Windows.Application.Current?.MainWindow;
                if (host == null)
                {
                    return null;
                }
                return host.m_3DO as Process;
            }
            catch (RuntimeBinderException)
            {
                // The host window has no previewer.
                return null;
            }
        }

        private static void EndProcess(Process process)
        {
            try
            {
                if (!process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
            }
            catch (Exception)
            {
                // Already ended, or not ours to end.
            }
        }
    }
}
