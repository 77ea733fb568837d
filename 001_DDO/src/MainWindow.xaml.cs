/*
 * Main window of a WPF tool that drives an image editor holding .psd/.psb documents through
 * late-bound COM calls. At launch it either runs a command-line batch or checks that a process
 * whose name contains "SUITE" is running before building the UI. A batch loads and renders each
 * input project through a hidden BaseCreator window, then closes. In interactive use, MouseMoved
 * and MyKeyDown call PopulateUI, which starts uiWorker, whose DoWork runs
 * ForcePopulateLayerExplorer off the UI thread. That method reads the active document and layer,
 * compares them with the last* fields cached by the previous pass, and rebuilds only the parts
 * that changed (material list, map buttons, layer crumbs), pushing every UI change through the
 * Dispatcher before handing the layer list to FindLayers. ClearAll and ClearLayerList reset those
 * caches so the next pass redraws.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using UILibrary;

using System.Collections;
using System.Collections.Generic;
using System.Linq;

using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace DDO
{
    public partial class MainWindow : Window
    {

        //Declarations
        #region Declarations

        private dynamic App => EvvezoPSWrapper.App;
        /// <summary>
        /// Same handle as App; being dynamic, every member call on it is resolved only at runtime,
        /// so a misspelt member fails when executed, not when compiled.
        /// </summary>
        private dynamic m_App => EvvezoPSWrapper.App;
        private HwndSource hwndSource;

        /// <summary>
        /// Single worker shared by every refresh request; PopulateUI decides whether to start it or
        /// ask it to cancel.
        /// </summary>
        private BackgroundWorker uiWorker;
        private object lastSelectedLayer;
        private object lastSelectedGroup;
        private int lastGroupSize;
        /// <summary>
        /// Document ID of the last completed pass; together with lastActiveLayerID it drives the
        /// early return in ForcePopulateLayerExplorer, and -1 means no pass yet.
        /// </summary>
        private int lastDocumentID;
        /// <summary>
        /// Project name of the last pass; any change rebuilds the material combobox, and an empty
        /// value forces that rebuild.
        /// </summary>
        private string lastProjectName;
        private bool isMultiDocument;
        private int lastDocumentSize;
        private int lastActiveLayerID;
        private int lastLayerParentID;
        private int lastLayerParentLayerCount;
        /// <summary>
        /// Number of sibling map files found for the last project; with the project name it decides
        /// whether the map buttons are rebuilt or only re-checked.
        /// </summary>
        private int lastMapComponentCount;
        /// <summary>
        /// Layer IDs of the last pass, outermost first; compared element by element to skip
        /// rebuilding unchanged crumbs.
        /// </summary>
        private ArrayList previousLayerTree;

        private UserActivityHook actHook;
        #endregion


        public ArrayList m_PaintedMaps = new ArrayList();

        private String m_MapType = String.Empty;

        /// <summary>
        /// True when the active document's name contains " [Normal]."; refreshed on each pass that
        /// gets past the early returns.
        /// </summary>
        private bool m_IsNormal;

        private FileSystemWatcher m_ProjectWatcher;

        private IntPtr ps = IntPtr.Zero;

        //API Declarations
        #region DLL Function Mappings
        [DllImport("user32.dll", CharSet = CharSet.Auto)]

        static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]

        static extern bool SetWindowPos(
             IntPtr hWnd,           // window handle
             IntPtr hWndInsertAfter,    // placement-order handle
             int X,         // horizontal position
             int Y,         // vertical position
             int cx,            // width
             int cy,            // height
             uint uFlags);          // window positioning flags

        /// <summary>
        /// Standard SetWindowPos flags, combinable with |: keep the current size, keep the current
        /// position, show, hide.
        /// </summary>
        const uint SWP_NOSIZE = 0x0001;
        const uint SWP_NOMOVE = 0x0002;
        const uint SWP_SHOWWINDOW = 0x0040;
        const uint SWP_HIDEWINDOW = 0x0080;
        
        [DllImport("user32.dll")]
        static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// ShowWindow commands for hiding and showing a window by handle.
        /// </summary>
        const int SW_HIDE = 0;
        const int SW_SHOW = 1;
        #endregion

        //License Management
        #region License Management

        public bool m_ActivationEnabled = true;

        // Communication with 3D Application
        EvvezoTCPClient g_UE4Client;

        /// <summary>
        /// The body is empty, so the constructor's first call to it changes no state.
        /// </summary>
        private void InitiateLicenseActivationWorkflow()
        {
        }

        #endregion

        //General Settings and License Override
        #region General Settings and License Override

        public MainWindow()
        {
            InitiateLicenseActivationWorkflow();

            //First check if we are going to render in command line mode
            try
            {
                // GetCommandLineArgs puts the executable path at index 0, so Length > 1 means at
                // least one real argument was given.
                String[] args = System.Environment.GetCommandLineArgs();
                if (args.Length > 1)
                {
                    List<String> inputPaths = new List<String>();
                    List<String> outputPaths = new List<String>();
                    List<String> exportPaths = new List<String>();
                    bool deleteSource;
                    bool hidePhotoshop;
                    ReadBatchArguments(args, inputPaths, outputPaths, exportPaths, out deleteSource, out hidePhotoshop);

                    // If arguments were given but none followed -inputpaths, this block is skipped
                    // and the normal window is built without the "SUITE" process check, which only
                    // runs in the else branch below.
                    if (inputPaths.Count != 0)
                    {
                        // With -hidephotoshop 1 the editor is closed and restarted invisibly
                        // before the batch, and closed again once every input is done.
                        if (hidePhotoshop)
                        {
                            CommonFunctions.ClosePhotoshop();
                            CommonFunctions.StarPhotoshopInvisible();
                        }
                        // Both run once before the loop, so each BaseCreator in it starts with the
                        // shared folder already prepared.
                        CommonFunctions.SolveSharedFolder();
                        CommonFunctions.CreateSharedFolderContents();
                        for (int x = 0; x < inputPaths.Count; x++)
                        {
                            String path = inputPaths[x];
                            String dest = null;
                            String destExport = null;
                            // Outputs pair with inputs by position only when the counts match;
                            // otherwise every input uses the first output. Example: inputs a, b, c
                            // with outputs X, Y, Z give a→X, b→Y, c→Z; with only X, Y all three
                            // get X. A missing folder is created first, and with no outputs dest
                            // stays null when passed to Render.
                            if (outputPaths.Count > 0)
                            {
                                if (outputPaths.Count == inputPaths.Count)
                                {
                                    dest = outputPaths[x];
                                }
                                else
                                {
                                    dest = outputPaths[0];
                                }
                                if (!Directory.Exists(dest))
                                {
                                    Directory.CreateDirectory(dest);
                                }
                            }

                            // Same pairing rule as the outputs. The chosen export folder is stored
                            // in the Path setting after FixPath, so it is overwritten per input
                            // and holds the last input's folder when the loop ends.
                            if (exportPaths.Count > 0)
                            {
                                if (exportPaths.Count == inputPaths.Count)
                                {
                                    destExport = exportPaths[x];
                                }
                                else
                                {
                                    destExport = exportPaths[0];
                                }
                                if (!Directory.Exists(destExport))
                                {
                                    Directory.CreateDirectory(destExport);
                                }
                                Properties.Settings.Default.Path = CommonFunctions.FixPath(destExport);
                            }

                            // A fresh BaseCreator per input: Show then Hide brings its window into
                            // existence without leaving it on screen, then the project at path is
                            // loaded and rendered. Render's return value replaces dest, so from
                            // here on dest is whatever folder Render reports, not necessarily the
                            // requested one.
                            BaseCreator b = new BaseCreator();
                            b.Show();
                            b.Hide();
                            b.MultiClickLoad(path);
                            dest = b.Render(!deleteSource, true, dest);
                            // Runs before the deletion below, so the project is already closed
                            // when its folder is removed.
                            DDOStyles.CloseDDOProject(false, !deleteSource, true, false);
                            // Deletes the folder Render returned, with all its contents; any
                            // failure is ignored and the batch moves on. deleteSource can only be
                            // true when export paths were given, as ReadBatchArguments enforces.
                            if (deleteSource)
                            {
                                try
                                {
                                    Directory.Delete(dest, true);
                                }
                                catch
                                {

                                }
                            }
                            b.Close();
                        }

                        if (hidePhotoshop)
                        {
                            CommonFunctions.ClosePhotoshop();
                        }
                        // Reached only after every input; the window closes before
                        // InitializeComponent runs, so the UI is never built in batch mode.
                        System.Windows.MessageBox.Show("Batching done!");

                        Close();
                        return;
                    }
                }
                else
                {
                    // Interactive launch: counts running processes whose name contains "SUITE".
                    // With none the user is told and the window closes before InitializeComponent;
                    // one or more lets startup continue.
                    int ddv = 0;
                    foreach (Process a in Process.GetProcesses())
                    {
                        if (a.ProcessName.Contains("SUITE"))
                        {
                            ddv++;
                        }
                    }
                    if (ddv == 0)
                    {
                        System.Windows.MessageBox.Show("Please launch DDO from the SUITE toolbar instead! Closing DDO.exe.", "Closing DDO");
                        Close();
                        return;
                    }

                }
            }
            catch (Exception e)
            {
                // A failed batch says so and closes, as a finished one does.
                if (System.Environment.GetCommandLineArgs().Contains("-inputpaths"))
                {
                    System.Windows.MessageBox.Show("Batching failed: " + e.Message);
                    Close();
                    return;
                }
            }

            // Reached after the batch checks; any exception from them outside a batch is
            // swallowed and startup carries on from here.
            InitializeComponent();

            // InitializeWindowSource runs once the native window handle exists, which is later
            // than this constructor.
            SourceInitialized += InitializeWindowSource;

            // DoWork runs ForcePopulateLayerExplorer on a pool thread, which is why that method
            // reaches every control through its Dispatcher.
            uiWorker = new BackgroundWorker();
            uiWorker.WorkerSupportsCancellation = true;
            uiWorker.WorkerReportsProgress = true;
            uiWorker.DoWork += PopulateLayerExplorer;

            InitializeColorListener();

            // These modes are reset on every start, so values saved by an earlier session never
            // carry over.
            Properties.Settings.Default.IsInvisibleMode = false;
            Properties.Settings.Default.IsTopmost = false;
            Properties.Settings.Default.Is3DPaintMode = false;
            Properties.Settings.Default.ColorPaintLayer = null;
            Properties.Settings.Default.IsColorPaintMode = false;

            // Writes "0" into crossapp.dat in the script runtime folder at each start; a failed
            // write, for example a missing folder, is ignored and does not stop startup.
            String scriptPath = CommonFunctions.GetRuntimePath("script") + @"\";
            try
            {
                File.WriteAllText(scriptPath + "crossapp.dat", "0");
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Collects the command-line batch's arguments: the paths after -inputpaths,
        /// -outputpaths and -exportpaths, and the flags -deletesource and -hidephotoshop.
        /// </summary>
        private static void ReadBatchArguments(String[] args, List<String> inputPaths, List<String> outputPaths, List<String> exportPaths, out bool deleteSource, out bool hidePhotoshop)
        {
            // Both flags default to false, so a switch absent from the command line leaves its
            // feature off.
            deleteSource = false;
            hidePhotoshop = false;

            //Collect all arguments
            for (int i = 0; i < args.Length; i++)
            {
                String arg = args[i];
                // Only arguments starting with "-" act as switches; the outer loop also visits the
                // path values consumed by the inner loops, but skips them because they lack the
                // dash.
                if (arg.StartsWith("-"))
                {
                    if (arg == "-inputpaths")
                    {
                        // Collects each following argument up to the next switch or the end.
                        // Example: -inputpaths A B -outputpaths C gives inputs A, B and output C.
                        // A path that itself starts with "-" ends the list.
                        for (int x = i + 1; x < args.Length; x++)
                        {
                            if (args[x].StartsWith("-"))
                            {
                                break;
                            }
                            else
                            {
                                inputPaths.Add(args[x]);
                            }
                        }
                    }
                    else if (arg == "-outputpaths")
                    {
                        for (int x = i + 1; x < args.Length; x++)
                        {
                            if (args[x].StartsWith("-"))
                            {
                                break;
                            }
                            else
                            {
                                outputPaths.Add(args[x]);
                            }
                        }
                    }
                    else if (arg == "-exportpaths")
                    {
                        for (int x = i + 1; x < args.Length; x++)
                        {
                            if (args[x].StartsWith("-"))
                            {
                                break;
                            }
                            else
                            {
                                exportPaths.Add(args[x]);
                            }
                        }
                    }
                    else if (arg == "-deletesource")
                    {
                        // The value is the next argument; only the exact text "1" turns the flag
                        // on, any other text leaves it false.
                        deleteSource = args[i + 1] == "1";
                    }
                    else if (arg == "-hidephotoshop")
                    {
                        hidePhotoshop = args[i + 1] == "1";
                    }
                }
            }

            // Without export paths deletion is switched off whatever -deletesource said, so source
            // folders are removed only in batches that name export paths.
            if (exportPaths.Count == 0)
            {
                deleteSource = false;
            }
        }

        /// <summary>
        /// Refreshes only for events carrying at least one click of the left button; plain movement
        /// and other buttons are ignored. The button is compared by its enum name.
        /// </summary>
        public void MouseMoved(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            if (e.Clicks > 0)
            {
                if (e.Button.ToString() == "Left")
                {
                    PopulateUI();
                }
            }
        }

        /// <summary>
        /// Restores the position HideAll saved in the UILibrary settings before showing, so the
        /// window reappears where it was hidden.
        /// </summary>
        public void ShowAll()
        {
            this.Top = UILibrary.Properties.Settings.Default.Top;
            this.Left = UILibrary.Properties.Settings.Default.Left;

            this.Show();
        }

        /// <summary>
        /// Saves Top and Left before hiding; ShowAll reads them back.
        /// </summary>
        public void HideAll()
        {
            UILibrary.Properties.Settings.Default.Top = this.Top;
            UILibrary.Properties.Settings.Default.Left = this.Left;
            this.Hide();
        }

        /// <summary>
        /// Refreshes only for the single control character tested here; every other key press is
        /// ignored.
        /// </summary>
        public void MyKeyDown(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            if (e.KeyChar.ToString() == "\u0007")
            {
                PopulateUI();
            }
        }

        /// <summary>
        /// BackgroundWorker throws if RunWorkerAsync is called while it is busy, so a trigger
        /// during a running pass only requests cancellation; no pass is queued, and a later trigger
        /// starts the next one.
        /// </summary>
        public void PopulateUI()
        {
            if (uiWorker.IsBusy)
            {
                uiWorker.CancelAsync();
            }
            else
            {
                uiWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// Map buttons use the UIToolRadioButton style from the window's resources; FindResource
        /// throws if that key is absent.
        /// </summary>
        private RadioButton CreateMapRadioButton(String mapName)
        {
            RadioButton mapButton = new RadioButton();
            mapButton.Content = mapName;
            mapButton.Height = 18;
            mapButton.Margin = new Thickness(0, 0, 0, 0);
            mapButton.Style = (Style)(this.FindResource("UIToolRadioButton"));
            return mapButton;
        }

        /// <summary>
        /// Tag carries the document's full name alongside the displayed material name.
        /// </summary>
        private ComboBoxItem CreateMeshgroupItem(String materialName, String documentFullName)
        {
            ComboBoxItem comboBoxItem = new ComboBoxItem();
            comboBoxItem.Content = materialName;
            comboBoxItem.Tag = documentFullName;
            return comboBoxItem;
        }

        /// <summary>
        /// Same look as a map button, but Tag holds the document object itself rather than its
        /// name.
        /// </summary>
        private RadioButton CreateMaterialButton(String materialName, Object document)
        {
            RadioButton materialButton = new RadioButton();
            materialButton.Content = materialName;
            materialButton.Height = 18;
            materialButton.Margin = new Thickness(0, 0, 0, 0);
            materialButton.Tag = document;
            materialButton.Style = (Style)(this.FindResource("UIToolRadioButton"));
            return materialButton;
        }

        /// <summary>
        /// Builds one crumb of the layer path. A top-level crumb is a plain label; any other is a
        /// clickable label followed by an arrow button. The arrow image is loaded on every call
        /// with IgnoreColorProfile, but only the non-top branch adds it to the panel.
        /// </summary>
        private StackPanel CreateLayerTreeItem(String label, bool isTopLevel, int layerIndex)
        {
            System.Windows.Controls.Image arrow = new System.Windows.Controls.Image();
            BitmapImage logo = new BitmapImage();
            logo.BeginInit();
            logo.CreateOptions = BitmapCreateOptions.IgnoreColorProfile;
            logo.UriSource = new Uri("/UILibrary;Component/img/arrow_explorer.png", UriKind.Relative);
            logo.EndInit();
            arrow.Source = logo;
            arrow.Height = 6;
            arrow.VerticalAlignment = VerticalAlignment.Center;
            arrow.Margin = new Thickness(2, 2, 2, 0);

            Button arrowButton = new Button();
            arrowButton.Content = arrow;
            arrowButton.Height = 24;
            arrowButton.Margin = new Thickness(0, -2, 0, 0);
            arrowButton.Style = (Style)(this.FindResource("UIToolTransparentButtonSquare"));

            Label itemLabel = new Label();
            itemLabel.Content = label;

            StackPanel stackPanel = new StackPanel();
            stackPanel.Orientation = Orientation.Horizontal;

            // Top-level crumbs also set the window's BackButton: disabled when the label is "All",
            // enabled otherwise; the "All" label alone gets 4 units of top margin.
            if (isTopLevel)
            {

                //Back Button
                BackButton.IsEnabled = label != "All";

                itemLabel.Margin = new Thickness(3, label == "All" ? 4 : 0, 0, 0);
                itemLabel.VerticalAlignment = VerticalAlignment.Center;
                stackPanel.Children.Add(itemLabel);
            }
            else
            {
                //Title
                itemLabel.Margin = new Thickness(2, 0, 2, -1);
                itemLabel.Style = (Style)(this.FindResource("IndentedLabel"));

                Button itemButton = new Button();
                itemButton.Content = itemLabel;
                itemButton.Height = 24;
                itemButton.Margin = new Thickness(0, -2, 0, 0);
                itemButton.Style = (Style)(this.FindResource("UIToolTransparentButtonSquare"));
                // Clicking selects the layer at layerIndex, captured when the crumb was built, and
                // refreshes; a COMException from either call abandons the click silently.
                itemButton.Click += delegate (object o, RoutedEventArgs args)
                {
                    try
                    {
                        PhotoshopCustomFunctions.MakeActiveByIndex(layerIndex, false);
                        PopulateUI();
                    }
                    catch (System.Runtime.InteropServices.COMException)
                    {
                        return;
                    }
                };

                stackPanel.Children.Add(itemButton);
                stackPanel.Children.Add(arrowButton);
            }

            return stackPanel;
        }
        #endregion

        //UI Management
        #region UI Management
        public void ClearLayerList()
        {
            // Resetting the IDs to -1 lets the next ForcePopulateLayerExplorer pass its early
            // return, and clearing previousLayerTree forces the crumbs to be rebuilt.
            lastActiveLayerID = lastLayerParentID = lastLayerParentLayerCount = -1;
            previousLayerTree = null;
        }

        public void ClearAll()
        {
            // Each control is cleared through its own Dispatcher so this can be called from the
            // worker thread; Invoke blocks until the UI thread has done it.
            LayerList.Dispatcher.Invoke((Action)delegate {
                LayerList.ItemsSource = null;
            });
            LayerExplorer.Dispatcher.Invoke((Action)delegate {
                LayerExplorer.Children.Clear();
            });
            MapComponents.Dispatcher.Invoke((Action)delegate {
                MapComponents.Children.Clear();
            });
            MaterialComponents.Dispatcher.Invoke((Action)delegate {
                MaterialComponents.Items.Clear();
            });

            // Besides the IDs, lastProjectName becomes empty and lastMapComponentCount -1, so the
            // next pass also rebuilds the material list and the map buttons.
            previousLayerTree = null;
            lastProjectName = "";
            lastLayerParentLayerCount = lastDocumentID = lastActiveLayerID = lastLayerParentID = lastMapComponentCount = -1;
        }

        private void LaunchBaseCreator()
        {
            // Runs on the UI thread because windows can only be created there; the panel is
            // emptied before BaseCreator opens and this window hides.
            this.Dispatcher.Invoke((Action)delegate {
                ClearAll();
                BaseCreator app = new BaseCreator();
                app.Show();
                this.Hide();
            });
        }

        #endregion

        public void ForcePopulateLayerExplorer()
        {

            // Called from the worker thread, so visibility is read through the Dispatcher; nothing
            // is queried from the editor while the window is hidden.
            if (!Dispatcher.Invoke(() => IsVisible))
                return;


            // Without an editor connection there is nothing to read, and the caches stay as they
            // were.
            if (EvvezoPSWrapper.App == null)
            {
                return;
            }

            try
            {
                // A COMException anywhere in this try ends the pass silently; since the last*
                // fields are written only at the end, the next pass repeats every comparison.
                int count = PhotoshopCustomFunctions.GetDocumentNames().Count;

                //If we don't have a document open we will launch Base Creator. If we have one, keep us here!
                if (count == 0)
                {
                    LaunchBaseCreator();
                    return;
                }

                //Collect our needed information. In use by either select 3D Meshgroup or Select Layer
                string activeDocumentFullName = PhotoshopCustomFunctions.GetActiveDocumentFullName();
                if (activeDocumentFullName == null)
                {
                    LaunchBaseCreator();
                    return;
                }
                string documentName = Path.GetFileName(activeDocumentFullName);
                int documentID = PhotoshopCustomFunctions.GetActiveDocID();
                string documentPath = Path.GetDirectoryName(activeDocumentFullName);

                //Here is where we do our DDO-only checks. Eventually, we should put all of this above, allowing us to select 3D Meshgroups regardless of which document type it is. But for now, we are safe
                if (!documentName.Contains("_Mask.psd") && !documentName.Contains("_IDs.psd") && !documentName.Contains("_Mask.psb") && !documentName.Contains("_IDs.psb"))
                {
                    // An ordinary document without " [" in its name opens BaseCreator; a _Mask or
                    // _IDs file without it does not. Either way the bracket check below then ends
                    // the pass.
                    if (documentName.LastIndexOf(" [") == -1)
                    {
                        LaunchBaseCreator();
                    }
                }

                // The project name is the text before the last " [". Example: "Rock [Normal].psd"
                // gives projectName "Rock".
                int spaceIndex = documentName.LastIndexOf(" [");
                if (spaceIndex == -1)
                {
                    return;
                }

                string projectName = documentName.Substring(0, spaceIndex);

                // Rechecked after the document queries above, since the window may have been
                // hidden in the meantime.
                if (!Dispatcher.Invoke(() => IsVisible))
                    return;

                int activeLayerID = PhotoshopCustomFunctions.GetLayerIDOfActiveLayer();
                // Keeps "Background" when the name lookup throws a COMException.
                String activeLayerName = "Background";
                try
                {
                    activeLayerName = PhotoshopCustomFunctions.GetNameByItemID(activeLayerID);
                }
                catch (System.Runtime.InteropServices.COMException) { }
                //Get the LayerSectionType
                int activeItemIndex = PhotoshopCustomFunctions.GetItemIndexByLayerID(activeLayerID);
                // A layer counts as a group when its layerSection type is layerSectionStart; this
                // decides how its parent is looked up.
                bool isGroup = PhotoshopCustomFunctions.GetLayerType(activeItemIndex, (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection")) == "layerSectionStart";

                // Same layer in the same document as the previous pass means nothing has changed,
                // so no UI is rebuilt.
                if (activeLayerID == lastActiveLayerID && lastDocumentID == documentID)
                {
                    return;
                }

                //Check where the selected layer's parent is within the psd
                int layerParentID = PhotoshopCustomFunctions.GetActiveLayerParentID(activeItemIndex, isGroup);

                //Create a Tree of our active layer combination, meshgroup/submeshgroup/layer/m1/m2/etc.
                //Realistically, this will never go past 5 until we have nested groups in MeshMaps

                /**
                 * How does this work?
                 * 
                 * Start with GetActiveLayerParentID(activeItemID)
                 * Is parentID the document itself? If so, add activeItemID as parent and stop
                 * If not, add parentID as parent
                 * Then GetActiveLayerParentID(parentID) -> returns grandParentID
                 * Is it the top document itself? Is so, add parentID as parentID then stop
                 * If not, add grandParentID as parent
                 * Then GetActiveLayerParentID(grandParentID) -> returns greatgrandParent
                 * Repeat until the top document is reached!
                 * Then reverse our tree.
                 */


                int needParentID = -1;
                // needActiveID climbs one level per iteration; the stop on an ID reported as its
                // own parent ends the walk there. Example: a layer directly under the document
                // breaks at once, giving a tree of just its own ID.
                int needActiveID = activeLayerID;
                int layerParentIDForLoop = -1;
                //Create our Layer Tree
                ArrayList layerTree = new ArrayList();

                // Walks upward from the active layer until its parent is the document, -1 or the
                // layer itself. The ID reached at that point is appended after the loop and the
                // list is then reversed, so it runs from the outermost group inward.
                while (true)
                {
                    int activeItemID = needActiveID;
                    int activeItemIndex2 = PhotoshopCustomFunctions.GetItemIndexByLayerID(needActiveID);
                    bool activeItemIsGroup = PhotoshopCustomFunctions.GetLayerType(activeItemIndex2, (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection")) == "layerSectionStart";
                    needParentID = PhotoshopCustomFunctions.GetParentIDFromID(activeItemID, activeItemIsGroup);
                    if (needParentID == documentID || needParentID == -1 || needParentID == needActiveID)
                    {
                        layerParentIDForLoop = needActiveID;
                        break;
                    }
                    else
                    {
                        layerTree.Add(needParentID);
                        needActiveID = needParentID;
                    }
                }
                layerTree.Add(layerParentIDForLoop);
                layerTree.Reverse();

                // Bundles the values gathered so far for the UI actions below, which run on the
                // dispatcher and read them from this object.
                DocumentStateContext documentState = new DocumentStateContext();
                documentState.window = this;
                documentState.documentName = documentName;
                documentState.documentPath = documentPath;
                documentState.documentID = documentID;
                documentState.activeLayerID = activeLayerID;
                documentState.layerParentID = layerParentID;
                documentState.projectName = projectName;
                documentState.layerTree = layerTree;

                //Make the Material Components combobox
                if (projectName != lastProjectName)
                {
                    // One entry per material open, in the order of the documents; the entry of this
                    // project is selected.
                    MaterialListContext materials = new MaterialListContext();
                    // Each MaterialDocumentContext gets its document index and runs on the UI
                    // thread in turn; TrimMaterialItems runs only after all of them.
                    materials.parent = documentState;
                    materials.docNames = new List<string>();
                    materials.materialIndex = 0;
                    for (int i = 0; i < count; i++)
                    {
                        MaterialDocumentContext material = new MaterialDocumentContext();
                        material.index = i;
                        material.parent = materials;
                        MaterialComponents.Dispatcher.Invoke(new Action(material.AddMaterialItem));
                    }
                    MaterialComponents.Dispatcher.Invoke(new Action(materials.TrimMaterialItems));
                }

                // Finds the project's sibling map documents in the same folder. Example:
                // projectName "Rock" gives "Rock [*.ps*", matching "Rock [Normal].psd" and "Rock
                // [Albedo].psb"; the bracket is literal, as only * and ? are wildcards here.
                string pattern = projectName + " [*.ps*";

                string[] files2 = Directory.GetFiles(documentPath, pattern, SearchOption.TopDirectoryOnly);

                int mapComponentCount = files2.Length;

                // Same project with the same number of map files keeps the buttons and only checks
                // the current map's; otherwise PopulateMaps rebuilds them. Example: "Rock
                // [Normal].psd" → "Rock [Normal]" → "Normal]" → "Normal". Without a closing
                // bracket the whole remainder is used.
                if (mapComponentCount == lastMapComponentCount && projectName == lastProjectName)
                {
                    String selectedMapTypeName = Path.GetFileNameWithoutExtension(documentName);
                    selectedMapTypeName = selectedMapTypeName.Substring(selectedMapTypeName.LastIndexOf("[") + 1);
                    int closingBracket = selectedMapTypeName.LastIndexOf("]");
                    selectedMapTypeName = selectedMapTypeName.Substring(0, closingBracket >= 0 ? closingBracket : selectedMapTypeName.Length);

                    MapComponents.Dispatcher.Invoke((Action)delegate {
                        foreach (RadioButton setChild in MapComponents.Children)
                        {
                            if ((String)setChild.Content == selectedMapTypeName)
                            {
                                setChild.IsChecked = true;
                                break;
                            }

                        }
                    });
                }
                else
                {
                    PopulateMaps();
                }

                MapComponents.Dispatcher.Invoke((Action)delegate
                {
                    // Zero or one map leaves nothing to choose, so the row is collapsed.
                    MapComponents.Visibility = MapComponents.Children.Count <= 1 ? Visibility.Collapsed : Visibility.Visible;
                });

                //Make the layer explorer
                // The trees are compared by their IDs, so the crumbs are rebuilt only when the active
                // layer sits in another group.
                if (previousLayerTree == null || !layerTree.Cast<int>().SequenceEqual(previousLayerTree.Cast<int>()))
                {
                    LayerExplorer.Dispatcher.Invoke(new Action(documentState.BuildLayerTree));
                }

                // Requires the exact text " [Normal]." so "Rock [Normal].psd" sets it while "Rock
                // [NormalDetail].psd" does not.
                m_IsNormal = documentName.Contains(" [Normal].");

                //Create the layer list drilldown
                if (layerParentID == documentID || layerParentID == -1)
                {
                    // A layer directly under the document lists from the whole document: one past
                    // the layer count, or two past it when a background exists. Example: 12 layers
                    // plus a background passes 14.
                    FindLayers(PhotoshopCustomFunctions.GetNumberOfLayers() + (PhotoshopCustomFunctions.DocumentHasBackground() ? 2 : 1), activeLayerName);
                }
                else
                {
                    // Otherwise the list starts at the parent group's item index, unless that
                    // index is -1, which is handled like the document root.
                    int parentIndex = PhotoshopCustomFunctions.GetItemIndexByLayerID(layerParentID);
                    //Means it's the document itself
                    if (parentIndex == -1)
                    {
                        FindLayers(PhotoshopCustomFunctions.GetNumberOfLayers() + (PhotoshopCustomFunctions.DocumentHasBackground() ? 2 : 1), activeLayerName);
                    }
                    else
                    {
                        FindLayers(parentIndex, activeLayerName);
                    }
                }

                // Written only after every step above has succeeded; the early return and rebuild
                // checks compare against these values on the next pass.
                lastDocumentID = documentID;
                lastActiveLayerID = activeLayerID;
                lastLayerParentID = layerParentID;
                lastMapComponentCount = mapComponentCount;

                lastProjectName = projectName;
                previousLayerTree = layerTree;
            }
            catch (System.Runtime.InteropServices.COMException) { }
        }

        //We populate the layer explorer region of the UI
        private void PopulateLayerExplorer(object sender, DoWorkEventArgs e)
        {
            // DoWork handler of uiWorker, so it runs on a pool thread rather than the UI thread.
            ForcePopulateLayerExplorer();
        }

        /*This function exists due to the call to <<count>>, which means for documents with thousands of layers, the call took a tenth of a second to respond.
         * By passing in the parent index, we reduce the index size for that call to its LayerSet count, and therefore only return the layers and groupends that we are already iterating through.
         */
        private void FindLayers(int index, string activeLayerName)
        {
            // Runs on a separate worker, so the caller returns before the layer list is filled:
            // the worker lists the layers and groups below index as Layer rows, from the top down.
            BackgroundWorker backgroundWorker = new BackgroundWorker() { WorkerReportsProgress = true };
            // A new worker is made on each call and nothing waits for it, so the layer list fills
            // after ForcePopulateLayerExplorer has already stored its caches.
            dd layerLoader = new dd();
            layerLoader.index = index;
            layerLoader.activeLayerName = activeLayerName;
            layerLoader.td = this;
            backgroundWorker.DoWork += layerLoader.LoadAllLayersToList;
            backgroundWorker.RunWorkerAsync();

        }

        #region Color Listener Code
        /// <summary>
        /// Public, so code outside this class can read or replace this watcher.
        /// </summary>
        public FileSystemWatcher m_ColorWatcher;
        #endregion
    }

}
