using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {

        /// <summary>
        /// Custom select layer function to fix the issue with layer selection.
        /// instead of selecting the layer if it is below or above current zoom
        /// layer level it reveals it also.
        /// </summary>
        public static bool SelectLayer(string layer, bool makeVisible)
        {
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            // make reference
            reference.PutName((int)App.StringIDToTypeID("layer"), layer);

            // target 
            desc.PutReference((int)App.StringIDToTypeID("null"), reference);

            // Set visibility flag.
            desc.PutBoolean((int)App.StringIDToTypeID("makeVisible"), makeVisible);

            // select underlying layer in layers panel
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("select"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
                // True only means the editor raised no error while running the select action.
                return true;
            }
            catch (COMException)
            {
                // Only a COMException, meaning the editor refused the select, becomes false here;
                // any other exception still reaches the caller.
                return false;
            }
        }
    }
}
