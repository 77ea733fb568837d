/*
 * Backs the main menu bar: each click handler mostly hands off to the static helpers in
 * CWindowFunctions, CommonFunctions or PhotoshopCustomFunctions, then refreshes the UI or the
 * previewer. Handlers that act on a document find their target through GetParentWindow, so they
 * affect whichever window hosts this control. The preset submenu is built when it loads, from a
 * folder tree on disk, and each entry keeps its file path in its Tag so menuContent_Click can
 * apply that preset to the parent window's Layer. The conversion handlers save and then restore
 * the host application's active document around steps that may switch it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UILibrary;

namespace NDO
{
    /// <summary>
    /// Interaction logic for MenuView.xaml
    /// </summary>
    public partial class MenuView : System.Windows.Controls.UserControl
    {
        public MenuView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Window.GetWindow returns the window that contains this control, or null if it is not
        /// hosted in one; the document handlers pass that window on as their target.
        /// </summary>
        Window GetParentWindow()
        {
            return Window.GetWindow(this);
        }

        private void MenuItem_SaveDocument(object sender, System.Windows.RoutedEventArgs e)
        {
            CWindowFunctions.SaveDocument(GetParentWindow());
        }

        private void MenuItem_CloseDocument(object sender, System.Windows.RoutedEventArgs e)
        {
            CWindowFunctions.CloseDocument(GetParentWindow());
        }

        private void MenuItem_ToggleVisibility(object sender, System.Windows.RoutedEventArgs e)
        {
            CWindowFunctions.ToggleVisibility();
        }

        private void MenuItem_Duplicate(object sender, System.Windows.RoutedEventArgs e)
        {
            CWindowFunctions.DuplicateNormal(GetParentWindow());
        }

        private void MenuItem_Transform(object sender, System.Windows.RoutedEventArgs e)
        {
            CWindowFunctions.FreeTransform(GetParentWindow());
        }

        private void MenuItem_Exit(object sender, System.Windows.RoutedEventArgs e)
        {
            // Closes the shared main window held by CWindowFunctions, not the parent window
            // returned by GetParentWindow.
            CWindowFunctions.mainWindow.Close();
        }

        /// <summary>
        /// Rebuilds the whole submenu on every call. The Clear keeps repeated Loaded events from
        /// stacking duplicate entries, and the Save item and separator always come before the
        /// folder-based presets.
        /// </summary>
        private void CreatePresetMenu(System.Windows.Controls.MenuItem _menuItem)
        {
            _menuItem.Items.Clear();
            _menuItem.IsHitTestVisible = true;

            MenuItem item = new MenuItem() { Header = "Save..." };
            item.Click += Menu_SavePreset_Click;
            _menuItem.Items.Add(item);

            // FindResource throws if no resource with this key can be found from this control.
            Separator separator = new Separator() { Style = (Style)FindResource("ItemSeparator") };
            _menuItem.Items.Add(separator);

            // A relative preset path from the settings is resolved against the script root inside
            // MenuFromDirectoryRecursive.
            MenuFromDirectoryRecursive(Properties.Settings.Default.NormalPresetPath, _menuItem);
        }

        private void Menu_SavePreset_Click(object sender, RoutedEventArgs e)
        {
            // The parent window's DataContext is passed as a Layer, or as null if it is something
            // else.
            CWindowFunctions.SavePreset(GetParentWindow().DataContext as Layer);
        }

        /// <summary>
        /// Turns each subfolder into a submenu whose leaves are its .xml files, then recurses so
        /// that nested folders follow those files. Files lying directly in the top folder are not
        /// listed. For example, Presets/Stone/Rough_Tile.xml becomes Stone &gt; Rough Tile.
        /// </summary>
        void MenuFromDirectoryRecursive(string _directory, System.Windows.Controls.MenuItem _menuItem)
        {

            // Only the first call can get a relative path. GetDirectories returns paths built on
            // the already-rooted directory, so the recursive calls take the rooted branch and are
            // not prefixed a second time.
            string directory = Path.IsPathRooted(_directory) ? _directory : EvvezoPSWrapper.GetScriptRoot() + "\\" + _directory;

            // A missing folder adds nothing, so the menu keeps only Save and the separator.
            if (Directory.Exists(directory))
            {
                string[] subdirs = Directory.GetDirectories(directory, "*", SearchOption.TopDirectoryOnly);
                foreach (string i in subdirs)
                {
                    // GetFileNameWithoutExtension also trims a folder name after its last dot, so
                    // "Old.Metal" shows as "Old", and underscores become spaces.
                    MenuItem item = new MenuItem() { Header = Path.GetFileNameWithoutExtension(i).Replace("_", " "), ItemContainerStyle = (Style)this.FindResource("CMSMenuItemExtended") };
                    _menuItem.Items.Add(item);
                    string[] files = Directory.GetFiles(i, "*.xml");
                    if (files.Length == 0)
                    {
                        // A folder with no .xml files of its own is shown greyed out.
                        item.IsEnabled = false;
                    }
                    else
                    {
                        foreach (string file in files)
                        {
                            // The full file path goes in Tag because menuContent_Click reads the
                            // preset location back from it.
                            MenuItem contentItem = new MenuItem() { Header = Path.GetFileNameWithoutExtension(file).Replace("_", " "), Tag = file };
                            contentItem.Click += menuContent_Click;
                            item.Items.Add(contentItem);
                        }
                    }
                    MenuFromDirectoryRecursive(i, item);
                }
            }



        }

        /// <summary>
        /// Chooses the root type for the new NormalObject. A normal layer always maps to
        /// kMainGroup; any other layer keeps its own RootType. The preset is applied, and the UI
        /// and previewer refreshed, only when the object ends up with a LayerSet.
        /// </summary>
        void menuContent_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.MenuItem menuItem = (sender as System.Windows.Controls.MenuItem);

            Layer parentLayer = (GetParentWindow().DataContext as Layer);
            ERootType normalType = parentLayer.RootType;
            if (parentLayer.IsNormal)
            {
                normalType = ERootType.kMainGroup;
            }

            NormalObject normalObject = new NormalObject(normalType);
            if (normalObject.LayerSet != null)
            {
                normalObject.ApplyPreset(menuItem.Tag.ToString());
                CWindowFunctions.ReloadUI();
                Normal.CNormalCommon.UpdatePreviewerFromActiveDocument();
            }


        }

        private void MenuItem_Convert_NormalToAO(object sender, System.Windows.RoutedEventArgs e)
        {
            AmbientOcclusion.AmbientOcclusionObject convObject = new AmbientOcclusion.AmbientOcclusionObject(true);
            // The previewer is refreshed for the "AO" channel before the main UI is reloaded.
            CommonFunctions.UpdatePreviewerFromActiveDocument("AO");
            CWindowFunctions.ReloadUI();
        }

        private void MenuItem_Convert_NormalToHeight(object sender, System.Windows.RoutedEventArgs e)
        {

            // Holds the current document so it can be made active again once the conversion, which
            // may change the active document, has finished.
            dynamic normalDoc = EvvezoPSWrapper.App.ActiveDocument;
            // The default contour file is set before the HeightObject is built.
            Normal.CNormalCommon.SetDefaultContourFile();

            NDO.Height.HeightObject convObject = new NDO.Height.HeightObject();
            CommonFunctions.UpdatePreviewerFromActiveDocument("Height");
            EvvezoPSWrapper.App.ActiveDocument = normalDoc; //extra safety, if messed up above
        }

        private void MenuItem_Convert_NormalToOrganicHeight(object sender, System.Windows.RoutedEventArgs e)
        {
            // Reads the bit depth and tweaking curve from the settings; after the conversion the
            // displacement slider in the main window is reset to zero.
            NDO.Height.HeightObject convObject = new NDO.Height.HeightObject("Normal", true, Properties.Settings.Default.SixteenBit, true, Properties.Settings.Default.TweakingCurve);
            CommonFunctions.UpdatePreviewerFromActiveDocument("Height");
            (CWindowFunctions.mainWindow.FindName("DisplacementView") as DisplacementView).DisplacementSlider.Value = 0.0;
            CWindowFunctions.ReloadUI();
        }

        private void MenuItem_Convert_PhotoNormalToHeight(object sender, System.Windows.RoutedEventArgs e)
        {
            dynamic normalDoc = EvvezoPSWrapper.App.ActiveDocument;
            new NDO.Height.HeightObject(false, true);
            // The previewer refresh and the restore run only if the active document changed during
            // the conversion; otherwise nothing more happens.
            if (EvvezoPSWrapper.App.ActiveDocument != normalDoc)
            {
                CommonFunctions.UpdatePreviewerFromActiveDocument("Height");
                EvvezoPSWrapper.App.ActiveDocument = normalDoc; //extra safety, if messed up above
            }
        }

        private void MenuItem_Convert_NormalToDiffuse(object sender, System.Windows.RoutedEventArgs e)
        {
            // Uses the same save-and-restore pattern as the height conversion, but refreshes the
            // previewer for "Albedo".
            dynamic normalDoc = EvvezoPSWrapper.App.ActiveDocument;
            new Diffuse.DiffuseObject();
            CommonFunctions.UpdatePreviewerFromActiveDocument("Albedo");
            EvvezoPSWrapper.App.ActiveDocument = normalDoc; //extra safety

        }

        private void AutoUpdate3D_Checked_Toggle(object sender, RoutedEventArgs e)
        {
        }

        private void AnimateTransparency_Checked_Toggle(object sender, RoutedEventArgs e)
        {
            // Copies the checked state into a static field on FadeObject, so it applies everywhere
            // that flag is read.
            FadeObject.m_AnimateTransparency = ((System.Windows.Controls.MenuItem)sender).IsChecked;
        }

        private void MenuItem_File_NewDocument(object sender, MouseButtonEventArgs e)
        {
            // Does nothing while a DocumentWindow is already open, so at most one is started from
            // here.
            if (CWindowFunctions.IsWindowOpen<DocumentWindow>() == true)
            {
                return;
            }

            // The setting chooses between creating the document at once with a fixed name and
            // showing the DocumentWindow, which is then attached to the host application.
            if (Properties.Settings.Default.CreateDocumentViewVisibility == true)
            {
                CWindowFunctions.NewDocument("New NDO normal");
            }
            else
            {
                DocumentWindow documentWindow = new DocumentWindow();
                documentWindow.Show();
                CommonFunctions.AttachToPhotoshop(documentWindow);
            }

        }

        /// <summary>
        /// Runs when the preset menu loads, so the list shows the folder contents as they are at
        /// that moment.
        /// </summary>
        private void Menu_Presets_Loaded(object sender, RoutedEventArgs e)
        {
            CreatePresetMenu(sender as MenuItem);
            UpdateLicenseItems();
        }

        private void MenuItem_NewSculptLayer(object sender, MouseEventArgs e)
        {
            // The argument chooses an ordinary sculpt layer (false) or an edgeless one (true, as
            // in the next handler).
            CWindowFunctions.NewSculptLayer(false);
        }
        private void MenuItem_NewEdgelessSculptLayer(object sender, MouseEventArgs e)
        {
            CWindowFunctions.NewSculptLayer(true);
        }
        private void MenuItem_NewMultiLayer(object sender, MouseEventArgs e)
        {
            // Any exception here is shown to the user, and the steps after the failing one are skipped.
            try
            {
                new NormalObject();
                CWindowFunctions.ReloadUI();

                //make sure the appropriate tool is selected
                PhotoshopCustomFunctions.SelectTool("paintbrushTool");

                // Starts the host application's executable from its install path, after the layer
                // is created and the brush tool is selected.
                Process.Start(EvvezoPSWrapper.App.Path + "/Photoshop.exe");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        private void MenuItem_PasteToNormal(object sender, RoutedEventArgs e)
        {
            // Saves the AutoCreateNormal setting, forces it on for the paste, then puts the saved
            // value back after the UI reload.
            bool aoWasForced = Properties.Settings.Default.AutoCreateNormal;
            Properties.Settings.Default.AutoCreateNormal = true;
            CWindowFunctions.Paste();
            CWindowFunctions.ReloadUI();
            Properties.Settings.Default.AutoCreateNormal = aoWasForced;
            Normal.CNormalCommon.UpdatePreviewerFromActiveDocument();
        }

        private void MenuItem_CopyToClipboard(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.CopyToClipboard();
        }

        private void MenuItem_Tutorials(object sender, RoutedEventArgs e)
        {
            // In each of these link handlers, Process.Start with a web address asks the shell to
            // open it, normally in the default browser.
            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo("http://vendor.example/forum/index.php?topic=5.0");
            Process myProcess = Process.Start(myProcessStartInfo);
        }
        private void MenuItem_nDo2Online(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo("http://vendor.example/");
            Process myProcess = Process.Start(myProcessStartInfo);
        }

        private void MenuItem_Legal(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo("http://vendor.example/nDo2/ToS.pdf");
            Process myProcess = Process.Start(myProcessStartInfo);
        }

        private void MenuItem_DownloadLatest(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo("http://vendor.example/nDo2/nDo2_release.exe");
            Process myProcess = Process.Start(myProcessStartInfo);
        }

        private void MenuItem_Twitter(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo("http://twitter.com/ExampleVendor");
            Process myProcess = Process.Start(myProcessStartInfo);
        }

        private void MenuItem_Facebook(object sender, RoutedEventArgs e)
        {
            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo("http://www.facebook.com/ExampleVendor");
            Process myProcess = Process.Start(myProcessStartInfo);
        }

        private void MenuItem_Mix_NormalToNDO(object sender, System.Windows.RoutedEventArgs e)
        {
            // Once the normal has been converted, the normal channels are set with the same false
            // argument used elsewhere in this menu.
            PhotoshopCustomFunctions.NormalToNDO();
            CWindowFunctions.SetNormalChannels(false);
        }

        private void MenuItem_Mix_Overlay(object sender, System.Windows.RoutedEventArgs e)
        {
            PhotoshopCustomFunctions.OverlayNormal();
        }


        private void OpenPresetPopup(object sender, MouseEventArgs e)
        {
            // Each call creates and shows a new modeless window.
            PresetWindow presetWindow = new PresetWindow();
            presetWindow.Show();
        }
        private void OpenConvertPopup(object sender, MouseEventArgs e)
        {
            // As with the preset popup, every call opens a further window.
            ConverterWindow converterWindow = new ConverterWindow();
            converterWindow.Show();
        }


        private void SetNormalChannels(object sender, System.Windows.RoutedEventArgs e)
        {
            CWindowFunctions.SetNormalChannels(false);
        }




        private void ToggleOpenGL_Clicked(object sender, RoutedEventArgs e)
        {
            // The setting holds whether OpenGL is on; each click turns it the other way.
            Properties.Settings.Default.ToggleOpenGL = !Properties.Settings.Default.ToggleOpenGL;
            // Passes the value that was just toggled, so the setting and the host application stay
            // in step.
            PhotoshopCustomFunctions.ToggleOpenGL(Properties.Settings.Default.ToggleOpenGL);
        }

        private void Slider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            MainWindow mainWindow = CWindowFunctions.mainWindow;
        }

        private void DeactivateLicense_Click(object sender, RoutedEventArgs e)
        {
        }

        private void ActivateLicense_Click(object sender, RoutedEventArgs e)
        {
        }

        private void UpdateLicenseItems()
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Unlike most handlers, this one reloads the multi-normal UI instead of the general
            // UI.
            CWindowFunctions.ReloadMultiNormalUI();
        }



        private void MenuItem_SubmenuOpened(object sender, RoutedEventArgs e)
        {

        }

        private void Wiki_Click(object sender, RoutedEventArgs e)
        {
            // Opens the learning page the same way the other link handlers do.
            ProcessStartInfo myProcessStartInfo = new ProcessStartInfo("http://vendor.example/learn");
            Process myProcess = Process.Start(myProcessStartInfo);
        }

    }
}
