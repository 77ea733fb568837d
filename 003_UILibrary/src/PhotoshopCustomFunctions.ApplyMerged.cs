/*
 * Runs Photoshop's Apply Image action on the active document, using the merged RGB composite as
 * its source with transparency preserved, and returns whether Photoshop accepted it.
 */
namespace UILibrary
{
    using PS = EvvezoPSWrapper;
    using System.Runtime.InteropServices;

    public partial class PhotoshopCustomFunctions
    {
        public static bool ApplyMerged()
        {
            dynamic saveState = PS.GetActionDescriptor();
            dynamic DocRef = PS.GetActionDescriptor();

            dynamic layerRef = PS.GetActionReference();
            // The RGB channel entry and the merged-layer entry go into one reference, which names
            // the source as the RGB channel of the merged layers.
            layerRef.PutEnumerated((int)PS.App.StringIDToTypeID("channel"),
            (int)PS.App.StringIDToTypeID("channel"),
            (int)PS.App.StringIDToTypeID("RGB"));

            layerRef.PutEnumerated((int)PS.App.StringIDToTypeID("layer"),
            (int)PS.App.StringIDToTypeID("ordinal"),
            (int)PS.App.StringIDToTypeID("merged"));
            DocRef.PutReference((int)PS.App.StringIDToTypeID("to"), layerRef);
            DocRef.PutBoolean((int)PS.App.StringIDToTypeID("preserveTransparency"), true);

            saveState.PutObject((int)PS.App.StringIDToTypeID("with"),
            (int)PS.App.StringIDToTypeID("calculation"), DocRef);

            try
            {
                PS.App.ExecuteAction((int)PS.App.StringIDToTypeID("applyImageEvent"), saveState, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // A COMException from Photoshop comes back to callers as false instead of being
                // thrown.
                return false;
            }
        }
    }
}
