/*
 * Handles events from the layer-list item templates: selection, drag reordering, renaming,
 * context-menu commands on Layer items, and edits to color-ID and material-mask XML nodes. Most
 * handlers build a script call as text, escape embedded strings with ToScriptString, run the call
 * in the host application through CommonFunctions, then call ExportIfCrossApp and have the main
 * window's m_dDo clear and repopulate its layer explorer. Instance fields carry state from one
 * handler to the next: the copied mask, the drag source and the rename state. Static settings
 * supply the preview and paint-mode flags. Static helpers parse the "name [Type].ext" document
 * naming to find sibling map documents, and static export routines run workflow preset scripts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Xml;
using System.Windows.Shapes;
using UILibrary;
using System.Linq;
using Path = System.IO.Path;
namespace DDO
{
    public partial class DDOStyles : ResourceDictionary
    {
        /// <summary>
        /// GetDirectoryName of a path that ends in a separator drops only the empty last segment.
        /// For a script root of C:\x, this yields C:\x\patterns.
        /// </summary>
        string lastMaterialPath = Path.GetDirectoryName(CommonFunctions.GetScriptRoot() + "\\patterns\\");
        string lastMaterial = "pattern";
        private Layer m_ActiveLayer;
        /// <summary>
        /// Mask node captured by CopyMask and consumed by PasteMask. m_CopyGUID names the layer it
        /// came from, so PasteMask can find that layer's mask image files by GUID.
        /// </summary>
        private XmlNode g_Mask;
        private string m_CopyGUID = string.Empty;
        /// <summary>
        /// Grid on which the current drag started. LayerListItem_DragEnter compares against it so
        /// the source row gets no insertion marker.
        /// </summary>
        private Grid _source;
        /// <summary>
        /// Insertion marker created in LayerListItem_DragEnter and removed again in
        /// LayerListItem_DragLeave or LayerListItem_Drop.
        /// </summary>
        private Rectangle _r;
        /// <summary>
        /// Tick count of the previous right-button release on a layer name. Two releases less than
        /// 500 ms apart start a rename.
        /// </summary>
        long m_ClickTicks = 0L;
        /// <summary>
        /// True while a layer name's TextBox is being edited. m_NameTextBox holds that TextBox so
        /// that selecting another layer can end the edit.
        /// </summary>
        bool m_IsRenaming = false;
        TextBox m_NameTextBox = null;
        /// <summary>
        /// Shared across instances. Created by InitializePreviewerDoneImpulseWatcher and released
        /// by DisposePreviewerDoneImpulseWatcher, which needs the initializer to have run first.
        /// </summary>
        public static FileSystemWatcher m_PreviewerDoneWatcher;
        private void LayerIsSelected(object sender, RoutedEventArgs e)
        {
            // The ListBoxItem's DataContext is the Layer the row template is bound to.
            Layer layer = (sender as ListBoxItem).DataContext as Layer;
            // Keyboard.Modifiers is compared for equality, so Ctrl+Shift matches neither branch
            // and falls through to MakeActive.
            if (Keyboard.Modifiers == ModifierKeys.Control)
                layer.AddToSelected();
            else if (Keyboard.Modifiers == ModifierKeys.Shift)
                layer.AddToSelectedContinuous();
            else
                layer.MakeActive();
            // Moving focus off the rename box raises its LostFocus, and EditableText_LostFocus
            // commits the name there. This happens before m_ActiveLayer is reassigned below, and
            // that handler reads m_ActiveLayer.
            if (m_IsRenaming && m_NameTextBox != null)
            {
                m_NameTextBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                m_NameTextBox= null;
            }
            m_ActiveLayer = layer;
        }

        /// <summary>
        /// With Ctrl held, the deselected layer is dropped from the multi-selection. Otherwise the
        /// list's remaining SelectedItem becomes active.
        /// </summary>
        private void LayerIsUnselected(object sender, RoutedEventArgs e)
        {
            if(Keyboard.Modifiers == ModifierKeys.Control)
            {
                Layer layer = (sender as ListBoxItem).DataContext as Layer;
                layer.RemoveFromSelected();
            }
            else
            {
                ListBoxItem lbi = sender as ListBoxItem;
                // This returns null when the item was not generated by an ItemsControl. In that
                // case the item's own layer is used instead.
                ListBox owner = ItemsControl.ItemsControlFromItemContainer(lbi) as ListBox;
                Layer layer;
                if (owner == null)
                    layer = lbi.DataContext as Layer;
                else
                    layer = owner.SelectedItem as Layer;
                // SelectedItem is null when nothing remains selected, and then no layer is
                // activated.
                if(layer != null) 
                    layer.MakeActive();
            }
        }
        private void MoveOut(object sender, RoutedEventArgs e)
        {
            // The main window is reached through dynamic, so m_dDo and its methods are bound at
            // run time. A missing member throws a RuntimeBinderException rather than failing to
            // compile.
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "MoveOut();", true, false, false, "Refreshing...", 30);

            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }

        private void MoveIn(object sender, RoutedEventArgs e)
        {
            // Mirror of MoveOut. Only the script function called differs.
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "MoveIn();", true, false, false, "Refreshing...", 30);

            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        private void Duplicate(object sender, RoutedEventArgs e)
        {
            // Unlike most commands here, the list is repopulated without being cleared first.
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "DuplicateLayer();", true, false, false, "Creating...", 30);

            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();

        }
        private void Delete(object sender, RoutedEventArgs e)
        {

            // Holding Alt suppresses the previewer redraw for this one action.
            bool preview = Keyboard.Modifiers != ModifierKeys.Alt;

            // The redraw flag is true only when RedrawOnTweak and PreviewerIsVisible are both on
            // and Alt is up. This three-way test recurs in most handlers below. C# bool.ToString
            // gives "True"/"False", so ToLower is needed to produce script literals
            // "true"/"false". The active layer name sits inside a single-quoted script string,
            // which is why it goes through ToScriptString.
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "DeleteCurrentLayer(" + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && preview).ToString().ToLower() + ", '" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "', " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ");", true, false, false, "Cleaning...", 30);
            // Passing false exports every layer rather than only the active one. It has an effect
            // only in invisible mode with Alt up.
            ExportIfCrossApp(false);

            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        private void ClearTexture(object sender, RoutedEventArgs e)
        {
            // The same redraw test as in Delete, already rendered as a lowercase script literal.
            string preview = ((UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible) && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower();

            string doRotate = "false";
            string doOffset = "false";
            // Every texture parameter is null, so SwitchTexture runs with no material, density,
            // rotation or offset. The seventh argument is the quoted string 'null', not a bare
            // null.
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "SwitchTexture(null, null, null, null, null, " + preview + ", 'null', null, " + doRotate + ", " + doOffset + ", " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "');", true, false, false, "Cleaning...", 30);
            ExportIfCrossApp(false);

            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        /// <summary>
        /// Here the list is cleared before the script runs and repopulated after it. Other commands
        /// clear afterwards.
        /// </summary>
        private void ClearMask(object sender, RoutedEventArgs e) {
            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();

            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "ClearMask(" + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ");", true, false, false, "Cleaning...", 30);
            ExportIfCrossApp(false);

            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        private void CopyMask(object sender, RoutedEventArgs e) {
            // The menu's DataContext is the Layer of the row whose context menu was opened.
            Layer layer = (sender as MenuItem).DataContext as Layer;

            string project = "";
            XmlDocument xDoc = new XmlDocument();

            try {
                // The project file is looked up beside the active document. Any failure reaching
                // the document aborts the copy silently.
                project = ((dynamic)EvvezoPSWrapper.App).ActiveDocument.Path + "Project.xml";

                // If the file is missing, xDoc stays empty and the lookup below finds nothing.
                if(File.Exists(project))
                    xDoc.InnerXml = File.ReadAllText(project);
            }
            catch
            {
                return;
            }

            string GUID = layer.GUID;

            // Layers are stored as elements named by their GUID. XmlNodeList's indexer returns
            // null for an out-of-range index, so an unknown GUID gives a null node here, not an
            // exception.
            XmlNode node = xDoc.GetElementsByTagName(GUID)[0];

            // When the layer node has children but no MaterialMask, g_Mask becomes null while
            // m_CopyGUID is still updated. PasteMask then returns early.
            if(node != null && node.HasChildNodes)
            {
                g_Mask = node.SelectSingleNode("MaterialMask");
                m_CopyGUID = GUID;
            }
        }
        private void PasteMask(object sender, RoutedEventArgs e) {
            // Nothing has been copied yet, or the copied layer had no mask.
            if(g_Mask == null)
                return;
            Layer layer = (sender as MenuItem).DataContext as Layer;
            if(layer == null)
                return ;
            string activePath = "";
            string project = "";
            string ext = "";
            XmlDocument xDoc = new XmlDocument();

            try {
                activePath = ((dynamic)EvvezoPSWrapper.App).ActiveDocument.Path;
                project = activePath + "Project.xml";

                if(File.Exists(project))
                    xDoc.InnerXml = File.ReadAllText(project);
                // The document extension is reused for the custom-mask file names, so the source
                // and destination masks share the active document's format.
                ext = Path.GetExtension(PhotoshopCustomFunctions.GetActiveDocumentFullName());
            }catch
            {
                return;
            }
            string GUID = layer.GUID;
            // The paste goes ahead only if the target layer's GUID is an element in the project. A
            // missing Project.xml leaves xDoc empty and makes this null.
            if(xDoc.GetElementsByTagName(GUID)[0] != null)
            {
                string previewPath = activePath + "previewer\\";
                // Example: copying from GUID A to GUID B copies previewer\A_3D.png to
                // previewer\B_3D.png, and Custom Masks\A.psd to Custom Masks\B.psd when the
                // extension is .psd.
                string src_3D_mask = previewPath + m_CopyGUID + "_3D.png";
                if(File.Exists(src_3D_mask))
                {
                    string dst_3D_mask = previewPath + GUID + "_3D.png";
                    // File.Copy without overwrite throws if the destination exists. The empty
                    // catch therefore keeps any existing file of the target layer and moves on.
                    try { File.Copy(src_3D_mask, dst_3D_mask); } catch { }
                }

                string customMasksPath = activePath + "Custom Masks\\";
                string src_custom_mask = customMasksPath + m_CopyGUID + ext;
                if(File.Exists(src_custom_mask))
                {
                    string dst_custom_mask = customMasksPath + GUID + ext;
                    try { File.Copy(src_custom_mask, dst_custom_mask); } catch { }
                }

                // The copied mask's full XML is passed as a single-quoted script string.
                // ToScriptString escapes its quotes and line breaks so the literal stays intact.
                CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "SwitchMask('" + ToScriptString(g_Mask.OuterXml) + "', " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "', true);", true, false, false, "Pasting...", 30);
                ExportIfCrossApp(false);
                ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
                ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
            }
        }
        private void FlattenAllBelow(object sender, RoutedEventArgs e)
        {
            // FlattenAllBelow and FlattenAll differ only in the flag passed to ZipAllMaps.
            CommonFunctions.RunInvisibleJSXInstruction("#include ToggleZipping.jsx", "ZipAllMaps(true);", true, true, true, "Flattening maps...", 30);
            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        private void FlattenAll(object sender, RoutedEventArgs e)
        {
            CommonFunctions.RunInvisibleJSXInstruction("#include ToggleZipping.jsx", "ZipAllMaps(false);", true, true, true, "Flattening maps...", 30);
            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        private void UnflattenAll(object sender, RoutedEventArgs e)
        {
            // Reverses the flattening through the same script file.
            CommonFunctions.RunInvisibleJSXInstruction("#include ToggleZipping.jsx", "UnzipAllMaps();", true, true, true, "Unflattening maps...", 30);
            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        private void Ungroup(object sender, RoutedEventArgs e) {
            // Acts on the layers currently selected in the document, not on the row's DataContext.
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "UngroupSelected();", true, false, false, "Cleaning...", 30);
            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        private void LayerListItem_MouseMove(object sender, MouseEventArgs e)
        {
            Grid grid = sender as Grid;
            // A drag starts only while the left button is down and the event did not come from a
            // slider or blend-mode dropdown inside the row. The source type is matched by its type
            // name, so those controls keep their own mouse handling.
            if (grid != null && e.LeftButton == MouseButtonState.Pressed && !e.Source.GetType().ToString().Contains("Slider") && !e.Source.GetType().ToString().Contains("BlendModeDropdown")) {
                _source = grid;
                try
                {
                    // The payload is the row's Layer. DoDragDrop blocks until the drop finishes,
                    // and exceptions from the drag are swallowed.
                    DragDrop.DoDragDrop(grid, grid.DataContext, DragDropEffects.Move);
                }catch
                {
                }
            }
        }

        private void LayerListItem_DragEnter(object sender, DragEventArgs e)
        {
            Grid grid = sender as Grid;
            // No marker is drawn on the source row itself, or when the drag did not start in this
            // dictionary's rows.
            if(grid != null && grid != _source && _source != null) {
                
                Layer newLayer = grid.DataContext as Layer;
                Layer oldLayer = _source.DataContext as Layer;
                UIListBox parent = FindAnchestor<UIListBox>(grid);
                int newIndex = 0;
                int oldIndex = 0;
                int i = 0;
                // A linear scan gives both rows' positions. A layer that is not found leaves its
                // index at 0.
                foreach(Layer it in parent.Items)
                {
                    if(newLayer == it)
                        newIndex = i;
                    if(oldLayer == it)
                        oldIndex = i;
                    i++;
                }
                Rectangle r = new Rectangle();
                r.Height = 4;
                r.Fill = Brushes.White;
                r.Opacity = 0.25;
                // The marker goes on the side where the dragged layer will land. For example,
                // dragging row 1 onto row 3 puts the bar at the bottom of row 3, and dragging row
                // 3 onto row 1 puts it at the top.
                r.VerticalAlignment = oldIndex < newIndex ? VerticalAlignment.Bottom : VerticalAlignment.Top;
                r.HorizontalAlignment = HorizontalAlignment.Stretch;
                r.SetValue(Grid.ColumnSpanProperty, 2);
                // Without this, the marker would take mouse hits and could raise drag events of
                // its own.
                r.IsHitTestVisible = false;
                // The negative 2-pixel margin makes the 4-pixel bar straddle the boundary between
                // rows.
                r.Margin = oldIndex < newIndex ? new Thickness(0, 0, 0, -2) : new Thickness(0, -2, 0, 0);
                _r = r;
                grid.Children.Add(_r);
            }
        }
        private void LayerListItem_DragLeave(object sender, DragEventArgs e)
        {
            Grid grid = sender as Grid;
            // The marker is removed when the pointer leaves a row. DragEnter adds a fresh one on
            // the next row.
            if(grid != null)
                grid.Children.Remove(_r);
        }
        private void LayerListItem_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
        }

        private void LayerListItem_DragOver(object sender, DragEventArgs e)
        {
        }

        /// <summary>
        /// Reorders the list items, then moves the document layer in the active map and replays the
        /// same move in every sibling map document, returning to the active map last. Any exception
        /// is swallowed.
        /// </summary>
        private void LayerListItem_Drop(object sender, DragEventArgs e) {
            try {
                Grid grid = sender as Grid;
                if(grid != null) {
                    grid.Children.Remove(_r);
                    // The data format is the target's DataContext type. MouseMove used a Layer as
                    // the payload, so this retrieves the dragged Layer.
                    Object data = e.Data.GetData(grid.DataContext.GetType());
                    UIListBox parent = FindAnchestor<UIListBox>(grid);
                    var layer = data as Layer;
                    Layer tarLayer = grid.DataContext as Layer;
                    int newIndex = 0;
                    int oldIndex = 0;
                    int i = 0;
                    foreach(Layer it in parent.Items) {
                        if(tarLayer == it)
                            newIndex = i;
                        if(layer == it)
                            oldIndex = i;
                        i++;
                    }

                    // The target layer is used as the base layer for the move, depending on
                    // the direction the layer got dragged.
                    string targetLayerFileID = "";
                    // Picks the layer the dragged layer is moved next to. Dragging down targets
                    // the row after the drop row, and dragging up targets the drop row itself. For
                    // example, with [A,B,C,D], dropping A onto B targets C, and dropping D onto B
                    // targets B.
                    i = 0;
                    foreach(Layer it in parent.Items) {
                        // When the loop reaches the last row before finding the target, which
                        // happens when dropping onto the last row, the target is resolved through
                        // FindNearestLayerIndex using that row's name.
                        if(i == parent.Items.Count - 1) {
                            targetLayerFileID = "getLayerIDByIndex(FindNearestLayerIndex('" + ToScriptString((parent.Items[parent.Items.Count - 1] as Layer).Name) + "'))";
                            break;
                        }
                        if(tarLayer == it) {
                            targetLayerFileID = "getLayerIDByName('" + ToScriptString(((parent.Items[oldIndex < newIndex ? i + 1 : i]) as Layer).Name) + "')";
                            break;
                        }
                        i++;
                    }


                    // The item is inserted before the old copy is removed. For example, with
                    // [A,B,C,D], moving A(0) onto C(2) inserts at 3 to give [A,B,C,A,D], then
                    // removes index 0 to give [B,C,A,D]. Moving D(3) onto B(1) inserts at 1 to
                    // give [A,D,B,C,D], then removes index 4, because the insertion shifted the
                    // old copy up by one.
                    int forwardIndex = oldIndex < newIndex ? newIndex + 1 : newIndex;
                    parent.Items.Insert(forwardIndex, layer);
                    int backwardIndex = oldIndex < newIndex ? oldIndex : oldIndex + 1;
                    parent.Items.RemoveAt(backwardIndex);

                    // The move is wrapped in a script try/catch, so a failure in one document does
                    // not stop the later statements in the chain. When redraw is on, the preview
                    // is refreshed only if the active layer is visible, using the 3D or the 2D
                    // path depending on paint mode.
                    string moveJSXString = "try { moveFromIDToID(getLayerIDByName('" + ToScriptString(layer.Name) + "'), " + targetLayerFileID + "); " + ((UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt) ? "if(activeDocument.activeLayer.visible) { if(" + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ") { PropagateActiveToPreviewer3D('" + ToScriptString(layer.Name) + "', " + (layer.Name == DDO.Properties.Settings.Default.ActiveLayer).ToString().ToLower() + "); } else { PropagateActiveToPreviewer(); } }":"") + "\n} catch(e) {}";
                    string exportJSXString = "";
                    // HotReloadToggle(false) is prepended here and BatchLoadImpulse appended at
                    // the end, both under the same redraw test.
                    if(UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt) { 
                        exportJSXString += "HotReloadToggle(false);\n";
                    }
                    exportJSXString += moveJSXString;
                    string activeDocument = ((dynamic)EvvezoPSWrapper.App).ActiveDocument.FullName;
                    string extension = Path.GetExtension(activeDocument);
                    string directory = Path.GetDirectoryName(activeDocument);
                    string file = Path.GetFileNameWithoutExtension(activeDocument);
            
                    // A document name without " [" has no sibling maps. The explorer is refreshed
                    // and the method returns before any script runs.
                    if(!file.Contains(" [")) {
                        ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
                        ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
                        return;
                    }

                    // Cut the name at the type location
                    file = file.Substring(0, file.LastIndexOf(" ["));

                    string basedocument = directory + "\\" + file + " [MAP]" + extension;
                    basedocument = CommonFunctions.FixPath(basedocument);
                    string activeType = GetMapTypeFromActiveDocument();

                    // This list includes the active type, which the loop skips. The final
                    // openDocument brings the active map back to the front after the replays.
                    List<string> allTypes = GetMapTypesFromActiveDocument();
                    foreach(string type in allTypes) 
                        if(type != activeType)
                            exportJSXString += " openDocument('" + ToScriptString(GetMapDocument(basedocument, type)) + "'); " + moveJSXString;
                    
                    exportJSXString += " openDocument('" + ToScriptString(GetMapDocument(basedocument, activeType)) + "'); ";
                    if(UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt) { 
                        exportJSXString += "BatchLoadImpulse();\n";
                    }
                    // A drop onto the same row changes nothing: the insert and remove cancel out.
                    // The script is skipped, but the explorer is still refreshed.
                    if(newIndex != oldIndex) {
                        CommonFunctions.RunInvisibleJSXInstruction("#include funcLib/BaseFunctions.jsx", exportJSXString, true, false, false, "Refreshing...", 30);
                        ExportIfCrossApp(false);
                    }
                    ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
                    ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
                }
            }catch
            {
            }
        }
        /// <summary>
        /// Walks up the visual tree starting with the element itself. It returns the first element
        /// of type T, or null once the root's parent is reached.
        /// </summary>
        private T FindAnchestor<T>(DependencyObject current) where T : DependencyObject {
            do {
                if(current is T) {
                    return (T)current;
                }
                current = VisualTreeHelper.GetParent(current);
            } while(current != null);
            return null;
        }
        /// <summary>
        /// Escapes text for placement inside a single- or double-quoted script string literal.
        /// Backslashes are doubled first so the escapes added afterwards are not doubled again. For
        /// example, it's becomes it\'s and a\b becomes a\\b. U+2028 and U+2029 count as line
        /// terminators in older script engines, so they are escaped too.
        /// </summary>
        internal static string ToScriptString(string value)
        {
            // Null comes back as null. Concatenating it in C# adds nothing, so callers produce an
            // empty '' literal.
            if (value == null)
                return value;
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"")
                .Replace("\r", "\\r").Replace("\n", "\\n").Replace("\u2028", "\\u2028").Replace("\u2029", "\\u2029");
        }
        /// <summary>
        /// Swaps only the last " [MAP]" placeholder for the given type.
        /// </summary>
        internal static string GetMapDocument(string basedocument, string type)
        {
            // Without the placeholder, every "MAP" in the path is replaced. That can change folder
            // names as well.
            int index = basedocument.LastIndexOf(" [MAP]");
            if (index == -1)
                return basedocument.Replace("MAP", type);
            // The 6 skipped characters are " [MAP]". For example, C:\p\Rock [MAP].psd with Normal
            // gives C:\p\Rock [Normal].psd.
            return basedocument.Substring(0, index) + " [" + type + "]" + basedocument.Substring(index + 6);
        }
        private void Group_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            try
            {
                (button.DataContext as Layer).MakeActive();
                // The visible JSX runner is used here, so the call does not go through the
                // invisible runner used by most commands.
                CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "SelectFirstLayerInGroup();", true, false);
                ((dynamic)FindAnchestor<Window>(button)).ForcePopulateLayerExplorer();
            }
            catch
            {
                ((dynamic)FindAnchestor<Window>(button)).ForcePopulateLayerExplorer();
            }
        }

        private void ReflectanceButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Ctrl samples the color into every related map. A plain click samples only the
                // current document, asynchronously through PickColor.
                bool groupMode = Keyboard.Modifiers == ModifierKeys.Control;
                Button button = sender as Button;
                Layer layer = button.DataContext as Layer;
                layer.MakeActive();
                if(groupMode) {
                    MainWindow window = FindAnchestor<Window>(button) as MainWindow;
                    string activeDocument = ((dynamic)EvvezoPSWrapper.App).ActiveDocument.FullName;
                    string extension = Path.GetExtension(activeDocument);
                    string directory = Path.GetDirectoryName(activeDocument);
                    string file = Path.GetFileNameWithoutExtension(activeDocument);
                    // A document without " [" has no sibling maps. The layer stays active and
                    // nothing is sampled.
                    int index = file.LastIndexOf(" [");
                    if(index == -1) 
                        return;
                    file = file.Substring(0, index);

                    string basedocument = directory + "\\" + file + " [MAP]" + extension;
                    string activeType = GetMapTypeFromActiveDocument();
            
                    List<string> allTypes = GetMapTypesFromActiveDocument();
            
                    // The current map is sampled first and synchronously, before any other
                    // document is opened.
                    PickColorLocked(layer);
                    foreach(string type in allTypes) 
                        if(type != activeType) {
                            // Only Albedo, Gloss and Specular maps are resampled. For each, the
                            // document is opened, the explorer refreshed so the layer is
                            // resolvable, and the color picked again. The paths use forward
                            // slashes inside the script.
                            if(type.Contains("Albedo") || type.Contains("Gloss") || type.Contains("Specular")) {
                                CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "openDocument('" + ToScriptString(GetMapDocument(basedocument, type).Replace("\\", "/")) + "');", true, false);
                                window.ForcePopulateLayerExplorer();
                                PickColorLocked(layer);
                            }
                        }

                    // Reopens the map the user started from.
                    CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "openDocument('" + ToScriptString(GetMapDocument(basedocument, activeType).Replace("\\", "/")) + "');", true, false);
                    window.ForcePopulateLayerExplorer();
                }
                else
                {
                    PickColor(layer);
                }
            }
            catch
            {
            }
        }
        private void Reflectance_RightUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // A right-button release opens the PBR library for this layer, positioned near the
                // mouse.
                Layer layer = (sender as Button).DataContext as Layer;
                layer.MakeActive();
                new PBRLibrary(layer).ShowCenteredToMouse();
            }
            catch
            {
            }
        }
        private void MaterialButton_Click(object sender, RoutedEventArgs e)
        {
            Layer layer = (sender as Button).DataContext as Layer;
            layer.MakeActive();
            bool alreadyOpen = false;
            // An already open browser is only activated. A new browser is created only when none
            // exists, seeded with this layer's MaterialID.
            foreach(Window window in Application.Current.Windows) {
                if(window is MaterialBrowser) {
                    alreadyOpen = true;
                    window.Activate();
                }
            }
            if(!alreadyOpen) {
                MaterialBrowser browser = new MaterialBrowser(true, false, layer.MaterialID);
                browser.Show();
            }
        }

        private void PaintMask(bool isSimpleMask, Layer layer)
        {
            // The mode is written to settings before any dialog, so it changes even if the user
            // cancels below.
            Properties.Settings.Default.PerformancePaintMode = isSimpleMask;
            TextureMaskCreator window = null;
            // Any open mask-creator window is found. If several are open, the last one enumerated
            // is used.
            foreach (Window w in Application.Current.Windows)
            {
                if (w is TextureMaskCreator)
                {
                    window = w as TextureMaskCreator;
                }
            }
            if (window == null)
            {
                layer.MakeActive();
                string name = layer.Name;
                string mapType = GetMapTypeFromActiveDocument();
                // The creator is keyed by layer name and map type. The group flag goes in as a
                // lowercase "true"/"false" string.
                window = new TextureMaskCreator(name, mapType, layer.IsGroup.ToString().ToLower(), isSimpleMask);
                try
                {
                    window.Show();
                }
                catch
                {
                }
            }
            else
            {
                // The creator is already editing this layer, so it is only brought forward.
                if (window.m_Name == layer.Name)
                {
                    window.Activate();
                    return;
                }
                MessageBoxButton btn = MessageBoxButton.YesNoCancel;
                MessageBoxImage kind = MessageBoxImage.Warning;
                string name = window.m_Name;
                // The prompt shows the edited layer's name up to its last " [".
                name = name.Substring(0, name.LastIndexOf(" [")); 
                MessageBoxResult result = MessageBox.Show("Keep edits for layer \"" + name + "\"?", "Keep edits?", btn, kind);
                layer.MakeActive();
                switch (result)
                {
                    // Yes keeps the edits through CreateMask, and No discards them through
                    // ExitWindow. Both disable m_PopulateDDOOnClose so the closing window does not
                    // repopulate the explorer. Cancel returns to the old window and opens no new
                    // creator.
                    case MessageBoxResult.Yes:
                        window.m_PopulateDDOOnClose = false;
                        window.CreateMask(false);
                        break;
                    case MessageBoxResult.No:
                        window.m_PopulateDDOOnClose = false;
                        window.ExitWindow();
                        break;
                    case MessageBoxResult.Cancel:
                        window.Activate();
                        return;
                }
                
                // The clicked layer is reactivated after the dialog and the old window's teardown,
                // before a creator is opened for it.
                layer.MakeActive();
                string newName = layer.Name;
                string mapType = GetMapTypeFromActiveDocument();
                window = new TextureMaskCreator(newName, mapType, layer.IsGroup.ToString().ToLower(), isSimpleMask);
                window.Show();
            }
        }
        private void FullShadedPaintMode_Click(object sender, RoutedEventArgs e)
        {
            Layer layer = (sender as MenuItem).DataContext as Layer;
            PaintMask(false, layer);
        }

        private void QuickPaintMode_Click(object sender, RoutedEventArgs e)
        {
            Layer layer = (sender as MenuItem).DataContext as Layer;
            PaintMask(true, layer);
        }

        private void MaskButton_Click(object sender, RoutedEventArgs e)
        {
            bool simpleMask = false;
            // Alt skips the prompt and goes straight to quick mode. Otherwise Yes means full
            // shaded (simpleMask false), No means quick editing, and Cancel aborts.
            if (Keyboard.Modifiers == ModifierKeys.Alt)
                simpleMask = true;
            else
            {
                MessageBoxButton btn = MessageBoxButton.YesNoCancel;
                MessageBoxImage kind = MessageBoxImage.Question;
                switch (MessageBox.Show("Would you like to paint in full shaded mode? Click no for quick-editing.", "Entering Dynamask", btn, kind))
                {
                    case MessageBoxResult.Yes:
                        simpleMask = false;
                        break;
                    case MessageBoxResult.No:
                        simpleMask = true;
                        break;
                    case MessageBoxResult.Cancel:
                        return;
                }
            }
            Layer layer = (sender as Button).DataContext as Layer;
            PaintMask(simpleMask, layer);
        }
        private void MaskButton_RightUp(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// Returns true when the active document is already the mask document, or when a sibling
        /// mask document exists and is opened. For example, Rock [Albedo].psd leads to
        /// Rock_Mask.psd in the same folder. Any exception also returns true.
        /// </summary>
        public static bool SelectMaskDocument()
        {
            try
            {
                string path = PhotoshopCustomFunctions.GetActiveDocumentFullName();
                string file = Path.GetFileName(path);
                string ext = Path.GetExtension(file);
                string msk = "_Mask" + ext;
                if (file.Contains(msk))
                {
                    return true;
                }
                string startpattern = " [";
                int lastSPIndex = file.LastIndexOf(startpattern);
                if (lastSPIndex != -1)
                {
                    string front = file.Substring(0, lastSPIndex);
                    string mskpath = Path.GetDirectoryName(path) + "/" + front + msk;
                    if (File.Exists(mskpath))
                    {
                        ((dynamic)EvvezoPSWrapper.App).Open(mskpath);
                        return true;
                    }
                }
                // The name has no " [" suffix, or no mask file exists beside it.
                return false;
            }
            catch
            {
                return true;
            }
        }

        private void ColorPaint_Click(object sender, RoutedEventArgs e) {
            CheckBox box = sender as CheckBox;
            Layer layer = box.DataContext as Layer;
            // Checking a layer first accepts any pending color-paint layer, then records the new
            // layer's name, sets the mode flag and stores the document ID that ExitColorPaintMode
            // receives later.
            if(box.IsChecked.Value) {
                if(DDO.Properties.Settings.Default.ColorPaintLayer != null) {
                    AcceptColorPaintLayer();
                    DDO.Properties.Settings.Default.ColorPaintLayer = null;
                }
                layer.MakeActive();
                DDO.Properties.Settings.Default.ColorPaintLayer = PhotoshopCustomFunctions.GetActiveLayerName();
                DDO.Properties.Settings.Default.IsColorPaintMode = true;
                DDO.Properties.Settings.Default.ColorPaintChannelDocument = PhotoshopCustomFunctions.GetActiveDocID();
                ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
                // When the previewer is hidden, the main window is asked to run its previewer
                // check before painting starts.
                if(!UILibrary.Properties.Settings.Default.PreviewerIsVisible) {
                    ((dynamic)Application.Current.MainWindow).ForceCheckMarmoset();
                }

                CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "EnterColorPaintMode('" + ToScriptString(DDO.Properties.Settings.Default.ColorPaintLayer) + "');", true, false, false, "Entering painter...", 30);
            } else {
                // Unchecking accepts the painted result and clears the pending layer name.
                AcceptColorPaintLayer();
                DDO.Properties.Settings.Default.ColorPaintLayer = null;
            }

        }	
        private void ColorPaint_Unchecked(object sender, RoutedEventArgs e) {
        }

        /// <summary>
        /// Acts only when the previewer is visible and color-paint mode is on. It waits up to 5000
        /// ms for the 3D preview image, then hands the layer name and stored document ID to
        /// ExitColorPaintMode.
        /// </summary>
        public static void AcceptColorPaintLayer() {
            if(UILibrary.Properties.Settings.Default.PreviewerIsVisible) {
                if(DDO.Properties.Settings.Default.IsColorPaintMode) {
                    WaitFor3DPaintLayer(5000);
                    CommonFunctions.RunInvisibleJSXInstruction("funcLib/BaseFunctions.jsx", "ExitColorPaintMode('" + ToScriptString(DDO.Properties.Settings.Default.ColorPaintLayer) + "', '" + ToScriptString(DDO.Properties.Settings.Default.ColorPaintChannelDocument.ToString()) + "');", true, true, true, "Updating color layer...", 30);
                    ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
                    ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
                }
            }
        }

        public static void WaitFor3DPaintLayer(int timeout) {
            // The mode flag is cleared first, so a second AcceptColorPaintLayer call does not
            // repeat the exit.
            DDO.Properties.Settings.Default.IsColorPaintMode = false;
            CommonFunctions.DoJavaScript("funcLib/BaseFunctions.jsx", "Exit3DPaintMode();", "Exit mask", false);
            // currentID.dat holds the name stem of the preview image to wait for. For example,
            // content abc gives the filter abc_3D.png in the document's previewer folder.
            string file = File.ReadAllText(CommonFunctions.GetRuntimePath("script") + "\\currentID.dat");
            string path = ((dynamic)EvvezoPSWrapper.App).ActiveDocument.Path + "\\previewer";
            string filter = file + "_3D.png";
            FileSystemWatcher m_paint3DPreviewWatcher = new FileSystemWatcher(path, filter);
            // WaitForChanged blocks the calling thread until a matching file event occurs or the
            // timeout, in milliseconds, elapses.
            m_paint3DPreviewWatcher.WaitForChanged(WatcherChangeTypes.All, timeout);
            m_paint3DPreviewWatcher.Dispose();
        }
        public static string GetMaterialFromActiveDocument()
        {
            string file = Path.GetFileName(PhotoshopCustomFunctions.GetActiveDocumentFullName());
            string extension = Path.GetExtension(file);
            // Rock [Albedo].psd gives Rock, and Rock_Mask.psd also gives Rock. Any other name is
            // returned whole, extension included.
            if (file.Contains(" ["))
                file = file.Substring(0, file.LastIndexOf(" ["));
            else if (file.Contains("_Mask" + extension))
                file = file.Substring(0, file.LastIndexOf("_Mask" + extension));
            return file;
        }
        public static string GetMapTypeFromActiveDocument()
        {
            try
            {
                // Any failure reading the active document yields "" instead of an exception.
                return GetMapTypeFromName(Path.GetFileName(PhotoshopCustomFunctions.GetActiveDocumentFullName()));
            }
            catch
            {
                return "";
            }
        }
        public static string GetMapTypeFromName(string name)
        {
            int index = name.LastIndexOf(" [");
            if (index != -1)
                return name.Substring(index + 2, name.LastIndexOf("]") - (index + 2));
            return "";
        }
        public static List<string> GetMapTypesFromActiveDocument()
        {
            string path;
            try
            {
                path = PhotoshopCustomFunctions.GetActiveDocumentFullName();
            }
            catch
            {
                // An unreadable document path or directory gives an empty list. A name without "
                // [" falls through to null below.
                return new List<string>();
            }
            string dir;
            try
            {
                dir = Path.GetDirectoryName(path);
            }
            catch
            {
                return new List<string>();
            }
            string name = Path.GetFileName(path);
            int index = name.LastIndexOf(" [");
            if (index != -1)
            {
                List<string> updatedTypes = new List<string>();
                string startpattern = name.Substring(0, index);
                // Matches every sibling map with a .ps* extension, the active one included. The
                // prefix is checked again against each name without its extension before the type
                // is added.
                string[] files = Directory.GetFiles(dir, startpattern + " [*.ps*");
                foreach (string file in files)
                {
                    string filename = Path.GetFileNameWithoutExtension(file);
                    if (filename.StartsWith(startpattern + " ["))
                        updatedTypes.Add(GetMapTypeFromName(filename));
                }
                return updatedTypes;
            }
            // Callers in this file check for " [" before calling, so they do not reach this null.
            return null;
        }
        public static void PickColorLocked(Layer layer)
        {
            try
            {
                bool preview = Keyboard.Modifiers != ModifierKeys.Alt;
                // Synchronous variant: the script samples a color and writes it out, and
                // GetJSXReturn reads the result straight away.
                CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "setEyedropperTool(); writeSolidToDiskSimple();", true, false);
                string solidToBecome = CommonFunctions.GetJSXReturn(CommonFunctions.GetScriptRoot());
                // An empty result or an unchanged color stops here, with no preview refresh and no
                // export.
                if(solidToBecome != "" && solidToBecome != layer.Solid)
                {
                    layer.Solid = solidToBecome;
                    if((UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible) && preview){
                        if(DDO.Properties.Settings.Default.Is3DPaintMode){
                            // The 3D refresh passes the active layer's name and whether this layer
                            // is that active layer.
                            bool active = (layer.Name == DDO.Properties.Settings.Default.ActiveLayer);
                            CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "PropagateActiveToPreviewer3D('" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "', " + active.ToString().ToLower() + ");", true, false);
                        }else {
                            CommonFunctions.RunJSXInstruction("#include GenerateEverything.jsx", "PropagateActiveToPreviewer();", true, false);
                        }
                    }
                    // Passing true exports only the active layer.
                    ExportIfCrossApp(true);
                }
            }
            catch (Exception ex)
            {
                CommonFunctions.Alert("Photoshop error", ex.ToString());
            }
        }
        /// <summary>
        /// Asynchronous variant: the sampling script is started, and the result is handled when
        /// return.dat in the runtime test folder changes.
        /// </summary>
        public static void PickColor(Layer layer)
        {
            try
            {
                // The Alt state is captured at click time, because the watcher callback runs later
                // on a different thread.
                bool preview = Keyboard.Modifiers != ModifierKeys.Alt;
                CommonFunctions.RunJSXInstructionPassive("#include funcLib/BaseFunctions.jsx", "setEyedropperTool(); writeSolidToDiskSimple();", false);
                FileSystemWatcher alertWatcher = new FileSystemWatcher();
                alertWatcher.Path = CommonFunctions.GetRuntimePath("test");
                alertWatcher.Filter = "return.dat";
                alertWatcher.Changed += new FileSystemEventHandler((s, args) =>
                {
                    try
                    {
                        // Raising is turned off while the result is handled, so repeated change
                        // events for the same write are ignored.
                        alertWatcher.EnableRaisingEvents = false;
                        string solidToBecome = CommonFunctions.GetJSXReturn(CommonFunctions.GetScriptRoot());
                        if (solidToBecome != "" && solidToBecome != layer.Solid)
                        {
                            layer.Solid = solidToBecome;
                            if((UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible) && preview){
                                if(DDO.Properties.Settings.Default.Is3DPaintMode){
                                    bool active = (layer.Name == DDO.Properties.Settings.Default.ActiveLayer);
                                    CommonFunctions.RunJSXInstructionPassive("#include funcLib/BaseFunctions.jsx", "PropagateActiveToPreviewer3D('" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "', " + active.ToString().ToLower() + ");", false);
                                }else {
                                    CommonFunctions.RunJSXInstructionPassive("#include GenerateEverything.jsx", "PropagateActiveToPreviewer();", false);
                                }
                            }
                            // The callback runs on a thread-pool thread, so the export runs on a
                            // new STA thread. Join makes the callback wait for the export to
                            // finish.
                            Thread exportThread = new Thread(new ThreadStart(ExportThread));
                            exportThread.SetApartmentState(ApartmentState.STA);
                            exportThread.Start();
                            exportThread.Join();
                        }
                    }
                    catch(Exception ex)
                    {
                        MessageBox.Show(ex.ToString());
                    }
                    finally
                    {
                        alertWatcher.EnableRaisingEvents = true;
                    }
                    // This runs after the finally re-enabled events, so the watcher is turned off
                    // and disposed after one handled change.
                    alertWatcher.EnableRaisingEvents = false;
                    alertWatcher.Dispose();
                });
                alertWatcher.EnableRaisingEvents = true;
            }
            catch (Exception ex)
            {
                CommonFunctions.Alert("Photoshop error", ex.ToString());
            }
        }

        private static void ExportThread()
        {
            try
            {
                // Exports the active layer only. Queuing a background-priority shutdown and then
                // running the dispatcher lets work queued to this thread's dispatcher during the
                // export run before the thread ends.
                ExportIfCrossApp(true);
                System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Background);
                System.Windows.Threading.Dispatcher.Run();
            }
            catch(Exception)
            {
            }
        }
        private void LaunchPBRLibrary_Click(object sender, RoutedEventArgs e)
        {
            // The button's DataContext here is an XML color entry, not a Layer.
            XmlNode node = (sender as Button).DataContext as XmlNode;
            PBRLibrary window = new PBRLibrary();
            // A modal dialog. A null PhysicalIDPath means nothing was chosen, and the node is left
            // untouched.
            window.ShowDialogCenteredToMouse();
            string id = window.PhysicalIDPath; 
            if(id != null)
            {
                node.Attributes["PhysicalID"].Value = id;
                node.Attributes["Albedo"].Value = window.Albedo;
                node.Attributes["Specular"].Value = window.Specular;
            }
        }
        private void DeleteAlpha_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxButton btn = MessageBoxButton.YesNoCancel;
            MessageBoxImage kind = MessageBoxImage.Exclamation;
            // Only Yes removes the entry, and only from the in-memory node bound to the button. No
            // and Cancel do nothing.
            MessageBoxResult result = MessageBox.Show("Discard this color? No materials will then be masked using this color.", "Delete color", btn, kind);
            switch (result)
            {
                case MessageBoxResult.Yes:
                    XmlNode node = (sender as Button).DataContext as XmlNode;
                    node.ParentNode.RemoveChild(node);
                    break;
                case MessageBoxResult.No:
                    break;
                case MessageBoxResult.Cancel:
                    break;
            }
        }

        /// <summary>
        /// Runs on slider release. The slider's bound color node already holds the new opacity, and
        /// this copies it onto every PhysicalIDs entry in MaterialMask.xml with the same inner
        /// text, then saves the file.
        /// </summary>
        private void SetMaskAlphaOpacity_Up(object sender, MouseButtonEventArgs e){
            string path = CommonFunctions.GetRuntimePath("ui") + "\\MaterialMask.xml";
            XmlDocument xDoc = new XmlDocument();
            xDoc.InnerXml = File.ReadAllText(path);
            XmlNode colorNode = (sender as Slider).DataContext as XmlNode;
            foreach(XmlNode physicalNode in xDoc.GetElementsByTagName("PhysicalIDs")[0].ChildNodes)
                if(physicalNode.InnerText == colorNode.InnerText)
                    physicalNode.Attributes["Opacity"].Value = colorNode.Attributes["Opacity"].Value;
            xDoc.Save(path);

            // Escaped once and used twice: as the new XML(...) argument and as the mask argument.
            string data = ToScriptString(xDoc.OuterXml);
            // If an ID-mapper window is open, the first one found is returned to its mask document
            // and the mask is rebuilt with a preview using that window's name, map type and
            // quick-preview flag. Only that path exports.
            foreach(Window w in Application.Current.Windows) {
                if(w is MaterialMaskIDMapper) {
                    var win = w as MaterialMaskIDMapper;
                    win.SelectMaskDocumentAndClose();
                    CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "UpdateIDMask(new XML('" + data + "')); CreateMaterialMaskWithPreview('" + data + "', " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", " + win.m_QuickPreview.ToString().ToLower() + ", '" + ToScriptString(win.m_Name) + "', '" + ToScriptString(win.m_MapType) + "')", true, false, false, "Creating...", 30);
                    ExportIfCrossApp(false);
                    return;
                }
            }
            // With no mapper window open, the mask is rebuilt without a preview and no export
            // follows.
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "UpdateIDMask(new XML('" + data + "')); CreateMaterialMask('" + data + "', false)", true, false, false, "Creating...", 30);
        }
        private void DeleteMaskAlpha_Click(object sender, RoutedEventArgs e)
        {
            XmlNode colorNode = (sender as Button).DataContext as XmlNode;
            string path = CommonFunctions.GetRuntimePath("ui") + "\\MaterialMask.xml";
            XmlDocument xDoc = new XmlDocument();
            xDoc.InnerXml = File.ReadAllText(path);
            XmlNode physical = xDoc.GetElementsByTagName("PhysicalIDs")[0];
            // ToList snapshots the children. XmlNodeList is live, so removing nodes while
            // iterating it directly would skip entries. Every entry matching the color's inner
            // text is removed.
            foreach(XmlNode physicalNode in physical.ChildNodes.Cast<XmlNode>().ToList())
                if(physicalNode.InnerText == colorNode.InnerText)
                    physical.RemoveChild(physicalNode);
            // The bound node belongs to a different document than xDoc. It is removed from its own
            // parent, so the bound list loses the entry as well.
            colorNode.ParentNode.RemoveChild(colorNode);
            xDoc.Save(path);
            string data = ToScriptString(xDoc.OuterXml);
            // The same mapper-window branching as in SetMaskAlphaOpacity_Up.
            foreach(Window w in Application.Current.Windows) {
                if(w is MaterialMaskIDMapper) {
                    var win = w as MaterialMaskIDMapper;
                    win.SelectMaskDocumentAndClose();
                    CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "UpdateIDMask(new XML('" + data + "')); CreateMaterialMaskWithPreview('" + data + "', " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", " + win.m_QuickPreview.ToString().ToLower() + ", '" + ToScriptString(win.m_Name) + "', '" + ToScriptString(win.m_MapType) + "')", true, false, false, "Cleaning...", 30);
                    ExportIfCrossApp(false);
                    return;
                }
            }
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "UpdateIDMask(new XML('" + data + "')); CreateMaterialMask('" + data + "', false)", true, false, false, "Cleaning...", 30);
        }
        private void Visibility_Clicked(object sender, RoutedEventArgs e)
        {
            bool on = (sender as CheckBox).IsChecked.Value;
            // With Shift held, visibility is toggled through the quick path, with no redraw flags
            // and no export.
            if(Keyboard.Modifiers == ModifierKeys.Shift)
            {
                CommonFunctions.RunJSXInstruction("#include GenerateEverything.jsx", "ToggleQuickVisibility(" + on.ToString().ToLower() + ");", true, false);
                return;
            }
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "ToggleActiveVisibility(" + on.ToString().ToLower() + ", " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "');", true, false, false, "Refreshing...", 30);
            ExportIfCrossApp(false);
        }
        private void StaticText_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            long millis = DateTime.Now.Ticks;
            // Ticks are 100 ns units, so dividing by TicksPerMillisecond (10,000) gives
            // milliseconds. For example, a gap of 3,000,000 ticks is 300 ms, which starts a
            // rename.
            if((millis - m_ClickTicks) / TimeSpan.TicksPerMillisecond < 500)
            {
                Grid grid = sender as Grid;
                grid.Visibility = Visibility.Collapsed;
                Grid parent = grid.Parent as Grid;
                // The TextBox is looked up by name through the parent grid's name scope from the
                // item template.
                TextBox txt = parent.FindName("EditableText") as TextBox;
                txt.Visibility = Visibility.Visible;
                txt.Focus();
                txt.SelectAll();
                m_IsRenaming = true;
                m_NameTextBox = txt;
            }
            // Updated on every release, so each click is timed against the one just before it.
            m_ClickTicks = millis;
        }
        private void EditableText_MouseLeave(object sender, MouseEventArgs e)
        {
        }
        /// <summary>
        /// Ending the edit always restores the static name and clears the rename state. Only a
        /// changed name is sent on.
        /// </summary>
        private void EditableText_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txt = sender as TextBox;
            Grid main = txt.Parent as Grid;
            Grid panel = main.FindName("StaticText") as Grid;
            panel.Visibility = Visibility.Visible;
            txt.Visibility = Visibility.Collapsed;
            m_IsRenaming = false;
            m_NameTextBox = null;
            // Reactivates the layer recorded at selection time, so the rename applies to it.
            m_ActiveLayer.MakeActive();
            if (txt.Text == m_ActiveLayer.DisplayName)
                return;
            // Pushes the edited text into the bound property before the document layer is renamed.
            txt.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // Quotes are stripped from the name. For example, Bob's becomes Bobs.
            string name = txt.Text.Replace("'", "").Replace("\"","");
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "SwitchName('" + ToScriptString(name) + "')", true, false, false, "Refreshing...", 30);
            // The host's resulting layer name is read back and stored in both the settings and the
            // Layer, so the stored name matches the document.
            DDO.Properties.Settings.Default.ActiveLayer = m_ActiveLayer.Name = PhotoshopCustomFunctions.GetActiveLayerName();
        }
        private void EditableText_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                // Return is marked handled and only moves focus. The LostFocus handler does the
                // commit.
                e.Handled = true;
                (sender as TextBox).MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
            }
        }
        private void Control_MouseEnter(object sender, MouseEventArgs e)
        {
            ((dynamic)Application.Current.MainWindow).m_dDo.Activate();
        }
        private void MaskToID(object sender, RoutedEventArgs e)
        {
            Layer layer = (sender as MenuItem).DataContext as Layer;
            OpenMaterialMaskIDMapper(layer);
        }
        private void OpenMaterialMaskIDMapper(Layer layer)
        {
            bool alreadyOpen = false;
            // Only one ID-mapper window is allowed. An open one is activated and the layer
            // argument is ignored.
            foreach(Window window in Application.Current.Windows) {
                if(window is MaterialMaskIDMapper) {
                    alreadyOpen = true;
                    window.Activate();
                }
            }
            if(!alreadyOpen) {
                if(layer == null) return;
                layer.MakeActive();
                string name = layer.Name;
                string mapType = GetMapTypeFromActiveDocument();
                // The script prepares the mask for editing before the mapper window is created
                // with the same name and map type.
                CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "EditMask(" + layer.IsGroup.ToString().ToLower() + ", false, '" + ToScriptString(name) + "', '" + ToScriptString(mapType) + "');", true, false, false, "Preparing...", 30);
                MaterialMaskIDMapper window = new MaterialMaskIDMapper(true, name, mapType, true, layer.IsGroup, 100);
                window.Show();
            }
        }

        private void ColorID_SubmenuOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem item = (sender as MenuItem);
                string GUID = (item.DataContext as Layer).GUID;
                // The submenu is rebuilt from the project file every time it opens, so the checks
                // reflect the current mask.
                item.Items.Clear();
                XmlDocument xDoc = new XmlDocument();
                xDoc.InnerXml = File.ReadAllText(((dynamic)EvvezoPSWrapper.App).ActiveDocument.Path + "\\Project.xml");
                XmlNode node = xDoc.GetElementsByTagName(GUID)[0];
                if (node != null)
                {
                    XmlNode maskNode = node.SelectSingleNode("MaterialMask");
                    string material = GetMaterialFromActiveDocument();
                    // Color entries come from the material element, named after the active
                    // document's material, under its Alphas child.
                    XmlNode alphaNode = xDoc.GetElementsByTagName(material)[0].SelectSingleNode("Alphas");
                    if (alphaNode != null)
                    {
                        foreach (XmlNode subnode in alphaNode.ChildNodes)
                        {
                            MenuItem submenu = new MenuItem();
                            submenu.IsCheckable = true;
                            submenu.Tag = subnode;
                            submenu.Click += new RoutedEventHandler(colorID_Click);
                            string id_path = subnode.Attributes["PhysicalID"].Value;
                            string id_col = subnode.Attributes["ColorID"].Value;
                            StackPanel panel = new StackPanel();
                            panel.Orientation = Orientation.Horizontal;
                            Rectangle rect = new Rectangle();
                            rect.Width = rect.Height = 8;
                            // "#FF" prefixes the stored hex color with full alpha. For example,
                            // 3A7F00 becomes #FF3A7F00.
                            rect.Fill = new BrushConverter().ConvertFrom("#FF" + id_col) as Brush;
                            Label label = new Label();
                            label.Margin = new Thickness(8,0,0,0);
                            label.Content = id_col;
                            panel.Children.Add(rect);
                            panel.Children.Add(label);
                            submenu.Header = panel;
                            string variation = null;
                            if (subnode.Attributes["Variation"] != null)
                                variation = subnode.Attributes["Variation"].Value;
            
                            // When the layer has no mask, DataContext is not set here and the item
                            // inherits the menu's Layer. colorID_Click's XmlNode cast then yields
                            // null and it starts from the default preset.
                            if(maskNode != null) {
                                submenu.DataContext = maskNode;
                                XmlNode idsNode = maskNode.SelectSingleNode("PhysicalIDs");
                                if(idsNode != null) {
                                    foreach(XmlNode idNode in idsNode.ChildNodes) {
                                        string thisvar = null;
                                        if(idNode.Attributes["Variation"] != null)
                                            thisvar = idNode.Attributes["Variation"].Value;
                                        // An entry is checked when the mask lists the same
                                        // physical ID with the same Variation. Two missing
                                        // Variation attributes (both null) count as a match.
                                        if(idNode.InnerText == id_path && thisvar == variation)
                                            submenu.IsChecked = true;
                                    }
                                }
                            }
                            item.Items.Add(submenu);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // This will fail if no project
            }
        }
        private void colorID_Click(object sender, RoutedEventArgs e)
        {
            MenuItem submenu = sender as MenuItem;
            XmlNode alphaNode = submenu.Tag as XmlNode;
            XmlNode maskNode = submenu.DataContext as XmlNode;
            XmlDocument xDoc = new XmlDocument();
            string data;
            if (maskNode == null)
            {
                // With no existing mask, the default preset is loaded and its IDInfluence forced
                // to 100.
                data = File.ReadAllText(CommonFunctions.GetScriptRoot() + "\\presets\\Material Masks\\Default.xml");
                xDoc.InnerXml = data;
                xDoc.FirstChild.SelectSingleNode("IDInfluence").InnerText = "100";
            }
            else
            {
                // Copying via OuterXml leaves the project's own mask node unchanged. Edits go to
                // the new document only.
                data = maskNode.OuterXml;
                xDoc.InnerXml = data;
            }
            string variation = null;
            if (alphaNode.Attributes["Variation"] != null)
                variation = alphaNode.Attributes["Variation"].Value;
            string id_path = alphaNode.Attributes["PhysicalID"].Value;
            string id_col = alphaNode.Attributes["ColorID"].Value;

            XmlNode physical = xDoc.FirstChild.SelectSingleNode("PhysicalIDs");
            XmlElement alphaElement = xDoc.CreateElement("PhysicalID");
            alphaElement.InnerText = id_path;
            alphaElement.SetAttribute("Opacity", "100");
            alphaElement.SetAttribute("ColorID", id_col);
            if(variation != null)
                alphaElement.SetAttribute("Variation", variation);
            // Ctrl toggles this color in the existing list: a matching entry (same path and
            // Variation) is removed, otherwise the new one is appended. Without Ctrl, the list is
            // replaced by this single color.
            if(Keyboard.Modifiers == ModifierKeys.Control) {
                bool insert = true;
                foreach(XmlNode phys in physical.ChildNodes) {
                    string innerData = phys.InnerText;
                    string thisvar = null;
                    if(phys.Attributes["Variation"] != null)
                        thisvar = phys.Attributes["Variation"].Value;
                    if(innerData == id_path && thisvar == variation) {
                        physical.RemoveChild(phys);
                        insert = false;
                        // The break also ends enumeration right after the collection is modified.
                        break;
                    }
                }
                if(insert)
                    physical.AppendChild(alphaElement);
            } else {
                physical.RemoveAll();
                physical.AppendChild(alphaElement);
            }
            foreach(Window w in Application.Current.Windows) {
                if(w is TextureMaskCreator) {
                    (w as TextureMaskCreator).MaterialMaskProvider.Document = xDoc;
                }
            }
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "SwitchMask('" + ToScriptString(xDoc.OuterXml) + "', " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "', true);", true, false, false, "Refreshing...", 30);
            ExportIfCrossApp(false);
            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
        }
        /// <summary>
        /// Same gate as ExportIfCrossApp, with the high-quality flag off.
        /// </summary>
        public static void LQExportIfCrossApp(bool _activeOnly)
        {
            // Export runs only in invisible mode and with Alt up. The cross application is then
            // brought forward.
            if (Properties.Settings.Default.IsInvisibleMode && (Keyboard.Modifiers != ModifierKeys.Alt))
            {
                Export(_activeOnly, false);
                CommonFunctions.ActivateCrossApp();
            }
        }
        public static void ExportIfCrossApp(bool _activeOnly)
        {
            if (Properties.Settings.Default.IsInvisibleMode && (Keyboard.Modifiers != ModifierKeys.Alt))
            {
                Export(_activeOnly, true);
                CommonFunctions.ActivateCrossApp();
            }
        }
        public static void InitializePreviewerDoneImpulseWatcher()
        {
            string pathMarmoAndCryz = CommonFunctions.GetRuntimePath("script") + "\\";
            // crossapp.dat is set to "1" here and to "0" on dispose.
            File.WriteAllText(pathMarmoAndCryz + "crossapp.dat", "1");
            string file = pathMarmoAndCryz + "previewerDoneImpulse.dat";
            m_PreviewerDoneWatcher = new FileSystemWatcher();
            m_PreviewerDoneWatcher.Path = Path.GetDirectoryName(file);
            m_PreviewerDoneWatcher.Filter = Path.GetFileName(file);
            // Each change to the impulse file brings the host application to the front. Raising is
            // re-enabled in finally even if activation fails.
            m_PreviewerDoneWatcher.Changed += new FileSystemEventHandler((s, ex) =>
            {
                try
                {
                    CommonFunctions.ActivatePhotoshop();
                }
                catch (Exception)
                {
                }
                finally
                {
                    m_PreviewerDoneWatcher.EnableRaisingEvents = true;
                }
            });
            m_PreviewerDoneWatcher.EnableRaisingEvents = true;
        }
        public static void DisposePreviewerDoneImpulseWatcher()
        {
            File.WriteAllText(CommonFunctions.GetRuntimePath("script") + "\\" + "crossapp.dat", "0");
            m_PreviewerDoneWatcher.EnableRaisingEvents = false;
            m_PreviewerDoneWatcher.Dispose();
            m_PreviewerDoneWatcher = null;
        }
        public static void RunExportScript(string scriptPath, string javaScriptString)
        {
            string[] results;
            // A preset directly in the shared folder wins, with the search then recursing under
            // that folder. Otherwise the application's own Workflow presets are searched
            // recursively. The first match is used, so at least one file with this name must
            // exist.
            if (File.Exists(UILibrary.Properties.Settings.Default.SharedFolder + "\\presets\\Workflow\\" + scriptPath))
                results = Directory.GetFiles(UILibrary.Properties.Settings.Default.SharedFolder + "\\presets\\Workflow\\", scriptPath, SearchOption.AllDirectories);
            else
                results = Directory.GetFiles(CommonFunctions.GetApplicationRoot() + "script\\presets\\Workflow", scriptPath, SearchOption.AllDirectories);
            // Includes are inlined into one script, and the call to run follows after a blank
            // line.
            string fulljsx = CommonFunctions.ReplaceIncludes(Path.GetFullPath(results[0])) + "\n\n" + javaScriptString;

            try { 
                CommonFunctions.RunInvisibleJSXInstruction("", fulljsx, true, true, true, "Exporting...", 30);
            }catch(Exception e)
            {
                string message = e.ToString();
                // Errors whose text contains RETRY are not alerted.
                if(!message.Contains("RETRY"))
                    CommonFunctions.Alert("Photoshop Error", message);
            }
        }
        public static string SolvePath()
        {
            string path = Properties.Settings.Default.Path;

            // An existing absolute path is kept as is. Anything else is created, and a value with
            // no ":\" or ":/" is first treated as a folder name beside the active document.
            if (!Directory.Exists(path) || path.IndexOf(":") == -1)
            {
                if(path.IndexOf(":\\") == -1 && path.IndexOf(":/") == -1)
                {
                    string parentPath = string.Empty;
                    try
                    {
                        parentPath = Path.GetDirectoryName(PhotoshopCustomFunctions.GetActiveDocumentFullName()) + "\\";
                    }
                    catch
                    {
                        // Without an active document, a relative path cannot be resolved, and
                        // callers stop on null.
                        return null;
                    }
                    // All slashes are stripped. For example, export/ with C:\p\Rock [Albedo].psd
                    // open gives C:\p\export.
                    path = path.Replace("/", "").Replace("\\", "");
                    path = parentPath + path;
                }
                // Also creates a missing absolute path such as D:\out.
                Directory.CreateDirectory(path);
            }

            return CommonFunctions.FixPath(path);
        }
        private void ExportMasks(object sender, RoutedEventArgs e) {
            MaskExporter exporter = new MaskExporter();
            exporter.Show();
        }
        public static void ExportMask()
        {
            string path = SolvePath();
            if (path == null)
                return;
            string outputPath = "'" + ToScriptString(path) + "'";

            string bitDepth = "'" + Properties.Settings.Default.BitDepth + "'";
            // The percent sign is dropped so the value goes in as a bare number. For example, 50%
            // becomes 50.
            string outRes = Properties.Settings.Default.Resolution.Replace("%", "");
            string resampleType = "'" + Properties.Settings.Default.ResampleType + "'";
            string prefixName = "'" + Properties.Settings.Default.OutName + "'";
            string maskLayerName = "'" + Properties.Settings.Default.MaskLayerName + "'";
            string fileType = "'" + Properties.Settings.Default.MaskFileType + "'";
            string doc = PhotoshopCustomFunctions.GetActiveDocumentFullName();
            bool mask_highRes = true;
            // A map document (" [" in its name) exports the layers selected in the explorer. A
            // mask document (_Mask.ps in its file name) exports only the active layer. Any other
            // document exports nothing.
            if(Path.GetFileNameWithoutExtension(doc).IndexOf(" [") != -1)
                mask_highRes = false;
            else if(Path.GetFileName(doc).IndexOf("_Mask.ps") != -1)
                mask_highRes = true;
            else
                return;
            string layers = "[";

            if(mask_highRes)
                layers += "'" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "']";
            else
            {
                foreach(Layer layer in ((((dynamic)Application.Current.MainWindow).m_dDo as MainWindow).LayerList as ListBox).SelectedItems)
                    layers += "'" + ToScriptString(layer.Name) + "', ";
                // Drops the trailing ", ". For example, ['a', 'b',  becomes ['a', 'b'].
                layers = layers.Substring(0, layers.Length - 2) + "]";
            }

            string exportMaps = CommonFunctions.GetApplicationRoot() + "script\\presets\\Workflow\\common\\functions.jsx";
            // The shared functions script is read whole and followed by the ExportMask call,
            // rather than going through RunExportScript.
            string js = File.ReadAllText(exportMaps) + "\nExportMask(" + bitDepth + ", " + outRes + ", " + resampleType + ", " + outputPath + ", " + prefixName + ", " + maskLayerName + ", " + fileType + ", " + layers + ")";

            CommonFunctions.RunInvisibleJSXInstruction("", js, true, true, true, "Exporting...", 30);
            // After a mask-document export, the mask document is selected again.
            if(mask_highRes)
                SelectMaskDocument();
        }
        public static void Export(bool _activeOnly, bool _highQuality)
        {
            string path = SolvePath();
            if (path == null)
                return;
            string outputPath = "'" + ToScriptString(path) + "'";
            string level = _activeOnly ? "true" : "false";

            string bitDepth = "'" + Properties.Settings.Default.BitDepth + "'";
            string outRes = Properties.Settings.Default.Resolution.Replace("%", "");
            string resampleType = "'" + Properties.Settings.Default.ResampleType + "'";
            string prefixName = "'" + Properties.Settings.Default.OutName + "'";
            string suffixType = "'" + Properties.Settings.Default.SuffixType + "'";
            string fileType = "'" + Properties.Settings.Default.FileType + "'";

            // Calibrate and Finish are passed as bare identifiers. They resolve inside the
            // calibration preset named by the Calibration setting, which RunExportScript loads.
            string parameters = "RunCalibratedExport(" + level + ", " + bitDepth + ", " +
                outRes + ", " + resampleType + ", " + outputPath + ", " + prefixName + ", " + suffixType + ", " + fileType + ", " + _highQuality.ToString().ToLower() + ", Calibrate, Finish)";
            RunExportScript(Properties.Settings.Default.Calibration + ".jsx", parameters);
            try
            {
                // Copy the mesh if it hasn't been copied yet
                string project = ((dynamic)EvvezoPSWrapper.App).ActiveDocument.Path + "Project.xml";

                // The mesh named by the project root's Mesh attribute is copied into the export
                // folder only when it is not already there. Errors here are ignored, so a failed
                // copy does not stop the export.
                if(Properties.Settings.Default.CopyMeshOnExport && File.Exists(project)) {
                    XmlDocument xDoc = new XmlDocument();
                    xDoc.InnerXml = File.ReadAllText(project);
                    string srcmesh = xDoc.FirstChild.Attributes["Mesh"].Value;
                    string dstmesh = path + "\\" + Path.GetFileName(srcmesh);
                    if(!File.Exists(dstmesh)) {
                        File.Copy(srcmesh, dstmesh);
                    }
                }
            }
            catch
            {
            }
            // Runs after the export and the optional mesh copy, then persists the settings.
            CommonFunctions.PreviewerDoneImpulse();
            DDO.Properties.Settings.Default.Save();
        }
        public static string CloseDDOProject(bool messageBox, bool saveProject, bool runInvisible = true, bool closeAllOpenDocuments = false)
        {
            try {
                string dynq_CurrentDoc = PhotoshopCustomFunctions.GetActiveDocumentFullName();
                string extension = Path.GetExtension(dynq_CurrentDoc);
                string directory = Path.GetDirectoryName(dynq_CurrentDoc);
                string file = Path.GetFileName(dynq_CurrentDoc);
                string filenometa = Path.GetFileNameWithoutExtension(dynq_CurrentDoc);
                // The active document must carry a " [Type]" suffix. Otherwise this throws and the
                // catch returns "".
                filenometa = filenometa.Substring(0, filenometa.LastIndexOf(" ["));
                string basedocument = directory + "\\" + filenometa + " [MAP]" + extension;
                basedocument = CommonFunctions.FixPath(basedocument);

                // Collects the type of every sibling map. The current type is skipped when the
                // reopen script is built.
                List<string> otherMaps = new List<string>();
                string curType = GetMapTypeFromName(file);
                if (file.LastIndexOf(" [") != -1)
                {
                    string[] files = Directory.GetFiles(directory, filenometa + " [*.ps*");
                    foreach (string jfile in files)
                    {
                        string filename = Path.GetFileNameWithoutExtension(jfile);
                        if (filename.StartsWith(filenometa + " ["))
                            otherMaps.Add(GetMapTypeFromName(filename));
                    }
                }
                string otherMapsJS = string.Empty;

                if (messageBox)
                {
                    MessageBoxButton btn = MessageBoxButton.YesNoCancel;
                    MessageBoxImage kind = MessageBoxImage.Exclamation;
                    MessageBoxResult result = MessageBox.Show("Do you want to save the project before closing?", "Closing Project", btn, kind);
                    switch (result)
                    {
                        case MessageBoxResult.Yes:
                            // do nothing
                            break;
                        case MessageBoxResult.No:
                            saveProject = false;
                            break;
                        case MessageBoxResult.Cancel:
                            // Cancel returns before anything is closed. No still closes, but
                            // without saving.
                            return "";
                    }
                }
                foreach (string type in otherMaps)
                    if(type != curType)
                        otherMapsJS += " open(File('" + ToScriptString(GetMapDocument(basedocument, type)) + "')); ";
                
                directory = directory.Replace("\\", "/");
                // The returned script reopens the mask and IDs documents first, then the other
                // maps, and the current map last. For example, C:\p\Rock [Albedo].psd gives
                // C:/p/Rock_Mask.psd, C:/p/Rock_IDs.psd, and so on. It is only returned; running
                // it is left to the caller.
                otherMapsJS = " open(File('" + ToScriptString(directory + "/" + filenometa + "_Mask" + extension) + "')); open(File('" + ToScriptString(directory + "/" + filenometa + "_IDs" + extension) + "')); " + otherMapsJS;
                otherMapsJS += " open(File('" + ToScriptString(GetMapDocument(basedocument, curType)) + "')); ";
                // Closes every material document, saving only if saveProject is still true after
                // the prompt.
                if (runInvisible)
                    CommonFunctions.RunInvisibleJSXInstruction("#include funcLib/BaseFunctions.jsx", "CloseSaveAllMaterials(" + saveProject.ToString().ToLower() + ", true);", true, true, true, (saveProject ? "Saving & Closing..." : "Closing..."), 30);
                else
                    CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "CloseSaveAllMaterials(" + saveProject.ToString().ToLower() + ", true);", true, false);
                return otherMapsJS;
            }
            catch
            {
            }
            return "";
        }
        private void RotateTexture(object sender, RoutedEventArgs e)
        {
            MenuItem item = sender as MenuItem;
            Layer layer = item.DataContext as Layer;
            // The menu item's Tag holds the signed rotation step in degrees.
            int num = int.Parse(item.Tag.ToString());
            int rot = layer.Rotation + num;
            // Wraps into the 0 to 359 range with a single correction. For example, 270+90 gives 0,
            // 300+90 gives 30, and 0-90 gives 270. This holds while each step is within ±360.
            if(rot == 360)
                rot = 0;
            else if(rot > 360)
                rot -= 360;
            else if(rot < 0)
                rot = 360 + rot;
            layer.Rotation = rot;
            int dens = layer.TexelDensityOffset;
            int offsetx = layer.OffsetX;
            int offsety = layer.OffsetY;
            string material = layer.MaterialID;
            string texture_scale = "null";
            string toMainWindow_trigger = "null";
            // Resends the material with the current density and offsets plus the new rotation. The
            // scale argument is the quoted string 'null' and the trigger argument a bare null.
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "SwitchTexture('" + ToScriptString(material) + "', " + dens + ", " + rot + ", " + offsetx + ", " + offsety + ", " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", '" + texture_scale + "', " + toMainWindow_trigger + ", false, true, " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + ToScriptString(DDO.Properties.Settings.Default.ActiveLayer) + "');", true, false, false, "Refreshing...", 30);
            ExportIfCrossApp(false);
        }
        private void OffsetTexture(object sender, RoutedEventArgs e) {
            MenuItem item = sender as MenuItem;
            Layer layer = item.DataContext as Layer;
            double offX = layer.OffsetX;
            double offY = layer.OffsetY;
            // Opens the offset editor without a modal loop, seeded with the layer's current
            // offsets.
            OffsetUI ui = new OffsetUI(layer, offX, offY);
            ui.Show();
        }
    }

}
