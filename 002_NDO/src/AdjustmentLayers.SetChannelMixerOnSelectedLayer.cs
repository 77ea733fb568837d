/*
 * Builds a nested action descriptor that sets a channel mixer on the targeted adjustment layer,
 * then runs it through the host application's scripting interface. The caller's flag and four
 * percentages fill a gray channel matrix inside a custom preset, and that preset becomes the value
 * of the set command.
 */
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Windows;
using UILibrary;

namespace NDO
{
    partial class AdjustmentLayers
    {

        public static bool SetChannelMixer(bool _monochromatic, double _red, double _green, double _blue, double _constant)
        {

            dynamic dscr = EvvezoPSWrapper.GetActionDescriptor();

            dynamic null_ = EvvezoPSWrapper.GetActionReference();
            // Picks the layer by ordinal target, meaning the currently targeted adjustment layer
            // rather than one named or indexed.
            null_.PutEnumerated((int)App.StringIDToTypeID("adjustmentLayer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            dscr.PutReference((int)App.StringIDToTypeID("null"), null_);

            dynamic presetKind = EvvezoPSWrapper.GetActionDescriptor();
            presetKind.PutEnumerated((int)App.StringIDToTypeID("presetKind"), (int)App.StringIDToTypeID("presetKindType"), (int)App.StringIDToTypeID("presetKindCustom"));
            presetKind.PutBoolean((int)App.StringIDToTypeID("monochromatic"), _monochromatic);

            dynamic matrix = EvvezoPSWrapper.GetActionDescriptor();
            matrix.PutUnitDouble((int)App.StringIDToTypeID("red"), (int)App.StringIDToTypeID("percentUnit"), _red);
            matrix.PutUnitDouble((int)App.StringIDToTypeID("green"), (int)App.StringIDToTypeID("percentUnit"), _green);
            // The blue key and percent unit use four-character IDs instead of string IDs, but both
            // still become type IDs like the other keys.
            matrix.PutUnitDouble((int)App.CharIDToTypeID("Bl  "), (int)App.CharIDToTypeID("#Prc"), _blue);
            matrix.PutUnitDouble((int)App.StringIDToTypeID("constant"), (int)App.StringIDToTypeID("percentUnit"), _constant);
            // Only the gray output channel receives a matrix here.
            presetKind.PutObject((int)App.StringIDToTypeID("gray"), (int)App.StringIDToTypeID("channelMatrix"), matrix);

            dscr.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("channelMixer"), presetKind);

            try
            {
                // Runs without any dialog, and any COM failure from this call is reported to the
                // caller as false instead of being thrown.
                App.ExecuteAction((int)App.StringIDToTypeID("set"), dscr, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

    }
}
