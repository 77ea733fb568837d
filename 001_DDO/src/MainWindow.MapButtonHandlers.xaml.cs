/*
 * Builds and handles the radio buttons that switch a Photoshop document between its map files. da
 * turns one file path into a map name, puts a radio button for it in the window's MapComponents
 * panel and wires its Checked event to cz.OnMapChecked. db trims that panel back to a set number
 * of children. When a button is checked, the handler records the map type, reads the active
 * layer's name, opens the map's file copy, selects a layer of that name there and refreshes the
 * UI, then may switch the color paint channel. The classes reach shared state through parent
 * links: cz gets to the window through parent.ry.parent.sa.window.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Threading;

using System.Windows.Controls;

using UILibrary;

namespace DDO
{
    public partial class MainWindow : Window
    {
        private sealed partial class cz
        {
            /// <summary>
            /// A COM failure in the outer block returns early and skips the color paint step. A
            /// failure that only affects layer selection is ignored, so the UI is still refreshed.
            /// </summary>
            internal void OnMapChecked(object sender, RoutedEventArgs args)
            {
                try
                {
                    parent.ry.parent.sa.window.m_MapType = mapName;
                    ArrayList parentIds = new ArrayList();
                    int activeLayerId = PhotoshopCustomFunctions.GetLayerIDOfActiveLayer();
                    int itemIndex = PhotoshopCustomFunctions.GetItemIndexByLayerID(activeLayerId);
                    string layerName = PhotoshopCustomFunctions.GetNameByItemID(activeLayerId);
                    bool isSectionStart = PhotoshopCustomFunctions.GetLayerType(itemIndex, (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection")) == "layerSectionStart";
                    int parentId = PhotoshopCustomFunctions.GetParentIDFromID(activeLayerId, isSectionStart);
                    // Walks up from the active layer and collects ancestor IDs, nearest first. It
                    // stops at -1, or when the lookup returns the ID it was given, which would
                    // otherwise loop forever.
                    while (parentId != activeLayerId && parentId != -1)
                    {
                        parentIds.Add(parentId);
                        int currentId = parentId;
                        int currentIndex = PhotoshopCustomFunctions.GetItemIndexByLayerID(parentId);
                        parentId = PhotoshopCustomFunctions.GetParentIDFromID(currentId, PhotoshopCustomFunctions.GetLayerType(currentIndex, (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection")) == "layerSectionStart");
                        if (parentId == currentId)
                        {
                            break;
                        }
                    }

                    // The layer name was read while the previous document was still active,
                    // because after Open the calls act on the newly opened file.
                    EvvezoPSWrapper.App.Open(parent.fileCopy);
                    parentIds.Reverse();

                    try
                    {
                        // Selects a layer with the same name in the opened document. If no such
                        // layer exists, the COM error is swallowed here and PopulateUI still runs.
                        dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
                        dynamic reference = EvvezoPSWrapper.GetActionReference();
                        reference.PutName((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), layerName);
                        descriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), reference);
                        descriptor.PutBoolean((int)EvvezoPSWrapper.App.CharIDToTypeID("MkVs"), false);
                        EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.CharIDToTypeID("slct"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                    }
                    catch (COMException)
                    {
                    }

                    parent.ry.parent.sa.window.PopulateUI();
                }
                catch (COMException)
                {
                    return;
                }

                // Every exception in this step is swallowed, so a failing script or setting cannot
                // undo the map switch that already happened.
                try
                {
                    if (Properties.Settings.Default.ColorPaintLayer != null)
                    {
                        CommonFunctions.RunInvisibleJSXInstruction("funcLib/BaseFunctions.jsx", "SwitchColorPaintChannel('" + Properties.Settings.Default.ColorPaintLayer + "');", true, false, false, "Preparing...", 30);
                    }
                }
                catch
                {
                }
            }
        }

        private sealed class da
        {
            public string fileCopy;
            public FileContext ry;

            /// <summary>
            /// Creates the radio button for the file in ry.file and places it at position mapIndex
            /// in the panel.
            /// </summary>
            internal void rz()
            {
                try
                {
                    cz handler = new cz();
                    handler.parent = this;
                    handler.mapName = Path.GetFileNameWithoutExtension(ry.file);
                    // For "Rock[Normal].psd" this yields "Normal". Without "[" the whole name is
                    // kept; without "]" everything after "[" is kept.
                    handler.mapName = handler.mapName.Substring(handler.mapName.LastIndexOf("[") + 1);
                    int closingBracket = handler.mapName.LastIndexOf("]");
                    handler.mapName = handler.mapName.Substring(0, closingBracket >= 0 ? closingBracket : handler.mapName.Length);
                    RadioButton mapButton = ry.parent.sa.window.CreateMapRadioButton(handler.mapName);
                    // A map's button starts checked only when its file name equals the open
                    // document's name.
                    if (Path.GetFileName(ry.file) == ry.parent.sa.documentName)
                    {
                        ry.parent.sa.window.m_MapType = handler.mapName;
                        mapButton.IsChecked = true;
                    }
                    // The handler is attached after IsChecked is set, because WPF raises Checked
                    // on that assignment, and attaching earlier would make OnMapChecked run during
                    // setup.
                    mapButton.Checked += handler.OnMapChecked;
                    // Inserting and then removing the next child replaces any button already at
                    // that slot. For example, with 3 children and mapIndex 1, the new button goes
                    // to index 1 and the old one, now at 2, is removed. With 2 children and
                    // mapIndex 2, the button is appended and nothing is removed.
                    ry.parent.sa.window.MapComponents.Children.Insert(ry.parent.mapIndex, mapButton);
                    if (ry.parent.sa.window.MapComponents.Children.Count > ry.parent.mapIndex + 1)
                    {
                        ry.parent.sa.window.MapComponents.Children.RemoveAt(ry.parent.mapIndex + 1);
                    }
                }
                catch (COMException)
                {
                }
            }
        }

        private sealed class db
        {
            public int mapIndex;
            public DocumentStateContext sa;

            /// <summary>
            /// Removes children from the end until exactly mapIndex remain. With mapIndex 0 the
            /// panel is emptied, and nothing happens if the panel already holds mapIndex or fewer.
            /// </summary>
            internal void sb()
            {
                while (sa.window.MapComponents.Children.Count > mapIndex)
                {
                    sa.window.MapComponents.Children.RemoveAt(sa.window.MapComponents.Children.Count - 1);
                }
            }
        }

        private sealed partial class dd
        {
            public int index;
            public string activeLayerName;
            public MainWindow td;
        }
    }
}
