/*
 * Selects a Photoshop layer by index and lists layer indexes through the action descriptor
 * interface. MakeActiveByIndex puts an index reference and a visibility flag into a descriptor and
 * runs it. GetLayersIndex takes a count, then reads each index's "layerSection" type to keep
 * matching indexes.
 */
using UILibrary;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

using Microsoft.Win32;


namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static void MakeActiveByIndex(int _index, bool _visible)
        {
            dynamic desc19 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref14 = UILibrary.EvvezoPSWrapper.GetActionReference();

            ref14.PutIndex((int)(App.CharIDToTypeID("Lyr ")), _index);
            desc19.PutReference((int)(App.CharIDToTypeID("null")), ref14);
            desc19.PutBoolean((int)(App.CharIDToTypeID("MkVs")), _visible);
            // Runs with dialogs suppressed, so no prompt interrupts the call.
            App.ExecuteAction((int)(App.CharIDToTypeID("slct")), desc19, (int)EPsDialogModes.psDisplayNoDialogs);
        }

        public static List<int> GetLayersIndex(bool _searchEntireDocument, bool _includeLayers)
        {
            // The count comes from the active layer's children or from the whole document, but the
            // loop below always walks document indexes starting at 1 or 0.
            dynamic count;
            if (!_searchEntireDocument) {
                count = App.ActiveDocument.ActiveLayer.Layers.Count;
            } else {
                count = UILibrary.PhotoshopCustomFunctions.GetDocumentLayerCount();
            }

            int numOflayers = count;
            List<int> toReturn = new List<int>();

            int currIdx = !UILibrary.PhotoshopCustomFunctions.DocumentHasBackground() ? 1 : 0;
            
            int stringId = (int)App.StringIDToTypeID("layerSection");

            // The bound is inclusive, so a count of 3 with a background visits 0, 1, 2 and 3.
            for (int i = currIdx; i <= numOflayers; ++i)
            {
                string type = UILibrary.PhotoshopCustomFunctions.GetLayerType(i, stringId);

                // Section starts are always kept; content entries are kept only when
                // _includeLayers is set, and any other type is skipped.
                if (type == "layerSectionStart")
                {
                    toReturn.Add(i);
                }
                else if(_includeLayers && type == "layerSectionContent")
                {
                    toReturn.Add(i);
                }
            }
            

            return toReturn;
        }
    }
}
