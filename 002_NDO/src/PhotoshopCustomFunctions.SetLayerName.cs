/*
 * Renames a layer by building one "set" action descriptor and running it, returning a bool instead
 * of throwing on COM errors.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SetLayerName(string _originalName, string _newName)
        {
            var setDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            var layerRef = EvvezoPSWrapper.GetActionReference();
            // The target layer is located by its current name, not by index or ID.
            layerRef.PutName((int)App.StringIDToTypeID("layer"), _originalName);
            setDescriptor.PutReference((int)App.StringIDToTypeID("null"), layerRef);

            var layerNameDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            layerNameDescriptor.PutString((int)App.StringIDToTypeID("name"), _newName);

            // The new properties go under "to" as a layer-class object, and only the name key is
            // supplied.
            setDescriptor.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("layer"), layerNameDescriptor);

            try
            {
                // No-dialog mode keeps the action from prompting the user.
                App.ExecuteAction((int)App.StringIDToTypeID("set"), setDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Only COM errors are turned into false, and any other exception still propagates.
                return false;
            }
        }
    }

}
