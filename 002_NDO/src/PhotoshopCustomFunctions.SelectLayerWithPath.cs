/*
 * Selects a Photoshop layer by name through Action Manager descriptors, then runs a second select
 * that targets a path on the layer that is now current. Both selects run with dialogs suppressed,
 * and a COMException from either is returned as false instead of being thrown.
 */
using UILibrary;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// The path argument goes through StringIDToTypeID, so it must be a string ID rather than a
        /// display name.
        /// </summary>
        public static bool SelectLayer(string layer, bool makeVisible, string path)
        {
            dynamic idslct = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic layerRef = UILibrary.EvvezoPSWrapper.GetActionReference();
            layerRef.PutName((int)App.StringIDToTypeID("layer"), layer);
            idslct.PutReference((int)App.StringIDToTypeID("null"), layerRef);
            idslct.PutBoolean((int)App.StringIDToTypeID("makeVisible"), makeVisible);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("select"), idslct, (int)EPsDialogModes.psDisplayNoDialogs);

                dynamic batchDesc = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
                dynamic batchRef = UILibrary.EvvezoPSWrapper.GetActionReference();
                batchRef.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID(path));
                // The reference pairs the path with the target layer, so this select relies on the
                // earlier select having made the named layer current.
                batchRef.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));

                batchDesc.PutReference((int)App.StringIDToTypeID("null"), batchRef);

                App.ExecuteAction((int)App.StringIDToTypeID("select"), batchDesc, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException excep)
            {
                // If only the second select fails, the layer selection from the first one stays in
                // place.
                return false;
            }

            return true;
        }
    }
}
