/*
 * Builds Photoshop action references and runs a delete action through the wrapper's application
 * object, so a COM failure comes back as false instead of an exception.
 */
namespace UILibrary
{
	public partial class PhotoshopCustomFunctions
	{
        public static bool DeleteLayerMask()
        {
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();

            // Targets the channel enumerated as "mask", so the delete acts on the mask channel
            // rather than on a layer.
            actionReference.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("mask"));
            // The reference goes under the "null" key, the slot ExecuteAction reads as the
            // action's target.
            actionDescriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), actionReference);

            try
            {
                // No dialogs are shown, so the action runs without waiting for input.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("delete"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }

        public static object GetLayerReference()
        {
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();

            // Ordinal "targetEnum" selects the currently targeted layer rather than a layer fixed
            // by name or index.
            actionReference.putEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            return actionReference;
        }
    }
}
