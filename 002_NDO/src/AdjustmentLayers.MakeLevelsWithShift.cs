/*
 * Creates a new Levels adjustment layer with the given name by running the host application's
 * "make" action, then returns the active layer. Descriptors are built inside out: the composite
 * channel's input range goes into the levels settings, those into the layer settings, and those
 * into the make descriptor, which is executed last.
 */
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{
    internal partial class AdjustmentLayers
    {
        /// <summary>
        /// _shift becomes the lower input point; with 30 the input list is [30, 255]. The value is
        /// passed through without a range check here.
        /// </summary>
        public static object MakeLevels(string _name, int _shift)
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            // Targeting the adjustmentLayer class makes the action create a new layer rather than
            // change an existing one.
            reference.PutClass((int)App.StringIDToTypeID("adjustmentLayer"));
            descriptor.PutReference((int)App.StringIDToTypeID("null"), reference);

            dynamic descriptor2 = EvvezoPSWrapper.GetActionDescriptor();
            descriptor2.PutString((int)App.StringIDToTypeID("name"), _name);

            dynamic levelsDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic list = EvvezoPSWrapper.GetActionList();
            dynamic descriptor3 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference3 = EvvezoPSWrapper.GetActionReference();
            reference3.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("composite"));
            descriptor3.PutReference((int)App.StringIDToTypeID("channel"), reference3);

            dynamic list2 = EvvezoPSWrapper.GetActionList();
            list2.PutInteger(_shift);
            list2.PutInteger(255);
            descriptor3.PutList((int)App.StringIDToTypeID("input"), list2);
            // The list holds a single entry, so only the composite channel is adjusted.
            list.PutObject((int)App.StringIDToTypeID("levelsAdjustment"), descriptor3);
            levelsDescriptor.PutList((int)App.StringIDToTypeID("adjustment"), list);
            descriptor2.PutObject((int)App.StringIDToTypeID("type"), (int)App.StringIDToTypeID("levels"), levelsDescriptor);
            descriptor.PutObject((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("adjustmentLayer"), descriptor2);
            // psDisplayNoDialogs runs the action without showing its dialog.
            App.ExecuteAction((int)App.StringIDToTypeID("make"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
            // If the make action throws a COMException it is passed on to the caller, so this only
            // returns the layer made active by a successful make action.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
