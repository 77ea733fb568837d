/*
 * Handles the main window's file menu: deleting a texture map, exiting, loading projects, saving
 * presets, maps and projects, closing all, deleting a layer and importing a material. Most save
 * and delete actions build a call string with quoted file paths and hand it to
 * CommonFunctions.RunJSXInstruction or RunInvisibleJSXInstruction. After a change, the handlers
 * rebuild the window with PopulateMaps, PopulateUI or ClearLayerList first. State is shared
 * through the settings objects: LastFolderPath, SharedFolder and PreviewerIsVisible in UILibrary,
 * and ActiveLayer and Is3DPaintMode in the application's own settings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows.Input;
using System.Xml.Serialization;
using UILibrary;
using Application = System.Windows.Application;
using Button = System.Windows.Controls.Button;

namespace DDO
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    { 
        /// <summary>
        /// Deletes the active document's file only after a Yes to the first prompt; No and Cancel
        /// both reach the default case and do nothing.
        /// </summary>
        private void DeleteTextureMap_Click(object sender, RoutedEventArgs e)
        {
            string msg1 = "Are you sure you want to delete this map from disk?";
            string title1 = "Delete texture map";
            MessageBoxButton button1 = MessageBoxButton.YesNoCancel;
            MessageBoxImage icon1 = MessageBoxImage.Warning;
            MessageBoxResult result1;
            result1 = MessageBox.Show(this, msg1, title1, button1, icon1);
            switch (result1)
            {
                case MessageBoxResult.Yes:
                    try
                    {
                        // The map type, material and path all come from the active document, so
                        // they must be read before the Close call below releases it.
                        String selectedMapType = DDOStyles.GetMapTypeFromActiveDocument();
                        String downloadMaterialClass = DDOStyles.GetMaterialFromActiveDocument();
                        string filePathToDelete = EvvezoPSWrapper.App.ActiveDocument.FullName;
                        EvvezoPSWrapper.App.ActiveDocument.Close(1);
                        
                        // If the delete fails, the user is told and the UI refreshed; the preview
                        // prompt is skipped.
                        try
                        {
                            File.Delete(filePathToDelete);
                        }
                        catch (Exception ex)
                        {
                            MessageBox.Show(this, ex.Message, title1, MessageBoxButton.OK, MessageBoxImage.Error);
                            PopulateMaps();
                            PopulateUI();
                            break;
                        }
                        
                        // The second prompt reuses the YesNoCancel buttons, so No and Cancel both
                        // go to the default case, which refreshes the lists but keeps the preview
                        // file.
                        msg1 = "Do you want to clear this map from 3DO?";
                        title1 = "Clear 3DO";
                        result1 = MessageBox.Show(this, msg1, title1, button1, icon1);
                        switch (result1)
                        {
                            case MessageBoxResult.Yes:
                                try
                                {
                                    // The preview file sits in a "previewer" subfolder beside the
                                    // deleted map. For example, a map at C:\P\wood.psd with
                                    // material "Metal" and type "Normal" gives
                                    // C:\P\previewer\_Metal_Normal.tga. Any error is ignored, so
                                    // the refresh below still runs.
                                    File.Delete(Path.GetDirectoryName(filePathToDelete) + "\\previewer\\_" + downloadMaterialClass + "_" + selectedMapType + ".tga");
                                }
                                catch
                                {

                                }
                                PopulateMaps();
                                PopulateUI();
                                break;
                            default:
                                PopulateMaps();
                                PopulateUI();
                                break;
                        }

                    }
                    catch
                    {

                    }
                    
                    break;
                default:
                    break;

            }
        }

        /// <summary>
        /// Closes the project with the same flags as CloseAll_Click and resolves the previewer
        /// project path before the window closes.
        /// </summary>
        private void Exit_Click(object sender, RoutedEventArgs e)
        {
            DDOStyles.CloseDDOProject(true, true, true, false);
            CommonFunctions.SolvePreviewerProjectPath();
            Close();
        }

        private void NewProject_Click(object sender, RoutedEventArgs e)
        {
            LaunchBaseCreator();
        }

        /// <summary>
        /// Opens every Photoshop file in the chosen project's folder; the selected XML file only
        /// supplies that folder.
        /// </summary>
        private void LoadProject_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();

            // LastFolderPath stores a full file name, so its directory is used, and only when that
            // directory still exists.
            if (Directory.Exists(Path.GetDirectoryName(UILibrary.Properties.Settings.Default.LastFolderPath)))
            {
                dialog.InitialDirectory = Path.GetDirectoryName(UILibrary.Properties.Settings.Default.LastFolderPath);
            }

            dialog.Title = "Load DDO Project";
            dialog.FileName = "Project";
            dialog.DefaultExt = ".xml";
            dialog.Filter = "DDO Projects (*.xml)|*.xml";
            dialog.Multiselect = false;

            // Show open file dialog box
            bool? result = dialog.ShowDialog();

            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                string filename = dialog.FileName;

                // The pattern matches files whose names contain " [" and whose extension starts
                // with ".ps", such as "Wood [Diffuse].psd".
                string[] filePaths = Directory.GetFiles(Path.GetDirectoryName(filename), "* [*.ps*");
                
                // Reversing the array means the first path GetFiles returns is the last one
                // opened.
                Array.Reverse(filePaths);
                foreach(string psFile in filePaths)
                {
                    App.Open(psFile);
                }

                // The old UI state is cleared before PopulateUI rebuilds it from the newly opened
                // documents.
                ClearAll();
                PopulateUI();
                
                // Stores the chosen file name, not its folder, to match how the next load reads
                // the setting.
                UILibrary.Properties.Settings.Default.LastFolderPath = filename;
            }
        }

        private void SaveIDPresetToDisk()
        {
            // Configure save file dialog box
            var dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = "Custom"; // Default file name
            dialog.DefaultExt = ".xml"; // Default file extension
            dialog.Filter = "Project presets (.xml)|*.xml"; // Filter files by extension
            // The trailing backslash makes GetDirectoryName return the "ID Preset" folder itself
            // rather than its parent.
            dialog.InitialDirectory = Path.GetDirectoryName(UILibrary.Properties.Settings.Default.SharedFolder + "\\presets\\ID Preset\\");

            // Show save file dialog box
            dialog.RestoreDirectory = true;
            bool? result = dialog.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                string filename = dialog.FileName;

                // Only an existing file can be locked, so a new file name skips the check.
                if (File.Exists(filename))
                {
                    if (CommonFunctions.IsFileLocked(filename)) {
                        MessageBox.Show(this, "This file is locked. Unlock the file for editing and try again.");
                        return;
                    }
                }
                // The fixed path is embedded in single quotes as the first argument of SavePreset.
                CommonFunctions.RunJSXInstruction("#include GenerateEverything.jsx", "SavePreset('" + CommonFunctions.FixPath(filename) + "', false)", true, false);
            }
        }

        private void SavePreset_Click(object sender, RoutedEventArgs e)
        {
            SaveIDPresetToDisk();            
        }

        private void SaveSelectedPreset_Click(object sender, RoutedEventArgs e)
        {
            Layer layer = LayerList.SelectedItem as Layer;
            // With no layer selected there is nothing to save.
            if (layer == null)
                return;

            // The default folder is Custom, or a subfolder named after the layer's MaterialID if
            // one exists. For example, MaterialID "Metal" gives ...\Custom\Metal\.
            String SaveFolder = UILibrary.Properties.Settings.Default.SharedFolder + "\\presets\\Smart Materials\\Custom\\";
            String FileName = layer.DisplayName; 
            if(Directory.Exists(SaveFolder + layer.MaterialID))
            {
                SaveFolder += layer.MaterialID + "\\";
            }
            

            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.FileName = FileName; // Default file name
            dialog.DefaultExt = ".xml"; // Default file extension
            dialog.Filter = "Smart Material (.xml)|*.xml"; // Filter files by extension
            // SaveFolder always ends in a backslash, so GetDirectoryName yields that folder
            // itself.
            dialog.InitialDirectory = Path.GetDirectoryName(SaveFolder);

            // Show save file dialog box
            dialog.RestoreDirectory = true;
            bool? result = dialog.ShowDialog();

            // Process save file dialog box results
            if (result == true)
            {
                // Save document
                string filename = dialog.FileName;

                if (File.Exists(filename))
                {
                    // Besides the XML file, the two JPEG files that share its base name are
                    // checked. For example, Oak.xml also means Oak_174.jpg and Oak_512.jpg.
                    if (CommonFunctions.IsFileLocked(filename) || CommonFunctions.IsFileLocked(filename.Replace(".xml", "_174.jpg")) || CommonFunctions.IsFileLocked(filename.Replace(".xml", "_512.jpg")))
                    {
                        MessageBox.Show(this, "This file is locked. Unlock the file for editing and try again.");
                        return;
                    }
                }
                // Visibility is captured before the previewer instances are killed, so the
                // previewer is reopened afterwards only if it was showing.
                bool previewerVisible = UILibrary.Properties.Settings.Default.PreviewerIsVisible;
                CommonFunctions.KillAllPreviewerInstances();
                CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "SaveSmartMaterialPresetAndThumb('" + EscapeJsxString(CommonFunctions.FixPath(filename)) + "', true, false);", true, false, false, "Saving...", 30);
                    // The thumbnail goes into the same folder as the preset and uses the preset's
                    // base name.
                    CommonFunctions.SaveThumb("renderthumb", CommonFunctions.FixPath(Path.GetDirectoryName(dialog.FileName)), Path.GetFileNameWithoutExtension(dialog.FileName));

                if (previewerVisible) ((dynamic)Application.Current.MainWindow).ShowMarmoset();

                CommonFunctions.ShowProgress(100, "Done!");
                CommonFunctions.Alert("Success", "Preset saved successfully.");
            }
        }

        private void SaveAll()
        {
            // The whole save runs as one invisible script call with the "Saving maps..." message.
            CommonFunctions.RunInvisibleJSXInstruction("#include funcLib/BaseFunctions.jsx", "CloseSaveAllMaterials(true, false);", true, false, true, "Saving maps...", 30);
        }

        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            SaveAll();
        }

        private void SaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Needs an active document, because its folder is the starting point of the folder
                // browser.
                string currentDir = Path.GetDirectoryName(EvvezoPSWrapper.App.ActiveDocument.FullName);
                base.Activate();
                System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
                fbd.Description = "Where do you want to save the project?";
                fbd.SelectedPath = currentDir;
                // The dialog result is compared through its string form, so only an OK choice
                // saves.
                if (fbd.ShowDialog().ToString() == "OK")
                {
                    // Backslashes are turned into forward slashes before the folder path is quoted
                    // into the SaveAllAs call.
                    CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "SaveAllAs('" + EscapeJsxString(fbd.SelectedPath.Replace("\\", "/")) + "');", true, false, false, "Saving as...", 30);
                    CommonFunctions.Alert("Done!", "Project successfully saved to new location.");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Uses the same close call as Exit_Click but keeps the window open and refreshes it.
        /// </summary>
        private void CloseAll_Click(object sender, RoutedEventArgs e)
        {
            DDOStyles.CloseDDOProject(true, true, true, false);
            PopulateUI();
            CommonFunctions.SolvePreviewerProjectPath();
        }

        private void DeleteLayer_Click(object sender, RoutedEventArgs e)
        {
            // Holding Alt while clicking sets redraw to false.
            bool redraw = ((Keyboard.Modifiers == ModifierKeys.Alt)==false);
            var title = "Delete";
            MessageBoxImage icon = MessageBoxImage.Warning;
            MessageBoxButton button = MessageBoxButton.YesNoCancel;
            var res = MessageBox.Show("Delete Layer?", title, button, icon);
            if (res == MessageBoxResult.Cancel || res == MessageBoxResult.No) return;
            // The first argument is "true" only when RedrawOnTweak, PreviewerIsVisible and redraw
            // are all true. For example, a visible previewer with Alt held gives "false". ToLower
            // turns the bool strings into script literals, and the active layer name is passed
            // quoted.
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "DeleteCurrentLayer(" + (UILibrary.Properties.Settings.Default.RedrawOnTweak & UILibrary.Properties.Settings.Default.PreviewerIsVisible & redraw).ToString().ToLower() + ", '" + EscapeJsxString(Properties.Settings.Default.ActiveLayer) + "', " + (Is3DPaintMode()).ToString().ToLower() + ");", true, false, false, "Cleaning...", 30);

            // The layer list is emptied first so PopulateUI does not keep the deleted layer.
            ClearLayerList();
            PopulateUI();
            // ExportIfCrossApp is called after the layer list and UI are rebuilt.
            DDOStyles.ExportIfCrossApp(false);
        }

        private void ImportMaterial_Click(object sender, RoutedEventArgs e)
        {
            // The main window is hidden while the MaterialCreator window is shown.
            MaterialCreator AddWindow = new MaterialCreator(false);
            Hide();
            AddWindow.Show();
        }

        public bool Is3DPaintMode()
        {
            // The value is passed as the third script argument when a layer is deleted.
            return Properties.Settings.Default.Is3DPaintMode;
        }

        public string ActiveLayer()
        {
            return Properties.Settings.Default.ActiveLayer;
        }
    }
}
