/*
 * Applies a channel mixer adjustment by building a nested action descriptor, running it through
 * the host application with dialogs suppressed, and reporting success as a boolean.
 */
using System.Windows;
using System.Windows.Controls;
using UILibrary;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using Microsoft;

namespace NDO
{
    partial class AdjustmentLayers
    {
        /// <summary>
        /// A COM error from the host yields false rather than an exception; _blue and _constant are
        /// sent as percent values for the gray output channel.
        /// </summary>
        public static bool ChannelMixer(bool _monochromatic, double _blue, double _constant)
        {
            dynamic descriptor3 = EvvezoPSWrapper.GetActionDescriptor();

            descriptor3.PutEnumerated((int)App.StringIDToTypeID("presetKind"), (int)App.StringIDToTypeID("presetKindType"), (int)App.StringIDToTypeID("presetKindCustom"));
            descriptor3.PutBoolean((int)App.StringIDToTypeID("monochromatic"), _monochromatic);
            // The inner descriptor holds the gray channel's mix weights and is attached to the
            // outer descriptor under the gray key below.
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            descriptor.PutUnitDouble((int)App.StringIDToTypeID("blue"), (int)App.StringIDToTypeID("percentUnit"), _blue);
            descriptor.PutUnitDouble((int)App.StringIDToTypeID("constant"), (int)App.StringIDToTypeID("percentUnit"), _constant);

            descriptor3.PutObject((int)App.StringIDToTypeID("gray"), (int)App.StringIDToTypeID("channelMatrix"), descriptor);


            try
            {
                // No-dialog mode runs the action without prompting the user, so a rejected action
                // surfaces as an exception.
                App.ExecuteAction((int)App.StringIDToTypeID("channelMixer"), descriptor3, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
