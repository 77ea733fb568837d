/*
 * Selects a layer by an ordinal four-character code through a Photoshop "slct" action run without
 * dialogs, and returns false instead of throwing when the COM call fails.
 */
using System;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static Boolean SelectNextLayer(String which)
        {
            var actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            var actionReference = EvvezoPSWrapper.GetActionReference();

            dynamic app = EvvezoPSWrapper.App;
            // The layer is addressed by ordinal, so which must be a four-character code that
            // CharIDToTypeID accepts.
            actionReference.PutEnumerated((int)app.CharIDToTypeID("Lyr "), (int)app.CharIDToTypeID("Ordn"), (int)app.CharIDToTypeID(which));
            actionDescriptor.PutReference((int)app.CharIDToTypeID("null"), actionReference);
            actionDescriptor.PutBoolean((int)app.CharIDToTypeID("MkVs"), false);
            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.CharIDToTypeID("slct"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Only COM failures become false; other exceptions still propagate.
                return false;
            }
        }
    }
}
