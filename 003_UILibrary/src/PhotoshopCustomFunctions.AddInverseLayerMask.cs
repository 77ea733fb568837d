/*
 * Builds a Photoshop action descriptor that makes a new mask channel on the current layer, set to
 * hide everything, runs it without dialogs and reports success as true or false.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        //-----------------------------------------------ADD INVERSE LAYER MASK------------------------------------------//

        public static bool AddInverseLayerMask()
        {

        
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();

            descriptor.PutClass((int)EvvezoPSWrapper.App.StringIDToTypeID("new"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"));

            dynamic reference = EvvezoPSWrapper.GetActionReference();
            // The reference targets the mask channel, so the make action places the new channel
            // there as the layer's mask.
            reference.PutEnumerated( (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"),
                                            (int)EvvezoPSWrapper.App.StringIDToTypeID("mask"));
                        
            descriptor.PutReference(        (int)EvvezoPSWrapper.App.StringIDToTypeID("at"), reference);
            // Using hideAll makes the new mask start by concealing the whole layer, which is the
            // inverse of a reveal-all mask.
            descriptor.PutEnumerated(        (int)EvvezoPSWrapper.App.StringIDToTypeID("using"), (int)EvvezoPSWrapper.App.StringIDToTypeID("userMaskEnabled"),
                                            (int)EvvezoPSWrapper.App.StringIDToTypeID("hideAll"));
            try
            {
                // Dialogs are suppressed so Photoshop runs the action without prompting, and any
                // COMException it raises becomes a false result.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("make"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // no active document open
                return false;
            }
        }
    }
}
