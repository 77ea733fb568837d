/*
 * Builds a Photoshop fill descriptor from contents, opacity and blend mode, then runs the fill
 * with no dialogs and reports success as a boolean.
 */
using System.Windows;
using UILibrary;
using System.Runtime.InteropServices;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool Fill(string use, double opacity, string mode)
        {
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            // The use and mode values must be Photoshop string IDs, because each is converted with
            // StringIDToTypeID.
            desc.PutEnumerated((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("fillContents"), (int)App.StringIDToTypeID(use));
            // Opacity is a percentage.
            desc.PutUnitDouble((int)App.StringIDToTypeID("opacity"), (int)App.StringIDToTypeID("percentUnit"), opacity);
            desc.PutEnumerated((int)App.StringIDToTypeID("mode"), (int)App.StringIDToTypeID("blendMode"), (int)App.StringIDToTypeID(mode));

            //Invoking Photoshop's native Fill function
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("fill"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // Only COM errors from running the fill return false; errors while building the
                // descriptor propagate.
                return false;
            }
        }

    }

}
