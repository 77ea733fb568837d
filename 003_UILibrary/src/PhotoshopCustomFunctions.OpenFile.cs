/*
 * Opens a file in Photoshop by running its "open" action on a descriptor holding the path, with
 * dialogs suppressed, and reports success as a bool.
 */
using System;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool OpenFile(string _path)
        {
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            actionDescriptor.PutPath((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), (string)_path);
            try
            {
                // No dialogs are shown, so the call does not wait on user input.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("open"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (Exception e)
            {
                // Any exception from the action yields false, and its details are discarded.
                return false;
            }
        }
    }
}
