/*
 * Sets the channel mixer of an adjustment layer picked by name by nesting descriptors. The four
 * channel values go into a gray channelMatrix object, which goes into a channelMixer object, which
 * goes with the layer reference into one set action run without dialogs. The outcome comes back as
 * a bool.
 */
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{
    partial class AdjustmentLayers
    {
        public static bool SetChannelMixer(string _name, bool _monochromatic, double _red, double _green, double _blue, double _constant)
        {
            dynamic layer_desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref_c = EvvezoPSWrapper.GetActionReference();

            // The layer is addressed by its name rather than by index or ID, and this reference
            // becomes the null target of the set action.
            ref_c.PutName((int)App.StringIDToTypeID("adjustmentLayer"), _name);

            layer_desc.PutReference((int)App.StringIDToTypeID("null"), ref_c);

            dynamic col_desc = EvvezoPSWrapper.GetActionDescriptor();

            // The custom preset kind goes together with the explicit values written below.
            col_desc.PutEnumerated((int)App.StringIDToTypeID("presetKind"),
                (int)App.StringIDToTypeID("presetKindType"), (int)App.StringIDToTypeID("presetKindCustom"));

            col_desc.PutBoolean((int)App.StringIDToTypeID("monochromatic"), _monochromatic);

            dynamic channel_desc = EvvezoPSWrapper.GetActionDescriptor();

            channel_desc.PutUnitDouble((int)App.StringIDToTypeID("red"), (int)App.StringIDToTypeID("percentUnit"), _red);

            channel_desc.PutUnitDouble((int)App.StringIDToTypeID("green"), (int)App.StringIDToTypeID("percentUnit"), _green);

            channel_desc.PutUnitDouble((int)App.CharIDToTypeID("Bl  "), (int)App.CharIDToTypeID("#Prc"), _blue);

            channel_desc.PutUnitDouble((int)App.StringIDToTypeID("constant"), (int)App.StringIDToTypeID("percentUnit"), _constant);

            // Only the gray channel matrix is filled here, and no other output channel is set.
            col_desc.PutObject((int)App.StringIDToTypeID("gray"), (int)App.StringIDToTypeID("channelMatrix"), channel_desc);

            layer_desc.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("channelMixer"), col_desc);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("set"), layer_desc, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

    }

}
