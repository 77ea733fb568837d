using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Load Transparency
        /// </summary>
        /// <returns>true if success</returns>
        public static bool LoadTransparency()
        {
            // The "null" key names the selection being set and the "to" key names the transparency
            // channel it is set from.
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            // Get action reference
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            // select channel > selection
            actionReference.PutProperty((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("selection"));
            // put reference on action descriptor > null
            actionDescriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), actionReference);
            // Get action reference
            actionReference = EvvezoPSWrapper.GetActionReference();
            // select channel > transparencyEnum, put reference > to
            actionReference.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("transparencyEnum"));
            actionDescriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("to"), actionReference);

            // Only the execution is guarded, so a COM failure while building the descriptor still
            // propagates to the caller.
            try
            {
                // Execute action on descriptor
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("set"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // Only a COMException is reported as false; any other exception reaches the
                // caller.
                return false;
            }
        }
    }
}
