/*
 * Both methods build Photoshop action descriptors through the wrapper and run an action by its
 * string ID with dialogs suppressed. Each returns true on success and turns a COMException into
 * false. ClearLayerStyle names the currently targeted layer explicitly, while PasteLayerStyle
 * sends an empty descriptor.
 */
using UILibrary;
using System.Runtime.InteropServices;

namespace NDO
{
    /// <summary>
    /// Contains functions that are not part of the PS Core Wrapper
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {
        public static bool ClearLayerStyle()
        {
            dynamic actionDesc = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionRef = UILibrary.EvvezoPSWrapper.GetActionReference();
            // Refers to the currently targeted layer, not to a layer by name or index.
            actionRef.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            // The target reference goes under the "null" key of the descriptor.
            actionDesc.PutReference((int)App.StringIDToTypeID("null"), actionRef);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("disableLayerStyle"), actionDesc, (int)EPsDialogModes.psDisplayNoDialogs); // do silent
                return true;
            }
            catch (COMException exc)
            {
                // Only COMException is caught here; any other exception type still propagates to
                // the caller.
                return false;
            }
        }
        public static bool PasteLayerStyle()
        {
            object actionDesc = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            try
            {
                // No target reference is added, so the descriptor goes to the action empty.
                App.ExecuteAction((int)App.StringIDToTypeID("pasteEffects"), actionDesc, (int)EPsDialogModes.psDisplayNoDialogs); // do silent
                return true;
            }
            catch (COMException exc)
            {
                return false;
            }
        }
    }
}
