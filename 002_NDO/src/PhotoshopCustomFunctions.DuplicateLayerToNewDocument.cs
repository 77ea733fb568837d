/*
 * Builds a Photoshop action descriptor that makes a new document with the given name from a named
 * layer, then runs it with dialogs suppressed and reports success as a bool.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {

        public static bool DuplicateLayerToNewDocument(string _layerName, string _documentName)
        {
            try
            {
                dynamic d = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
                dynamic r = UILibrary.EvvezoPSWrapper.GetActionReference();
                r.PutClass((int)App.StringIDToTypeID("document"));
                d.PutReference((int)App.StringIDToTypeID("null"), r);
                d.PutString((int)App.StringIDToTypeID("name"), _documentName);
                dynamic l = UILibrary.EvvezoPSWrapper.GetActionReference();
                // The layer is referenced by name, not by index or ID.
                l.PutName((int)App.StringIDToTypeID("layer"), _layerName);
                d.PutReference((int)App.StringIDToTypeID("using"), l);
                App.ExecuteAction((int)App.StringIDToTypeID("make"), d, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch(System.Runtime.InteropServices.COMException){
                // Only COMException becomes false; any other exception still propagates to the
                // caller.
                return false;
            }
            return true;
        }
    }
}
