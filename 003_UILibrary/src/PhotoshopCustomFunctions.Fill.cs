/*
 * Runs Photoshop's fill command with a content source, percent opacity and blend mode, and returns
 * whether the command ran without a COM error.
 */
using System.Web;

using System.Runtime.InteropServices;

using System.Windows.Controls;
using System.Windows;
using System.Windows.Forms;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {

        public static bool Fill(string use, double opacity, string mode)
        {
            var desc = EvvezoPSWrapper.GetActionDescriptor();
            // The use and mode strings are converted to type IDs by StringIDToTypeID.
            desc.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("using"), (int)EvvezoPSWrapper.App.StringIDToTypeID("fillContents"), (int)EvvezoPSWrapper.App.StringIDToTypeID(use));

            desc.PutUnitDouble((int)EvvezoPSWrapper.App.StringIDToTypeID("opacity"), (int)EvvezoPSWrapper.App.StringIDToTypeID("percentUnit"), opacity);

            desc.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("mode"), (int)EvvezoPSWrapper.App.StringIDToTypeID("blendMode"), (int)EvvezoPSWrapper.App.StringIDToTypeID(mode));
            try
            {
                // Passing psDisplayNoDialogs runs the fill without showing Photoshop's fill
                // dialog.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("fill"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException e)
            {
                // A COMException raised by the fill is turned into a false result.
                return false;
            }
        }
    }
}
