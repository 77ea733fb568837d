/*
 * Sends Photoshop one "make" action, built from a descriptor and a channel reference, and returns
 * whether it ran instead of throwing.
 */
using UILibrary;
using CT = UILibrary.EvvezoPSWrapper;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool MaskFromSelection()
        {
            //Create a layer mask that reveals the current selection
            dynamic d = CT.GetActionDescriptor();
            d.PutClass((int)App.StringIDToTypeID("new"), (int)App.StringIDToTypeID("channel"));
            dynamic e = CT.GetActionReference();
            // The reference points the new channel at the layer-mask slot, not at an ordinary
            // channel.
            e.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));
            d.PutReference((int)App.StringIDToTypeID("at"), e);
            d.PutEnumerated((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("userMaskEnabled"), (int)App.StringIDToTypeID("revealSelection"));
            try
            {
                // The action runs with no dialogs, so it never waits for user input.
                App.ExecuteAction((int)App.StringIDToTypeID("make"), d, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Any COM failure from Photoshop becomes false, so callers check the result rather
                // than catch exceptions.
                return false;
            }
        }//End MaskFromSelection
    }
}
