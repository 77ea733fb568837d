/*
 * Runs Photoshop's Apply Image action with the document's merged RGB composite as the source, and
 * reports through a bool instead of letting COM errors escape.
 */
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool ApplyMerged()
        {
            dynamic applyArgsDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic mergeDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic mergeReference = EvvezoPSWrapper.GetActionReference();

            // The source reference chains two parts, the RGB channel and then the merged layer
            // ordinal, so the composite image is used rather than a single layer.
            mergeReference.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("RGB"));
            mergeReference.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("merged"));

            mergeDescriptor.PutReference((int)App.StringIDToTypeID("to"), mergeReference);
            // Keeps the target layer's transparent pixels transparent.
            mergeDescriptor.PutBoolean((int)App.StringIDToTypeID("preserveTransparency"), true);
            applyArgsDescriptor.PutObject((int)App.StringIDToTypeID("with"), (int)App.StringIDToTypeID("calculation"), mergeDescriptor);

            try
            {
                // No dialogs appear, so the action runs with only these settings.
                App.ExecuteAction((int)App.StringIDToTypeID("applyImageEvent"), applyArgsDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
            }

            // A COMException from the action ends here; other exception types still propagate.
            return false;
        }
    }
}
