/*
 * Recolors the targeted content layer in Photoshop to the given RGB value. It builds a nested
 * action descriptor for the "set" command and runs it with no dialogs.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SetSolidColor(double red, double green, double blue)
        {


            dynamic desc33 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref3 = EvvezoPSWrapper.GetActionReference();
            // The ordinal/targetEnum pair points the reference at the active content layer, not at
            // one named by index or ID.
            ref3.PutEnumerated(
                (int)App.StringIDToTypeID("contentLayer"),
                (int)App.StringIDToTypeID("ordinal"),
                (int)App.StringIDToTypeID("targetEnum"));
            desc33.PutReference((int)App.StringIDToTypeID("null"),ref3);
            dynamic desc34 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic desc35 = EvvezoPSWrapper.GetActionDescriptor();
            desc35.PutDouble((int)App.StringIDToTypeID("red"), red);
            desc35.PutDouble((int)App.CharIDToTypeID("Grn "), green);
            desc35.PutDouble((int)App.CharIDToTypeID("Bl  "), blue);
            // The RGB descriptor nests inside the "color" key, which goes under "to" as a
            // solidColorLayer object.
            desc34.PutObject((int)App.StringIDToTypeID("color"), (int)App.StringIDToTypeID("RGBColor"), desc35);
            desc33.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("solidColorLayer"), desc34);
            try
            {
                // A COMException from this call is reported as false; any other exception still
                // propagates to the caller.
                App.ExecuteAction((int)App.StringIDToTypeID("set"), desc33, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }
    }
}
