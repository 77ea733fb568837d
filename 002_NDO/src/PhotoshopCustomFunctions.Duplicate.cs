/*
 * Fills an action descriptor that targets the current layer with a name and version, runs the
 * duplicate action without dialogs, and returns whichever layer is active afterwards.
 */
namespace NDO
{
    using UILibrary;

    public partial class PhotoshopCustomFunctions
    {
        public static dynamic Duplicate(string name, int version)
        {
            dynamic desc1 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref1 = EvvezoPSWrapper.GetActionReference();
            // The ordinal target reference selects the currently targeted layer.
            ref1.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            desc1.PutReference((int)App.StringIDToTypeID("null"), ref1);
            desc1.PutString((int)App.StringIDToTypeID("name"), name);
            desc1.PutInteger((int)App.StringIDToTypeID("version"), version);

            // A COM error from the action is caught, so a layer is still returned.
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("duplicate"), desc1, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
            }

            // After a caught error this may be the original layer, not a copy.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
