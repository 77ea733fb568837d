/*
 * Selects the vector mask of the currently targeted layer by building an action reference and
 * running a "select" action through the host's scripting interface, returning whether that action
 * succeeded.
 */
using UILibrary;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.InteropServices;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectVectorMask()
        {
            dynamic desc25 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref8 = UILibrary.EvvezoPSWrapper.GetActionReference();

            // The reference names the vector-mask path of the layer that is currently targeted.
            ref8.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("vectorMask"));
            ref8.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            desc25.PutReference((int)App.StringIDToTypeID("null"), ref8);
            try
            {
                // Runs without showing any dialogs.
                App.ExecuteAction((int)App.StringIDToTypeID("select"), desc25, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // Only a COMException is turned into false; any other exception propagates to the
                // caller.
                return false;
            }
        }
    }
}
