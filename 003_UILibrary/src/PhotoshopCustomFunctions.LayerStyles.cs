/*
 * Two static helpers drive Photoshop's action system through EvvezoPSWrapper. One runs
 * "disableLayerStyle" on the currently targeted layer, and the other runs "pasteEffects". Both run
 * with dialogs suppressed and return true on success, turning a COMException from ExecuteAction
 * into false.
 */
using System.Windows;
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        #region LAYER STYLES
        public static bool ClearLayerStyle()
        {
            dynamic currentDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic newLayerReference = EvvezoPSWrapper.GetActionReference();
            // The reference picks the layer by ordinal "targetEnum", which is the currently
            // targeted layer rather than one named by index or ID.
            newLayerReference.PutEnumerated(
            (int)EvvezoPSWrapper.App.StringIDToTypeID("layer"),
            (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"),
            (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum")
            );

            // The reference is stored under the "null" key, which is where the action reads its
            // target.
            currentDescriptor.PutReference(
                    (int)EvvezoPSWrapper.App.StringIDToTypeID("null"),
                    newLayerReference
                    );

            try
            {
                EvvezoPSWrapper.App.ExecuteAction(
                                (int)EvvezoPSWrapper.App.StringIDToTypeID("disableLayerStyle"),
                                currentDescriptor,
                                (int)EPsDialogModes.psDisplayNoDialogs
                                );

                return true;
            }
            catch (COMException)
            {
                // Only COMException is caught, so exceptions while building the descriptor above
                // fall outside the try and still propagate.
                return false;
            }
        }

        public static bool PasteLayerStyle()
        {
            // Unlike ClearLayerStyle, no layer reference is put into this descriptor, so it is
            // passed empty.
            object currentDescriptor = EvvezoPSWrapper.GetActionDescriptor();

            try
            {
               
                EvvezoPSWrapper.App.ExecuteAction(
                                (int)EvvezoPSWrapper.App.StringIDToTypeID("pasteEffects"),
                                currentDescriptor,
                                (int)EPsDialogModes.psDisplayNoDialogs
                                );

                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        #endregion
    }
}
