/*
 * Selects every layer in the active Photoshop document by running the "selectAllLayers" action
 * with a descriptor that targets the current layer, returning whether it ran.
 */
using UILibrary;
namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectAllLayers()
        {
            dynamic desc33 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref32 = UILibrary.EvvezoPSWrapper.GetActionReference();

            // The reference points at the target layer by ordinal.
            ref32.putEnumerated((int)App.CharIDToTypeID("Lyr "), (int)App.CharIDToTypeID("Ordn"), (int)App.CharIDToTypeID("Trgt"));
            desc33.putReference((int)App.CharIDToTypeID("null"), ref32);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("selectAllLayers"), desc33, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Only a COMException from the action becomes false; setup calls above the try
                // still throw.
                return false;
            }
        }
    }
}
