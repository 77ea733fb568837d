/*
 * Builds a Photoshop "select" action aimed at the mask channel, runs it with no dialogs, and
 * returns whether the COM call succeeded.
 */
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{

    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectLayerMask()
        {
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            // Picks the mask channel by enumerated value, not by channel name or index.
            actionReference.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"),
                (int)App.StringIDToTypeID("mask"));
            actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
            // False asks Photoshop not to make the mask visible when it is selected.
            actionDescriptor.PutBoolean((int)App.StringIDToTypeID("makeVisible"), false);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("select"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // Only a COMException turns into false; any other exception type still propagates
                // to the caller.
                return false;
            }
        }
    }
}
