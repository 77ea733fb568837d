/*
 * Adds a layer mask by building a Photoshop action descriptor for a "make" action and running it
 * through the wrapper's application object. Success is reported as a bool instead of an exception.
 */
using System.Windows;
using System.Windows.Controls;

using System.Xml.Serialization;
using System.Windows.Threading;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool AddLayerMask()
        {
            dynamic desc1 = EvvezoPSWrapper.GetActionDescriptor();
            desc1.PutClass((int)EvvezoPSWrapper.App.StringIDToTypeID("new"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"));
            dynamic ref1 = EvvezoPSWrapper.GetActionReference();
            // The reference names the mask channel and is stored under "at", so the new channel is
            // made as the mask.
            ref1.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("mask"));
            desc1.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("at"), ref1);
            desc1.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("using"), (int)EvvezoPSWrapper.App.StringIDToTypeID("userMaskEnabled"), (int)EvvezoPSWrapper.App.StringIDToTypeID("revealAll"));
            // Only the execute call is guarded, so COM errors while building the descriptor reach
            // the caller.
            try
            {
                // No dialogs are shown, and only a COMException becomes false.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("make"), desc1, (int)EPsDialogModes.psDisplayNoDialogs);
                
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }
    }
}
