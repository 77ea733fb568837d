using System;
using System.IO;
using UILibrary.Properties;

namespace UILibrary
{
    public static partial class CommonFunctions
    {
        /// <summary>
        /// The per-user folder where the program and its scripts exchange data files, one for each
        /// kind ("script", "ui", "test"): %APPDATA%\Evvezo SUITE\&lt;kind&gt;runtime, as the scripts'
        /// getRuntimePath gives it. It is made when missing; the path has no trailing separator.
        /// </summary>
        public static string GetRuntimePath(string kind)
        {
            string path = Path.Combine(GetSuiteDataFolder(), kind + "runtime");
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// A path as a script's new File('...') takes it: forward slashes only.
        /// </summary>
        public static string FixPath(string path)
        {
            return path?.Replace("\\", "/");
        }

        /// <summary>
        /// Points the SharedFolder setting at %APPDATA%\Evvezo SUITE\shared when it names no
        /// existing folder, making that folder if needed.
        /// </summary>
        public static void SolveSharedFolder()
        {
            string shared = Settings.Default.SharedFolder;
            if (!string.IsNullOrEmpty(shared) && Directory.Exists(shared))
            {
                return;
            }
            shared = Path.Combine(GetSuiteDataFolder(), "shared");
            Directory.CreateDirectory(shared);
            Settings.Default.SharedFolder = shared;
            Settings.Default.Save();
        }

        /// <summary>
        /// Fills the shared folder with the preset folders the tools use and copies in the
        /// presets shipped under the script root that it lacks. Existing files are kept.
        /// </summary>
        public static void CreateSharedFolderContents()
        {
            string shared = Settings.Default.SharedFolder;
            if (string.IsNullOrEmpty(shared))
            {
                return;
            }
            string presets = Path.Combine(shared, "presets");
            foreach (string folder in new[] { "Materials", "ID Preset", Path.Combine("Smart Materials", "Custom"), "Workflow" })
            {
                Directory.CreateDirectory(Path.Combine(presets, folder));
            }

            string source = Path.Combine(GetScriptRoot(), "presets");
            if (!Directory.Exists(source))
            {
                return;
            }
            foreach (string directory in Directory.GetDirectories(source, "*", SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(presets + directory.Substring(source.Length));
            }
            foreach (string file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string target = presets + file.Substring(source.Length);
                if (!File.Exists(target))
                {
                    File.Copy(file, target);
                }
            }
        }

        /// <summary>
        /// True when the file exists and cannot be opened for writing: open in another program, or
        /// read-only.
        /// </summary>
        public static bool IsFileLocked(string filename)
        {
            if (!File.Exists(filename))
            {
                return false;
            }
            try
            {
                using (new FileStream(filename, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (IOException)
            {
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return true;
            }
        }

        /// <summary>
        /// Appends a time-stamped line to log.txt in %APPDATA%\Evvezo SUITE. Logging never fails
        /// its caller.
        /// </summary>
        public static void Log(string message)
        {
            try
            {
                string folder = GetSuiteDataFolder();
                Directory.CreateDirectory(folder);
                File.AppendAllText(Path.Combine(folder, "log.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        private static string GetSuiteDataFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evvezo SUITE");
        }
    }
}
