/*
 * Selects Photoshop layers by action-manager index and collects the indexes of layer groups, and
 * optionally of their content layers. MakeActiveByIndex runs a select action on a descriptor
 * holding an index reference. GetLayersIndex scans a range of indexes and sorts each one by the
 * string GetLayerType returns. Indexes from GetLayersIndex have the form MakeActiveByIndex takes.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Drawing;
using System.Windows.Threading;
using Application = System.Windows.Application;
using Color = System.Windows.Media.Color;
using Button = System.Windows.Controls.Button;
using Image = System.Windows.Controls.Image;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using Path = System.IO.Path;


namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static void MakeActiveByIndex(int _index, bool _visible)
        {
            dynamic AD = EvvezoPSWrapper.GetActionDescriptor();
            dynamic AR = EvvezoPSWrapper.GetActionReference();
            // The layer is addressed by position, so the index must match the document's current
            // layer order.
            AR.PutIndex(EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), _index);
            AD.PutReference(EvvezoPSWrapper.App.CharIDToTypeID("null"), AR);
            AD.PutBoolean(EvvezoPSWrapper.App.CharIDToTypeID("MkVs"), _visible);
            // Suppressing dialogs lets the selection run without prompting the user.
            EvvezoPSWrapper.App.ExecuteAction(EvvezoPSWrapper.App.CharIDToTypeID("slct"), AD, (int)EPsDialogModes.psDisplayNoDialogs);
        }

        public static List<int> GetLayersIndex(bool _searchEntireDocument, bool _includeLayers)
        {
            // Unless the whole document is searched, the bound is the active layer's child count;
            // three children scan up to index 3.
            int layerCount = (_searchEntireDocument == false) ? EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Layers.Count : GetDocumentLayerCount();
            List<int> layerIndexesList = new List<int>();
            // Scanning starts at index 0 when a background exists and at 1 otherwise.
            int bgLayerCount = (DocumentHasBackground() == true) ? 0 : 1;

            int layerSectionStartId = (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection");
            // The upper bound is inclusive.
            for (int i = bgLayerCount; i <= layerCount; i++)
            {
                string sectionNameInfo = GetLayerType(i, (int)layerSectionStartId);
                if (sectionNameInfo == "layerSectionStart")
                {
                    layerIndexesList.Add(i);
                }
                else if (_includeLayers == true && sectionNameInfo == "layerSectionContent")
                {
                    layerIndexesList.Add(i);
                }
            }
            return layerIndexesList;
        }

    }
}
