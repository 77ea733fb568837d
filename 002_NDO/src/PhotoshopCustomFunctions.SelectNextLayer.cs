/*
 * Selects and looks up layers by building action descriptors and references and sending them to
 * the host application. Both methods turn a COMException into false, so callers get a yes/no
 * answer instead of an exception.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using UILibrary;
using System.Security.Principal;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SelectNextLayer(string which)
        {
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref1 = EvvezoPSWrapper.GetActionReference();

            // The reference picks a layer by ordinal position, and which is passed through
            // CharIDToTypeID, so callers must give a four-character ID that the host accepts as an
            // ordinal.
            ref1.PutEnumerated((int)App.CharIDToTypeID("Lyr "), (int)App.CharIDToTypeID("Ordn"), (int)App.CharIDToTypeID(which));

            desc.PutReference((int)App.CharIDToTypeID("null"), ref1);

            desc.PutBoolean((int)App.CharIDToTypeID("MkVs"), false);

            try
            {
                // No dialogs are shown, so the selection runs without prompting the user.
                App.ExecuteAction((int)App.CharIDToTypeID("slct"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException) //no more layers
            {
                return false;
            }
        }

        public static bool LayerExists(string name)
        {
            dynamic ref1 = EvvezoPSWrapper.GetActionReference();
            ref1.PutName((int)App.StringIDToTypeID("layer"), name);

            try
            {
                // Reading the name makes the lookup run, and a name that matches no layer makes
                // the call throw.
                name = App.ExecuteActionGet(ref1).GetString((int)App.StringIDToTypeID("name"));
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

    }
}
