/*
 * Adds the named Photoshop layer to the current selection by running a "select" action with the
 * addToSelectionContinuous modifier, and returns false instead of throwing when the COM call
 * fails.
 */
using UILibrary;
namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectContinuous(string layer)
        {
            try
            {
                dynamic actionDescriptor = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
                dynamic layerActionReference = UILibrary.EvvezoPSWrapper.GetActionReference();
                // The reference finds the layer by its name, so callers pass a layer name, not an
                // index or ID.
                layerActionReference.PutName((int)App.StringIDToTypeID("layer"), layer);

                actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), layerActionReference);

                int selectionModifier = (int)App.StringIDToTypeID("selectionModifier");
                int selectionModifierType = (int)App.StringIDToTypeID("selectionModifierType");
                actionDescriptor.PutEnumerated(
                    selectionModifier,
                    selectionModifierType,
                    (int)App.StringIDToTypeID("addToSelectionContinuous"));

                actionDescriptor.PutBoolean((int)App.StringIDToTypeID("makeVisible"), false);
                // Runs with psDisplayAllDialogs, so Photoshop may show its dialogs during the
                // action.
                App.ExecuteAction((int)App.StringIDToTypeID("select"), actionDescriptor, (int)EPsDialogModes.psDisplayAllDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Only COM exceptions become false; any other exception still propagates to the
                // caller.
                return false;
            }
        }

    }
}
