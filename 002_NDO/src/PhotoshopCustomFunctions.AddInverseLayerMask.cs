/*
 * Asks Photoshop's Action Manager to make a hide-all layer mask on the current layer, returning
 * success as a bool.
 */
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool AddInverseLayerMask()
        {
            dynamic maskMakeDesc = EvvezoPSWrapper.GetActionDescriptor();
            maskMakeDesc.PutClass((int)App.StringIDToTypeID("new"), (int)App.StringIDToTypeID("channel"));
            dynamic maskMakeRef = EvvezoPSWrapper.GetActionReference();
            // Targeting the mask channel makes the make event create a layer mask rather than an
            // ordinary channel.
            maskMakeRef.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));
            maskMakeDesc.PutReference((int)App.StringIDToTypeID("at"), maskMakeRef);
            maskMakeDesc.PutEnumerated((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("userMaskEnabled"), (int)App.StringIDToTypeID("hideAll"));
            try
            {
                // Runs without dialogs; a COMException becomes false, while other exceptions still
                // reach the caller.
                App.ExecuteAction((int)App.StringIDToTypeID("make"), maskMakeDesc, (int)EPsDialogModes.psDisplayNoDialogs);
            }catch(COMException)
            {
                return false;
            }
            return true;
        }
    }
}
