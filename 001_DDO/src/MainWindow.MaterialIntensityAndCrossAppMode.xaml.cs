/*
 * Applies a layer's material intensity by sending a SwitchActiveTexture call to a script, and
 * switches a cross-app mode on and off from a checkbox. The intensity path rebuilds the whole call
 * from the layer's current values, so only the intensity changes, then exports. Entering cross-app
 * mode shows a loader dialog, may copy a bundled plugin into a running UE4Editor install, places
 * and attaches windows, exports textures, and starts or reuses a TCP client. Leaving it goes
 * through ExitCrossAppMode, which undoes the window changes, resets shared settings and disposes
 * the watcher that entry started.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;
using System.Linq;
using System.Windows.Media.Imaging;
using UILibrary;

namespace DDO
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslash added before a quote
        /// is not doubled again: it's becomes it\'s. This lets the value sit inside a single-quoted
        /// script literal. Null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeJsString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return value;
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Reads the layer's current texel density offset, rotation and offsets so the script call
        /// resends them unchanged alongside the new intensity. Both branches build the same
        /// argument string and differ only in how it is run.
        /// </summary>
        private void SetMaterialIntensity(Layer l, int intensity)
        {
            int texelDensityOffset = l.TexelDensityOffset;
            int rotation = l.Rotation;
            int offsetX = l.OffsetX;
            int offsetY = l.OffsetY;

            string id = EscapeJsString(l.MaterialID);

            // This is the literal text null, and it is passed inside quotes, so the script
            // receives the string 'null'.
            string matPath = "null";

            // If control is held, run the script invisibly
            bool ctrlClicked = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

            // C# prints booleans as True/False, so they are lowercased to form valid script
            // literals.
            string lds = ctrlClicked.ToString().ToLower();
            string p3m = Properties.Settings.Default.Is3DPaintMode.ToString().ToLower();

            // The redraw argument is true only if RedrawOnTweak and PreviewerIsVisible are set and
            // the modifiers are not exactly Alt. In this branch Control is held, so the modifiers
            // never equal Alt alone.
            if (ctrlClicked)
            {
                // Execute script
                CommonFunctions.RunInvisibleJSXInstruction(
                    "GenerateEverything.jsx",
                    "SwitchActiveTexture('" + id + "', " + texelDensityOffset + ", "
                    + rotation + ", " + offsetX + ", " + offsetY + ", "
                    + ((UILibrary.Properties.Settings.Default.RedrawOnTweak
                    && UILibrary.Properties.Settings.Default.PreviewerIsVisible
                    && !(Keyboard.Modifiers == ModifierKeys.Alt))).ToString().ToLower() + ", '"
                    + matPath + "', " + intensity + ", " + lds + ", " + p3m + ", '" + EscapeJsString(Properties.Settings.Default.ActiveLayer) + "');",
                    true);
            }
            else
            {
                // Without Control the call goes through DoJavaScript with the label "Switch
                // Texture" instead of running invisibly.
                CommonFunctions.DoJavaScript(
                    "GenerateEverything.jsx",
                    "SwitchActiveTexture('" + id + "', " + texelDensityOffset + ", "
                    + rotation + ", " + offsetX + ", " + offsetY + ", "
                    + ((UILibrary.Properties.Settings.Default.RedrawOnTweak
                    && UILibrary.Properties.Settings.Default.PreviewerIsVisible
                    && !(Keyboard.Modifiers == ModifierKeys.Alt))).ToString().ToLower() + ", '"
                    + matPath + "', " + intensity + ", " + lds + ", " + p3m + ", '" + EscapeJsString(Properties.Settings.Default.ActiveLayer) + "');",
                    "Switch Texture");
            }

            // Passes false when Control was held and true otherwise.
            DDOStyles.ExportIfCrossApp(!ctrlClicked);
        }

        /// <summary>
        /// Expects a Slider whose DataContext is the Layer to update.
        /// </summary>
        private void TexelDensity_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Slider s = (sender as Slider);
            Layer l = (s.DataContext as Layer);
            SetTexelDensity(l);
        }

        private void MaterialIntensity_LostFocus(object sender, RoutedEventArgs e)
        {
            var s = sender as TextBox;
            // Strips matches of digitsOnly before parsing. If what is left is empty or not an
            // integer, nothing is sent. The IsLoaded check keeps focus changes during window
            // loading from running the script.
            if (int.TryParse(digitsOnly.Replace(s.Text, ""), out int value))
                if (IsLoaded)
                {
                    SetMaterialIntensity(s.DataContext as Layer, value);
                }
        }

        private void MaterialIntensity_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var s = sender as Slider;
            // The slider value is converted to text and then parsed as an int.
            SetMaterialIntensity(s.DataContext as Layer, int.Parse(s.Value.ToString()));
        }

        /// <summary>
        /// Checking the box enters cross-app mode and unchecking leaves it. Leaving it also cleans
        /// up and drops the UE4 client.
        /// </summary>
        private void InvisibleMode_Click(object sender, RoutedEventArgs e)
        {
            dynamic app = Application.Current.MainWindow;
            IntPtr mainWindow = (IntPtr)(app.m_3DO != null ? app.m_3DO.MainWindowHandle : IntPtr.Zero);

            if (CrossAppCheck.IsChecked == true)
            {
                var launcher = new CrossAppLoader();
                // ShowDialog blocks, so the checks below run only after the loader window closes.
                launcher.ShowDialog();

                if (UILibrary.Properties.Settings.Default.CrossAppName.ToLower() == "ue4editor" && DDO.Properties.Settings.Default.AllowUnrealConnection)
                {
                    // Automatically install the EvvezoPlugin if it exists or is already installed
                    Process[] processes = Process.GetProcesses();
                    // Both sides are lowercased, so differences in case in the process name still
                    // match.
                    var ue4Processes = from p in processes
                                       where p.ProcessName.ToLower() == "ue4editor"
                                       select p;

                    // The loop stops at the first process whose plugin folder exists. Otherwise
                    // the user is prompted, and every answer returns from the handler, so at most
                    // one process is prompted.
                    foreach (var p in ue4Processes)
                    {
                        // The plugin folder is two levels above the executable's folder. For
                        // example, ...\Engine\Binaries\Win64\UE4Editor.exe gives
                        // ...\Engine\Plugins\EvvezoPlugin.
                        DirectoryInfo info = new DirectoryInfo(Path.GetDirectoryName(p.MainModule.FileName));

                        string PluginPath = info.Parent.Parent.FullName + "\\Plugins\\EvvezoPlugin";

                        if (Directory.Exists(PluginPath))
                        {
                            // Plugin already installed, break
                            break;
                        }

                        // Cancel and No both return at once. The checkbox stays checked and the
                        // rest of setup is skipped.
                        var ans = MessageBox.Show("Would you like to install the Evvezo UE4 plugin? This requires version 4.5.1 or up.", "Install UE4 Plugin", MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);

                        if (ans == MessageBoxResult.Cancel)
                            return;
                        else if (ans == MessageBoxResult.No)
                            return;
                        else
                        {
                            // Copy all files from within the whole EvvezoPlugin to PluginPath. Paths too. 

                            string pluginSource = CommonFunctions.GetScriptRoot() + "\\plugins\\UnrealEngine4\\EvvezoPlugin";

                            // Folders are created first so that File.Copy has a destination for
                            // every file. Each path keeps its place in the tree by swapping the
                            // source root for PluginPath. Existing files are overwritten.
                            foreach (string dirPath in Directory.GetDirectories(pluginSource, "*",
                                SearchOption.AllDirectories))
                                Directory.CreateDirectory(dirPath.Replace(pluginSource, PluginPath));

                            //Copy all the files
                            foreach (string newPath in Directory.GetFiles(pluginSource, "*.*",
                                SearchOption.AllDirectories))
                                File.Copy(newPath, newPath.Replace(pluginSource, PluginPath), true);

                            MessageBox.Show("The Evvezo plugin for UE4 has been installed for your latest UE4 version. Restart UE4 and then run Cross-App mode again.");
                            // Unchecks the box and returns, so the mode must be enabled again
                            // after the restart.
                            CrossAppCheck.IsChecked = false;

                            return;
                        }
                            
                    }
                }

                // See if we want to go invisible or not
                if (Properties.Settings.Default.IsInvisibleMode)
                {
                    // Move Photoshop to 0,0
                    ps = CommonFunctions.GetPhotoshop();

                    if (Properties.Settings.Default.HidePS)
                    {
                        // Makes ps topmost. InvisiblePS is recorded so ExitCrossAppMode restores
                        // Photoshop even if HidePS is cleared in the meantime.
                        SetWindowPos(ps, HWND_TOPMOST, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0080);
                        UILibrary.Properties.Settings.Default.InvisiblePS = true;
                    }

                    // If we want to fuse Photoshop to the other app, do that
                    if (Properties.Settings.Default.FuseWithApp)
                    {
                        CommonFunctions.AttachAllToProcess(UILibrary.Properties.Settings.Default.CrossAppName);
                    }

                    if (Properties.Settings.Default.AppInPS)
                    {
                        // Only the first process with that name is adjusted.
                        var appProcess = Process.GetProcessesByName(UILibrary.Properties.Settings.Default.CrossAppName);
                        if (appProcess.Length > 0)
                            SetWindowPos(appProcess[0].MainWindowHandle, HWND_TOPMOST, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0040);
                    }

                    DDOStyles.InitializePreviewerDoneImpulseWatcher();

                    // Solve folder for textures
                    string target = DDOStyles.SolvePath();

                    // The listing is taken before the export below, so an empty result means the
                    // folder was empty before this export.
                    string[] dirs = Directory.GetFiles(target);

                    // Export everything first while Photoshop is still alive
                    DDOStyles.ExportIfCrossApp(false);

                    if (UILibrary.Properties.Settings.Default.CrossAppName.ToLower() == "ue4editor" && DDO.Properties.Settings.Default.AllowUnrealConnection)
                    {
                        // The client is created once and reused, but Start runs on every entry
                        // into the mode.
                        if (g_UE4Client == null)
                            g_UE4Client = new EvvezoTCPClient();

                        g_UE4Client.Start();

                        // Sends the texture folder path after "Import ".
                        if (DDO.Properties.Settings.Default.AlwaysPropagateUnrealContent)
                            g_UE4Client.SendMessage("Import " + target);
                    }
                    else
                    {
                        // Opens the texture folder when it held no files before the export.
                        if (dirs.Length == 0)
                            Process.Start(DDOStyles.SolvePath());
                    }
                }
                else
                    CrossAppCheck.IsChecked = false;
            }
            else
            {
                // Disable invisible mode
                ExitCrossAppMode();

                // Nulling the client after Cleanup makes the next entry into the mode create a new
                // one.
                if (g_UE4Client != null)
                {
                    g_UE4Client.Cleanup();
                    g_UE4Client = null;
                }
            }
        }

        /// <summary>
        /// Does nothing unless IsInvisibleMode is set. The window state it restores is the state
        /// set on entry.
        /// </summary>
        public void ExitCrossAppMode()
        {
            if (Properties.Settings.Default.IsInvisibleMode)
            {
                // Disable invisibility (not Cloak Mode...)
                if (Properties.Settings.Default.HidePS || UILibrary.Properties.Settings.Default.InvisiblePS)
                {
                    CommonFunctions.ShowPhotoshop(ps);
                    SetWindowPos(ps, HWND_NOTOPMOST, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0040);
                }

                if (Properties.Settings.Default.AppInPS)
                {
                    var appProcess = Process.GetProcessesByName(UILibrary.Properties.Settings.Default.CrossAppName);
                    if (appProcess.Length > 0)
                        SetWindowPos(appProcess[0].MainWindowHandle, HWND_NOTOPMOST, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0040);
                }

                Properties.Settings.Default.IsInvisibleMode = false;
                Properties.Settings.Default.IsTopmost = false;

                UILibrary.Properties.Settings.Default.InvisiblePS = false;
                // CrossAppName is reset before AttachAllToProcess below, so that call targets
                // "photoshop", not the former cross-app target.
                UILibrary.Properties.Settings.Default.CrossAppName = "photoshop";

                if (Properties.Settings.Default.FuseWithApp)
                {
                    dynamic app = Application.Current.MainWindow;

                    // The main window is used dynamically. Its m_3DO handle is used if present,
                    // and a zero handle otherwise.
                    if (app != null)
                    {
                        app.Topmost = false;

                        // Restore mainWindow / 3DO's DDO app to NOTOPMOST actually
                        SetWindowPos((IntPtr)(app.m_3DO != null ? app.m_3DO.MainWindowHandle : IntPtr.Zero), HWND_NOTOPMOST, 0, 0, 0, 0, 0x0001 | 0x0002 | 0x0040);
                    }

                    CommonFunctions.AttachAllToProcess(UILibrary.Properties.Settings.Default.CrossAppName);
                }

                // Pairs with InitializePreviewerDoneImpulseWatcher, which runs when the mode is
                // entered.
                DDOStyles.DisposePreviewerDoneImpulseWatcher();
            }
        }

    }
}
