/*
 * Removes the vector mask from the targeted Photoshop layer through the action manager, and
 * reports the outcome as a boolean instead of letting the COM error escape.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DeleteVectorMask()
        {
            dynamic deleteReq = EvvezoPSWrapper.GetActionDescriptor();
            dynamic desc = EvvezoPSWrapper.GetActionReference();

            // The reference is built from the vector-mask path first, then the target layer, so
            // that together they point at that layer's vector mask.
            desc.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("path"), (int)EvvezoPSWrapper.App.StringIDToTypeID("path"), (int)EvvezoPSWrapper.App.StringIDToTypeID("vectorMask"));
            desc.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            // The delete action reads its target from the "null" key.
            deleteReq.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), desc);

            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("delete"), deleteReq, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Any COM failure from the delete call is reported as false.
                return false;
            }
        }

    }
}
