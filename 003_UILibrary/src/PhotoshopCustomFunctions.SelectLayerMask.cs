/*
 * Selects the mask channel of the current layer in Photoshop by building an action reference and
 * descriptor, running the select action, and reporting success as a bool.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectLayerMask()
        {
            dynamic actionDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionRef = EvvezoPSWrapper.GetActionReference();
        
            // The reference targets the channel class by its enumerated mask value, so no channel
            // name is needed.
            actionRef.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("mask"));
            actionDesc.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), actionRef);
            actionDesc.PutBoolean((int)EvvezoPSWrapper.App.StringIDToTypeID("makeVisible"), false);

            try
            {
                // No dialogs are shown, so the action cannot wait for user input.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("select"), actionDesc, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // A COM failure is returned as false; other exception types still propagate.
                return false;
            }
        }
    }
}
