/*
 * Hides the effects of the currently targeted Photoshop layer by running the "hide" action and
 * reports success as a boolean.
 */
namespace NDO
{
    using System.Runtime.InteropServices;
    using UILibrary;

    public partial class PhotoshopCustomFunctions
    {
        public static bool HideLayerStyle()
        {
            var ActionDesciptor = EvvezoPSWrapper.GetActionDescriptor();
            var ActionList = EvvezoPSWrapper.GetActionList();
            var ActionRef = EvvezoPSWrapper.GetActionReference();
            // The layerEffects class is put before the target-layer reference, so the action
            // addresses that layer's effects rather than the layer itself.
            ActionRef.PutClass((int)App.StringIDToTypeID("layerEffects"));
            ActionRef.PutEnumerated((int)App.StringIDToTypeID("layer"),
            (int)App.StringIDToTypeID("ordinal"),
            (int)App.StringIDToTypeID("targetEnum"));
            ActionList.PutReference(ActionRef);
            ActionDesciptor.PutList((int)App.StringIDToTypeID("null"), ActionList);

           
            try
            {
                // No dialogs are shown, and any COMException from Photoshop becomes false instead
                // of propagating.
                App.ExecuteAction((int)App.StringIDToTypeID("hide"), ActionDesciptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            } catch (COMException e)
            {
                return false;
            }
        }
    }
}
