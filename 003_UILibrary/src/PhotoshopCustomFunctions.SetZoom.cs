/*
 * Builds a Photoshop action descriptor that references an enumerated value chosen by the caller's
 * ID, then executes it without dialogs and reports success as a bool.
 */
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.InteropServices;
using System.Security;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SetZoom(string zoomStringID)
        {
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actRef = EvvezoPSWrapper.GetActionReference();

            int mnID = (int)EvvezoPSWrapper.App.CharIDToTypeID("Mn  ");
            int mnItID = (int)EvvezoPSWrapper.App.CharIDToTypeID("MnIt");
            // The caller's four-character code is converted like the fixed codes and becomes the
            // enumerated value in the reference.
            int zoomID = (int)EvvezoPSWrapper.App.CharIDToTypeID(zoomStringID);

            actRef.PutEnumerated(mnID, mnItID, zoomID);

            int nullID = (int)EvvezoPSWrapper.App.CharIDToTypeID("null");
            desc.PutReference(nullID, actRef);

            // Only COM failures from the last lookup or ExecuteAction return false; the earlier
            // conversions sit outside this try and propagate.
            try
            {
                int sID = (int)EvvezoPSWrapper.App.CharIDToTypeID("slct");
                EvvezoPSWrapper.App.ExecuteAction(sID, desc, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
