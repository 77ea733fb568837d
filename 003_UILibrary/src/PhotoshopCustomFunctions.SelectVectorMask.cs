/*
 * Selects the vector mask of the currently targeted Photoshop layer by building an action
 * reference and running the select action, returning whether it succeeded.
 */
using System.Windows;
using UILibrary;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {



        public static bool SelectVectorMask()
        {

            dynamic id2 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic d = EvvezoPSWrapper.GetActionReference();
            // The reference names the vector mask path within the currently targeted layer.
            d.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("path"), (int)EvvezoPSWrapper.App.StringIDToTypeID("path"), (int)EvvezoPSWrapper.App.StringIDToTypeID("vectorMask"));
            d.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            id2.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), d);
            // Runs with dialogs suppressed, and any COM exception makes the method return false
            // instead of propagating.
            try { EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("select"), id2, (int)EPsDialogModes.psDisplayNoDialogs); }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
            return true;
        }
    }
}
