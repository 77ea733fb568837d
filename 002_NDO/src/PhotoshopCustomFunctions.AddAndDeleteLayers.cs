/*
 * Builds Photoshop action descriptors and runs them through App.ExecuteAction to delete layers by
 * name or create a layer. Each method fills a fresh descriptor and reference from EvvezoPSWrapper,
 * then executes with no dialogs.
 */
using UILibrary;
using System.Runtime.InteropServices;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DeleteLayersByName(string[] layerNames)
        {
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic refer = EvvezoPSWrapper.GetActionReference();

            for (int i = 0; i < layerNames.Length; i++)
            {
                // Every name goes onto the same reference, so one delete action targets all listed
                // layers.
                refer.PutName(App.CharIDToTypeID("Lyr "), layerNames[i]);
            }

            desc.PutReference(App.CharIDToTypeID("null"), refer);
            desc.PutBoolean(App.CharIDToTypeID("MkVs"), false);

            try
            {
                App.ExecuteAction(App.StringIDToTypeID("delete"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        public static dynamic AddLayer()
        {
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic refer = EvvezoPSWrapper.GetActionReference();
            // A class reference makes a new layer rather than pointing at an existing one.
            refer.PutClass(App.StringIDToTypeID("layer"));
            desc.PutReference(App.StringIDToTypeID("null"), refer);
            App.ExecuteAction(App.StringIDToTypeID("make"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
            // A failed make propagates its COMException, so the layer returned here is the one just made.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
