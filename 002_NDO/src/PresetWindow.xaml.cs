/*
 * Drives a preset picker window that does its own dragging and edge resizing. The constructor
 * builds a tree of preset category folders and a thumbnail list of the preset XML files under the
 * script root's presets\NormalPresets folder. The tree, the search box and a "SHOW ALL" entry each
 * refill that list, and selecting a list item expands the matching tree path. The three apply
 * actions first bring an image into a document: a chosen file, the active document, or a new
 * document pasted from the clipboard. They then share ApplyPreset, which builds a NormalObject,
 * applies the selected XML and refreshes the UI and previewer, while keepOpenAfterApply lets a
 * multi-file run keep the window alive between files.
 */
using System;
using System.Windows;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Windows.Media.Imaging;
namespace NDO
{
    /// <summary>
    /// Interaction logic for PresetWindow.xaml
    /// </summary>
    public partial class PresetWindow : Window
    {
        /// <summary>
        /// Mode and fill codes passed to the host document calls: GrayScale is compared against a
        /// duplicated document's Mode, RGB is the target of ChangeMode, and the NewDocument/Fill
        /// pair is used when the clipboard document is created.
        /// </summary>
        private const int DocumentModeGrayScale = 1;
        private const int DocumentModeRGB = 2;
        private const int NewDocumentModeRGB = 2;
        private const int DocumentFillTransparent = 3;

        /// <summary>
        /// Set in InitializeWindowSource when SourceInitialized fires; ResizeWindow reads its
        /// Handle, so it is null until then.
        /// </summary>
        private System.Windows.Interop.HwndSource hwndSource;
        /// <summary>
        /// True only while ApplyPresetToFile loops over its chosen files; it stops ApplyPreset from
        /// closing the window after each one.
        /// </summary>
        private bool keepOpenAfterApply;

        public PresetWindow()
        {
            this.InitializeComponent();

            // Insert code required on object creation below this point.
            this.SourceInitialized += new System.EventHandler(this.InitializeWindowSource);
            // The tree is built only when the XAML left it empty. The "SHOW ALL" entry goes first
            // and is selected, and it gets a PreviewMouseDown handler rather than Selected,
            // because it has no DirectoryInfo Tag for item_Selected to read.
            if (this.PresetBrowser.Items.Count == 0)
            {
                this.PresetBrowser.Items.Clear();

                TreeViewItem allItem = new TreeViewItem();
                allItem.Style = (Style)FindResource("PresetTreeViewItem");
                allItem.Header = "SHOW ALL";
                allItem.PreviewMouseDown += allItem_PreviewMouseDown;
                PresetBrowser.Items.Add(allItem);
                allItem.IsSelected = true;
                // Root-level folders get upper-case headers because _isRoot is true;
                // PresetListBoxItem_Selected compares headers case-insensitively, so they still
                // match the file paths.
                DirectoryInfo rootDirInfo = new DirectoryInfo(UILibrary.EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets");
                PopulateTreeView(rootDirInfo, PresetBrowser.Items, true);

                PopulateListBox(UILibrary.EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets"); // select all item populates list with all presets
            }
            // Both buttons are set once here from the document count and clipboard contents at
            // construction.
            ActiveDocButton.IsEnabled = UILibrary.EvvezoPSWrapper.App.Documents.Count > 0;
            ClipBoardButton.IsEnabled = System.Windows.Clipboard.GetDataObject().GetDataPresent(System.Windows.DataFormats.Bitmap);
        }

        /// <summary>Initializes the source of the window.</summary>
        /// <param name="sender">The window that raised the event.</param>
        /// <param name="e">A RoutedEvent that contains state information and event data.</param>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            this.hwndSource = PresentationSource.FromVisual((System.Windows.Media.Visual)sender) as System.Windows.Interop.HwndSource;
        }

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, UInt32 Msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Each value is the edge code that ResizeWindow adds to the system size command.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // 0x112 is WM_SYSCOMMAND and 61440 is SC_SIZE (0xF000); adding the edge code starts a
            // native resize from that edge. For example, Right gives 61440 + 2 = 61442.
            SendMessage(hwndSource.Handle, 0x112, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        private void ResetCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Undoes what Resize set up: the arrow cursor returns and LayoutRoot is re-enabled
            // only once the left button is up, so content stays disabled while a resize drag is
            // still in progress.
            if (System.Windows.Input.Mouse.LeftButton != System.Windows.Input.MouseButtonState.Pressed)
            {
                Cursor = System.Windows.Input.Cursors.Arrow;
                LayoutRoot.IsEnabled = true;
            }
        }

        private void Resize(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Content is disabled for the length of the resize, and ResetCursor turns it back on.
            // The sender must be one of the named edge Rectangles; any other name only disables.
            LayoutRoot.IsEnabled = false;
            var name = (sender as System.Windows.Shapes.Rectangle).Name;
            switch (name)
            {
                case "top":
                    ResizeWindow(ResizeDirection.Top);
                    break;
                case "bottom":
                    ResizeWindow(ResizeDirection.Bottom);
                    break;
                case "left":
                    ResizeWindow(ResizeDirection.Left);
                    break;
                case "right":
                    ResizeWindow(ResizeDirection.Right);
                    break;
                case "topLeft":
                    ResizeWindow(ResizeDirection.TopLeft);
                    break;
                case "topRight":
                    ResizeWindow(ResizeDirection.TopRight);
                    break;
                case "bottomLeft":
                    ResizeWindow(ResizeDirection.BottomLeft);
                    break;
                case "bottomRight":
                    ResizeWindow(ResizeDirection.BottomRight);
                    break;
            }
        }

        private void DisplayResizeCursor(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Uses the same Rectangle names as Resize, so the cursor matches the edge that will
            // move: vertical for top and bottom, horizontal for left and right, and diagonals for
            // the corners.
            var name = (sender as System.Windows.Shapes.Rectangle).Name;
            switch (name)
            {
                case "top":
                    Cursor = System.Windows.Input.Cursors.SizeNS;
                    break;
                case "bottom":
                    Cursor = System.Windows.Input.Cursors.SizeNS;
                    break;
                case "left":
                    Cursor = System.Windows.Input.Cursors.SizeWE;
                    break;
                case "right":
                    Cursor = System.Windows.Input.Cursors.SizeWE;
                    break;
                case "topLeft":
                    Cursor = System.Windows.Input.Cursors.SizeNWSE;
                    break;
                case "topRight":
                    Cursor = System.Windows.Input.Cursors.SizeNESW;
                    break;
                case "bottomLeft":
                    Cursor = System.Windows.Input.Cursors.SizeNESW;
                    break;
                case "bottomRight":
                    Cursor = System.Windows.Input.Cursors.SizeNWSE;
                    break;
            }
        }

        private void Drag(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not down;
                // catching it makes such mouse-downs do nothing.
                DragMove();
            }
            catch (InvalidOperationException)
            {
                // suppresses exceptions
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }




        private void Search_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Each key release rebuilds the list from a fresh recursive scan of all preset XML
            // files, so the results ignore the folder selected in the tree.
            PresetListBox.Items.Clear();
            string searchTerm = (sender as TextBox).Text.ToLower().Trim();

            foreach (string file in System.IO.Directory.GetFiles(UILibrary.EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets", "*.xml", SearchOption.AllDirectories))
            {
                string fileName = Path.GetFileNameWithoutExtension(file);
                string dirName = Path.GetDirectoryName(file);
                // Keeps only the last folder segment, including its leading backslash; for
                // example, ...\NormalPresets\Metal\Rust.xml gives \Metal. A term matches either
                // that folder or the file name, and an empty term matches every file.
                dirName = dirName.Substring(dirName.LastIndexOf("\\"));
                if (fileName.ToLower().Contains(searchTerm) || dirName.ToLower().Contains(searchTerm))
                {
                    ListBoxItem item = CreatePresetItem(file);
                    item.Tag = file;
                    PresetListBox.Items.Add(item);
                }
            }
            // Preselecting the first hit lets ApplyPreset run without another click; with no hits
            // nothing is selected, and ApplyPreset returns at once.
            if (PresetListBox.Items.Count > 0)
            {
                PresetListBox.SelectedItem = PresetListBox.Items.GetItemAt(0);
            }
        }

        private void SearchPreset_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }


        private void SavePresetClick(object sender, RoutedEventArgs e)
        {
            // The main window is reached dynamically, and the DataContext of its m_nDo member is
            // passed to CWindowFunctions.SavePreset as a Layer.
            dynamic window = Application.Current.MainWindow;
            var nDO = window.m_nDo;
            CWindowFunctions.SavePreset(nDO.DataContext as Layer);
        }

        /// <summary>
        /// Keeps NoEdgeBevel and IsTileable from both being checked: ticking one while the other is
        /// on sets the other to the opposite, which unchecks it. For example, with IsTileable on,
        /// ticking NoEdgeBevel makes IsTileable !true = false.
        /// </summary>
        private void NoEdgeBevelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (IsTileableCheckBox.IsChecked.Value)
            {
                IsTileableCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
            }
        }

        private void NoEdgeBevel_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            
            // Toggles the box directly for mouse-ups that arrive here, then applies the same
            // exclusion as NoEdgeBevelCheckBox_Click.
            NoEdgeBevelCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
            if (IsTileableCheckBox.IsChecked.Value)
            {
                IsTileableCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
            }
        }

        private void IsTileableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (NoEdgeBevelCheckBox.IsChecked.Value)
            {
                NoEdgeBevelCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;
            }
        }

        private void IsTileable_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Mirrors NoEdgeBevel_PreviewMouseUp with the two boxes' roles swapped.
            IsTileableCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;
            if (NoEdgeBevelCheckBox.IsChecked.Value)
            {
                NoEdgeBevelCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;
            }
        }

        private void PreProcess_PreviewMouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PreProcessCheckBox.IsChecked = !PreProcessCheckBox.IsChecked;
        }

        void PopulateTreeView(DirectoryInfo _baseDirectory, ItemCollection _baseItemCollection, bool _isRoot)
        {
            // Depth-first: each subfolder becomes a TreeViewItem whose Tag is its DirectoryInfo,
            // and its own subfolders are then added beneath it. A folder with no subfolders adds
            // nothing.
            if (_baseDirectory.GetDirectories().Length > 0)
            {
                foreach (DirectoryInfo subDir in _baseDirectory.GetDirectories())
                {
                    TreeViewItem subTree = new TreeViewItem();
                    subTree.Style = (Style)FindResource("PresetTreeViewItem");
                    subTree.Header = _isRoot ? subDir.Name.ToUpper() : subDir.Name;
                    subTree.Tag = subDir;
                    subTree.Selected += item_Selected;
                    _baseItemCollection.Add(subTree);

                    PopulateTreeView(subDir, subTree.Items, false);
                }
            }
        }
        void item_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            // Selected is a routed event that bubbles through ancestor items, so the handler reads
            // PresetBrowser.SelectedItem rather than sender to list the folder that was actually
            // chosen, including XML files in all its subfolders.
            DirectoryInfo selectedDir = (PresetBrowser.SelectedItem as TreeViewItem).Tag as DirectoryInfo;
            PopulateListBox(selectedDir.FullName);
        }
        void PopulateListBox(string _basePath)
        {
            // Clears the list, adds every *.xml found under _basePath at any depth, and selects
            // the first; an empty folder leaves the list empty with nothing selected.
            PresetListBox.Items.Clear();
            // Do recursive call for Directory
            foreach (string file in System.IO.Directory.GetFiles(_basePath, "*.xml", SearchOption.AllDirectories))
            {
                PresetListBox.Items.Add(CreatePresetItem(file));
            }
            if (PresetListBox.Items.Count > 0)
            {
                PresetListBox.SelectedItem = PresetListBox.Items.GetItemAt(0);
            }
        }
        void allItem_PreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            PopulateListBox(UILibrary.EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets"); // select all item populates list with all presets
        }

        ListBoxItem CreatePresetItem(string _file)
        {
            ListBoxItem myListBoxItem = new ListBoxItem();
            myListBoxItem.Tag = _file;
            var imgPath = _file.Replace(".xml", ".jpg");
            if (!File.Exists(imgPath)) imgPath = UILibrary.EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets\\customPreset.jpg";
            var img = UILibrary.CommonFunctions.LoadBitmapImageNolock(imgPath);
            System.Windows.Controls.Image img2 = new System.Windows.Controls.Image { Source = img, Width = 128, Height = 128 };
            myListBoxItem.Content = img2;
            myListBoxItem.ToolTip = Path.GetFileNameWithoutExtension(_file).ToUpper();
            return myListBoxItem;

        }

        private void PresetListBoxItem_Selected(object sender, System.Windows.RoutedEventArgs e)
        {
            string basePath = Path.GetFullPath(UILibrary.EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets");
            // Turns the preset path into its folder chain below the presets root; for example,
            // ...\NormalPresets\Metal\Rust\Old.xml gives [Metal, Rust, Old.xml]. Both sides go
            // through GetFullPath so that the prefix removal lines up.
            string[] treeViewPath = Path.GetFullPath((sender as ListBoxItem).Tag.ToString()).Replace(basePath + "\\", "").Split('\\');
            // first folder
            ItemCollection items = PresetBrowser.Items;

            // Walks one tree level per segment: a header that matches case-insensitively is
            // expanded, and its children become the next level to search. The final file-name
            // segment matches no folder header and expands nothing.
            for (int i = 0; i < treeViewPath.Length; i++)
            {
                foreach (TreeViewItem treeItem in items)
                {
                    if (treeItem.Header.ToString().Equals(treeViewPath[i],StringComparison.CurrentCultureIgnoreCase))
                        {
                            treeItem.IsExpanded = true;
                            items = treeItem.Items;
                        }
                }
            }
        }

        private void ApplyPresetToFile(object sender, System.Windows.RoutedEventArgs e)
        {
            // The current directory is saved and restored around the dialog, so the folder the
            // user browses to does not become the process working directory.
            string curDir = System.Environment.CurrentDirectory;
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();
            dlg.Title = "Select one or more source textures!";
            dlg.FileName = "Photo source";// Default file name
            dlg.DefaultExt = ".psd"; // Default file extension
            dlg.Filter = "All files (*.*)|*.*";
            dlg.Multiselect = true;

            // Show open file dialog box
            bool? result = dlg.ShowDialog();
            System.Environment.CurrentDirectory = curDir;
            // Process open file dialog box results
            if (result == true)
            {
                // Open document
                keepOpenAfterApply = true;
                // Files that fail to open are skipped. With keepOpenAfterApply set, ApplyPreset
                // hides the window but leaves it open, so the same selected preset is reused for
                // each file. Afterwards the window closes only if a run hid it.
                foreach (string filename in dlg.FileNames)
                {
                    if (PhotoshopCustomFunctions.OpenFile(filename))
                    {

                        ApplyPreset();
                    }
                }
                keepOpenAfterApply = false;
                if (!this.IsVisible) this.Close();

               
            }
        }

        private void ApplyPresetToActiveDoc(object sender, System.Windows.RoutedEventArgs e)
        {
            
            // Works on whichever document is currently active.
            ApplyPreset();
        }

        private void ApplyPresetToClipBoard(object sender, System.Windows.RoutedEventArgs e)
        {
            // The preset runs only when a bitmap was found and pasted into the new document with
            // this name.
            if (PasteClipBoardToNewDocument("New Photo-normal"))
            {
                ApplyPreset();
            }
            
        }
        bool PasteClipBoardToNewDocument(string documentName)
        {
            // HANDLES CLIPBOARD
            if (System.Windows.Clipboard.GetDataObject().GetDataPresent(System.Windows.DataFormats.Bitmap))
            {
                BitmapSource bms = System.Windows.Clipboard.GetImage();
                // The new document is sized to the clipboard image's pixel width and height before
                // the paste.
                UILibrary.EvvezoPSWrapper.App.Documents.Add((double)bms.PixelWidth, (double)bms.PixelHeight, null, documentName, NewDocumentModeRGB, DocumentFillTransparent, null, null, null);

                if (PhotoshopCustomFunctions.Paste())
                {
                    return true;
                }
            }
            // Reached both when no bitmap is on the clipboard and when Paste fails after the
            // document was created; in either case the caller skips ApplyPreset.
            new CEHModalDialog("No image was found in clipboard!", "Oops!", false).ShowDialog();
            return false;
        }
        void ApplyPreset()
        {


            
            // With no preset selected this returns before hiding, so the window stays visible and
            // ApplyPresetToFile will not close it.
            if (PresetListBox.SelectedItem == null) return;
            this.Hide();
            // Full XML path taken from the Tag set in CreatePresetItem.
            var presetPath = System.IO.Path.GetFullPath((PresetListBox.SelectedItem as ListBoxItem).Tag.ToString());
            NormalObject n;
            bool updatePreview = true;
            object dupe = null;
            // With NormalViewVisibility on, a PBR-skin NormalObject is tried first. If its
            // constructor throws, the same document preparation as the else branch runs and a
            // materials NormalObject is used instead.
            if (Properties.Settings.Default.NormalViewVisibility)
            {
                try
                {
                    n = new NormalObject(UILibrary.ERootType.kSubToolPBRSkin);
                }
                catch
                {
                    // Keeps a reference to the document that was active before duplicating.
                    dupe = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                    var m = PhotoshopCustomFunctions.DuplicateToNewDocument("first", "BaseMaterial [Normal]", true);
                    var ph = CWindowFunctions.GetTempNormalPath("BaseMaterial [Normal]");
                    // Script run in the host that saves the active document to the temp path with
                    // PhotoshopSaveOptions; the path is passed through FixPath and embedded in
                    // single quotes.
                    string JSXPSD_SaveAs = "var saveFile = new File('" + UILibrary.CommonFunctions.FixPath(Path.GetFullPath(ph)) + "');" +
                                      "var saveOptions = new PhotoshopSaveOptions();" +
                                      "activeDocument.saveAs(saveFile, saveOptions, false, Extension.LOWERCASE);";

                    UILibrary.CommonFunctions.RunJSXInstruction("", JSXPSD_SaveAs);
                    // The previewer project folder sits beside the saved temp file and is created
                    // on first use, before the previewer is pointed at it and fed the document as
                    // Albedo.
                    var previewpath = Path.GetFullPath(Path.GetDirectoryName(ph) + "/previewer");
                    if (!Directory.Exists(previewpath)) Directory.CreateDirectory(previewpath);
                    UILibrary.CommonFunctions.SetPreviewerProjectPath(previewpath);
                    UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Albedo", true);

                    m.ArtLayers.Add().Delete();
                    // A grayscale duplicate is converted to RGB before the NormalObject is built
                    // over it.
                    if ((int)m.Mode == DocumentModeGrayScale)
                    {
                        m.ChangeMode(DocumentModeRGB, null);
                    }
                    n = new NormalObject(UILibrary.ERootType.kSubToolMats);
                }
            }
            else
            {
                // Same preparation as the catch block above, used whenever NormalViewVisibility is
                // off.
                dupe = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                var m = PhotoshopCustomFunctions.DuplicateToNewDocument("first", "BaseMaterial [Normal]", true);
                var ph = CWindowFunctions.GetTempNormalPath("BaseMaterial [Normal]");
                string JSXPSD_SaveAs = "var saveFile = new File('" + UILibrary.CommonFunctions.FixPath(Path.GetFullPath(ph)) + "');" +
                                  "var saveOptions = new PhotoshopSaveOptions();" +
                                  "activeDocument.saveAs(saveFile, saveOptions, false, Extension.LOWERCASE);";

                UILibrary.CommonFunctions.RunJSXInstruction("", JSXPSD_SaveAs);
                var previewpath = Path.GetFullPath(Path.GetDirectoryName(ph) + "/previewer");
                if (!Directory.Exists(previewpath)) Directory.CreateDirectory(previewpath);
                UILibrary.CommonFunctions.SetPreviewerProjectPath(previewpath);
                UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Albedo", true);

                m.ArtLayers.Add().Delete();
                if ((int)m.Mode == DocumentModeGrayScale)
                {
                    m.ChangeMode(DocumentModeRGB, null);
                }
                n = new NormalObject(UILibrary.ERootType.kSubToolMats);
            }
            // Whichever NormalObject was built applies the XML; the UI then reloads and the
            // previewer receives the result as its Normal input.
            n.ApplyPreset(presetPath);
            CWindowFunctions.ReloadUI();
            if (updatePreview)
            {
                Normal.CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", true, false);
            }
            else
            {
                var doc = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                var instructionOBJ = doc.Info.Instructions;
                string instruction = instructionOBJ;
                UILibrary.EvvezoPSWrapper.App.ActiveDocument = dupe;
                UILibrary.EvvezoPSWrapper.App.ActiveDocument.Info.Instructions = instruction;
                UILibrary.EvvezoPSWrapper.App.ActiveDocument = doc;

            }
            // The window is closed here only when not inside ApplyPresetToFile's multi-file loop.
            if (!keepOpenAfterApply) this.Close();


        }

    }
}
