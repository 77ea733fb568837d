/*
 * Builds nested action descriptors for a named threshold adjustment layer, runs the "make" action
 * with them without dialogs, then returns the document's active layer.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{
    partial class AdjustmentLayers
    {
        // Various contructors for different AdjustmentLayers
        public static dynamic MakeThreshold(string _name, int _level)
        {

            // The "null" key holds a reference to the adjustmentLayer class, naming what to
            // create.
            dynamic adjustmentLayer1 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic thresh = EvvezoPSWrapper.GetActionReference();
            thresh.PutClass((int)App.StringIDToTypeID("adjustmentLayer"));

            adjustmentLayer1.PutReference((int)App.StringIDToTypeID("null"), thresh);
            dynamic norm = EvvezoPSWrapper.GetActionDescriptor();
            norm.PutString((int)App.StringIDToTypeID("name"), _name);

            // The level sits in a thresholdClassEvent object under "type", inside the layer
            // descriptor under "using".
            dynamic thresholdMap = EvvezoPSWrapper.GetActionDescriptor();
            thresholdMap.PutInteger((int)App.StringIDToTypeID("level"), _level);
            norm.PutObject((int)App.StringIDToTypeID("type"), (int)App.StringIDToTypeID("thresholdClassEvent"), thresholdMap);
            adjustmentLayer1.PutObject((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("adjustmentLayer"), norm);

            // Runs only after every descriptor is filled in.
            App.ExecuteAction((int)App.StringIDToTypeID("make"), adjustmentLayer1, (int)EPsDialogModes.psDisplayNoDialogs);
            // The make action succeeded, so this is the new threshold layer.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
