/*
 * Deletes Photoshop's work path through the action-descriptor interface, reporting through the
 * return value whether the delete action ran without a COM error.
 */
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DeleteWorkPath()
        {
            dynamic action_d = EvvezoPSWrapper.GetActionDescriptor();
            dynamic action_ref = EvvezoPSWrapper.GetActionReference();

            action_ref.PutProperty((int)EvvezoPSWrapper.App.StringIDToTypeID("path"), (int)EvvezoPSWrapper.App.StringIDToTypeID("workPath"));
            // The reference goes under the "null" key, which serves as the target of the delete
            // action.
            action_d.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), action_ref);

            try
            {
                // Runs without dialogs; a COMException here yields false, while other exception
                // types still propagate.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("delete"), action_d, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
