/*
 * Handlers for the main window's menus and controls. Most of them build script calls as strings
 * and hand them to CommonFunctions to run in the host editor, then call
 * DDOStyles.ExportIfCrossApp. Other handlers work on the file system: one re-imports the project's
 * mesh into a "previewer" folder and updates Project.xml, and one closes the project, restarts the
 * host process and reopens the project. The handlers share flags from Settings.Default, chiefly
 * the redraw, previewer-visibility and paint-mode settings. Whenever the layer set changes, the
 * layer explorer is rebuilt by calling ClearLayerList and then ForcePopulateLayerExplorer.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml;
using UILibrary;
using Application = System.Windows.Application;
using Point = System.Windows.Point;

namespace DDO
{
    public partial class MainWindow : Window
    {
        private void PropagateCustom_Click(object sender, RoutedEventArgs e)
        {
            // Any exception while reading the active layer name, such as when no document or layer
            // is open, is caught and shown as an alert. Names containing " [" are treated as DDO
            // materials and rejected. Only a layer that passes both checks opens the modal
            // CustomPropagator.
            try
            {
                if (EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Name.Contains(" ["))
                {
                    CommonFunctions.Alert("Not a custom layer", "This is a DDO material; please select a custom layer and try again!");
                    return;
                }
            }
            catch
            {
                CommonFunctions.Alert("No layer found", "Please select a custom layer and try again!");
                return;
            }

            CustomPropagator cp = new CustomPropagator();
            cp.ShowDialog();
        }

        private void PropagateMask_Click(object sender, RoutedEventArgs e)
        {
            // The redraw argument is true only when RedrawOnTweak and PreviewerIsVisible are both
            // set and Alt is not held. It is lowercased so the script reads a literal true or
            // false. For example, with both settings on and Alt held, the call becomes
            // PropagateMaskEdits(false);.
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "PropagateMaskEdits(" + ((UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower()) + ");", true, false, false, "Creating...", 30);
            DDOStyles.ExportIfCrossApp(false);
        }

        private void ReimportMesh_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string doc = EvvezoPSWrapper.App.ActiveDocument.Path;
                // The document path is joined to "Project.xml" by plain concatenation, so the path
                // must end with a separator for the file to be found.
                string folderPath = doc + "Project.xml";
                if (File.Exists(folderPath))
                {
                    XmlDocument importantData = new XmlDocument();
                    importantData.InnerXml = File.ReadAllText(folderPath);
                    // The Mesh attribute is read from the root element. If it is missing, this
                    // throws and the outer catch ends the handler with an alert.
                    var mesh = importantData.FirstChild.Attributes["Mesh"].Value;
                    // If the recorded mesh file no longer exists, the last used folder setting is
                    // passed through the same path splitting to set the dialog's start folder and
                    // file name.
                    if (!File.Exists(mesh))
                    {
                        mesh = UILibrary.Properties.Settings.Default.LastFolderPath;
                    }

                    OpenFileDialog d = new OpenFileDialog();
                    d.InitialDirectory = Path.GetDirectoryName(mesh);
                    d.Title = "Select mesh to reimport";
                    d.FileName = Path.GetFileName(mesh);
                    d.DefaultExt = ".fbx";
                    d.Filter = "Mesh Formats (*.obj, *.dae, *.3ds, *.fbx, *.m3ds, *.blend)|*.obj; *.dae; *.3ds; *.fbx; *.m3ds; *.blend";
                    d.Multiselect = false;
                    if (d.ShowDialog() == true)
                    {
                        string filename = d.FileName;

                        // The previewer folder sits beside the document. For a path "C:\Proj\",
                        // GetDirectoryName returns "C:\Proj", so the folder becomes
                        // "C:\Proj\previewer".
                        var DyDirPath = Path.GetDirectoryName(doc) + @"\previewer";
                        if (!Directory.Exists(DyDirPath))
                        {
                            Directory.CreateDirectory(DyDirPath);
                        }

                        if (filename != null && File.Exists(filename))
                        {
                            //PURGE DIRECTORY OF "PREVIEWER" REFERENCE MESH EXTENSIONS
                            foreach (string fp in Directory.EnumerateFiles(DyDirPath, "*.*")
                                                           .Where(s => s.EndsWith(".obj", StringComparison.OrdinalIgnoreCase)
                                                                    || s.EndsWith(".dae", StringComparison.OrdinalIgnoreCase)
                                                                    || s.EndsWith(".3ds", StringComparison.OrdinalIgnoreCase)
                                                                    || s.EndsWith(".fbx", StringComparison.OrdinalIgnoreCase)
                                                                    || s.EndsWith(".m3ds", StringComparison.OrdinalIgnoreCase)
                                                                    || s.EndsWith(".blend", StringComparison.OrdinalIgnoreCase)
                                                                    || s.EndsWith(".3do", StringComparison.OrdinalIgnoreCase)
                                                                    ))
                            {
                                // A file that cannot be deleted is skipped so the purge can
                                // continue. The purge also removes ".3do" files, which the dialog
                                // filter does not offer.
                                try
                                {
                                    File.Delete(fp);
                                }
                                catch { }
                            }

                            // The copy gets a fresh ShortGuid name and keeps the source's
                            // extension. After the purge, it is the only mesh file of these types
                            // left in the folder.
                            string newName = (string)ShortGuid.NewGuid();
                            var newPath = DyDirPath + "\\" + newName + Path.GetExtension(d.FileName);
                            File.Copy(filename, newPath);

                            // Project.xml stores the full path of the user's original file, not of
                            // the copy. The next reimport therefore opens the dialog at that
                            // original location.
                            importantData.FirstChild.Attributes["Mesh"].Value = Path.GetFullPath(filename);
                            // The StreamWriter overwrites Project.xml with the whole updated
                            // document.
                            using (StreamWriter writer = new StreamWriter(folderPath))
                            {
                                writer.Write(importantData.OuterXml);
                            }
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                // Any failure aborts with an alert. If it happens after the copy, Project.xml may
                // still point at the previous mesh.
                CommonFunctions.Alert("Reimport failed", ex.Message);
                return;
            }
        } 

        private void SaveDocument_Click(object sender, RoutedEventArgs e)
        {
            SaveAll();
        }

        void UpdateLicenseItems()
        {
            try
            {
                
            }
            catch (Exception)
            {
                
            }
        }

        private void License_SubmenuOpened(object sender, RoutedEventArgs e)
        {
        }

        private void DeactivateLicense_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void ActivateLicense_Click(object sender, RoutedEventArgs e)
        {
            
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            Exporter ew = new Exporter();
            ew.Show();
        }

        private void Wiki_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://texturing-vendor.example/usermanual/toolkit/doku.php"));
        }

        private void Features_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://texturing-vendor.example/features"));
        }

        private void Gallery_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(new ProcessStartInfo("http://texturing-vendor.example/gallery"));
        }

        private void GrayValue_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // The cast to byte drops the fraction, so the slider's range is expected to stay
            // within 0 to 255. For example, a value of 128 gives "80" and the solid colour
            // "#808080".
            Slider s = sender as Slider;
            var val = s.Value;
            string hex = ((byte)val).ToString("X2");
            string hexText = "#" + hex + hex + hex;

            Layer target = s.DataContext as Layer;
            // The bound Layer's Solid is updated before the script runs.
            target.Solid = hexText;

            bool active = target.Name == Properties.Settings.Default.ActiveLayer;
            // In 3D paint mode the function name gets a "3D" suffix and two extra arguments: the
            // active layer name and whether the target is that layer. The unrounded slider value
            // is passed. For example, layer "Rust" at 128 with redraw on outside 3D mode gives
            // setGraySolidByNameAndPropagateMap('Rust', 128, true);.
            CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "setGraySolidByNameAndPropagateMap" + (Properties.Settings.Default.Is3DPaintMode? "3D" : "") + "('" + EscapeJsxString(target.Name) + "', " + val + ", " + ((UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower()) + (Properties.Settings.Default.Is3DPaintMode ? ", '" + EscapeJsxString(Properties.Settings.Default.ActiveLayer) + "', " + active.ToString().ToLower() : "") + ");", false, false);
            DDOStyles.ExportIfCrossApp(false);
        }

        void SaveAndRestartDDO()
        {
            // The window is hidden, and the project is closed through CloseDDOProject. The script
            // that it returns is run at the end to reopen the project in the relaunched host.
            Hide();

            var restartCode = DDOStyles.CloseDDOProject(false, true, true, true);

            ((dynamic)Application.Current.MainWindow).isRestarting = true;

            Process myProcess = null;
            string path = string.Empty;
            // Every process whose lowercased name contains "photoshop" is killed. The executable
            // path is taken from the first match and used to relaunch. If no match is found, the
            // method returns without relaunching.
            foreach (Process p in Process.GetProcesses())
            {
                if (p.ProcessName.ToLower().Contains("photoshop"))
                {
                    myProcess = p;
                    if (path == string.Empty)
                    {
                        path = myProcess.MainModule.FileName;
                    }
                    myProcess.Kill();
                }
            }
            if (myProcess == null)
            {
                return;
            }

            Process photoshop = new Process();
            photoshop.StartInfo.FileName = path;
            photoshop.Start();

            CommonFunctions.RunJSXInstructionPassive("", "", true);

            EvvezoPSWrapper.m_App = null;
            _ = EvvezoPSWrapper.App;

            // Every application window is attached to the new host process. So is the m_3DO
            // process's main window, but only while that process is still running.
            foreach (Window w in Application.Current.Windows)
                CommonFunctions.AttachToPhotoshop(w);

            dynamic main = Application.Current.MainWindow;

            dynamic _3DO = main.m_3DO;
            if (_3DO != null && !_3DO.HasExited)
            {
                CommonFunctions.AttachToPhotoshop(_3DO.MainWindowHandle);
            }            

            // This runs the restart code returned by CloseDDOProject, showing an "Initializing..."
            // progress message.
            CommonFunctions.RunInvisibleJSXInstruction("", restartCode, true, true, true, "Initializing...", 50);

            CommonFunctions.Alert("Done!", "Successfully rebooted. All memory is now cleaned.");

            Close();
        }

        private void SaveAndReboot_Click(object sender, RoutedEventArgs e)
        {
            SaveAndRestartDDO();
        }

        private void Unflatten_Click(object sender, RoutedEventArgs e)
        {
            // After the maps are unzipped, the layer list is cleared and repopulated so the
            // explorer shows the unflattened layers.
            CommonFunctions.RunInvisibleJSXInstruction("#include ToggleZipping.jsx", "UnzipAllMaps();", true, true, true, "Unflattening maps...", 30);
            ClearLayerList();
            ForcePopulateLayerExplorer();
        }

        private void SaveIDPreset_Click(object sender, RoutedEventArgs e)
        {
            SaveIDPresetToDisk();
        }

        public void ClearPaintModes()
        {
            // Both the colour paint flag and its target layer are reset before the explorer is
            // rebuilt, so the rebuilt list no longer reflects colour paint mode.
            Properties.Settings.Default.IsColorPaintMode = false;
            Properties.Settings.Default.ColorPaintLayer = null;

            ClearLayerList();
            ForcePopulateLayerExplorer();
        }

        public bool IsPerformancePaintMode()
        {
            return Properties.Settings.Default.PerformancePaintMode;
        }
    }
}
