/*
 * Selects a Photoshop menu item named by a caller-supplied char ID through an action descriptor,
 * reporting success as a bool.
 */
using UILibrary;
using System.Runtime.InteropServices;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {


        /// <summary>
        /// Sets zoom level to zoom string ID.
        /// </summary>
        public static bool SetZoom(string zoomStringID)
        {
            var d = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            var e = UILibrary.EvvezoPSWrapper.GetActionReference();

            // The reference points at a menu item whose enumerated value is the caller's char ID.
            e.PutEnumerated((int)App.CharIDToTypeID("Mn  "), (int)App.CharIDToTypeID("MnIt"), (int)App.CharIDToTypeID(zoomStringID));
            d.PutReference((int)App.CharIDToTypeID("null"), e);

            try
            {
                App.ExecuteAction((int)App.CharIDToTypeID("slct"), d, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // Only COMException becomes false; any other exception still propagates to the
                // caller.
                return false;
            }
        }

    }
}
