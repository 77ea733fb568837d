/*
 * Builds a set of nested action descriptors that change the settings of a channel mixer adjustment
 * layer, then runs them as one "set" command. The target is found by layer name within a document
 * chosen by name. The mixer descriptor carries a custom preset kind, the monochromatic flag and a
 * channel matrix of red, green, blue and constant percentages.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Runtime.CompilerServices;
using Microsoft.Win32;
using System.Windows.Threading;
using Microsoft.CSharp.RuntimeBinder;
using UILibrary;

namespace NDO {
    internal partial class AdjustmentLayers {
        /// <summary>
        /// The four percentages are passed through without range checks. The result is true if the
        /// command ran and false if it raised a COMException; other exceptions propagate to the
        /// caller.
        /// </summary>
        public static bool SetChannelMixer(string _name, string _document, bool _monochromatic, double _red, double _green, double _blue, double _constant) {
            dynamic sN = EvvezoPSWrapper.GetActionDescriptor();
            dynamic aN = EvvezoPSWrapper.GetActionReference();

            // Reference the adjustment layer in the document.
            aN.PutName((int)App.StringIDToTypeID("adjustmentLayer"), _name);
            // The layer name and the document name go into one reference, so both must match for
            // the command to find its target.
            aN.PutName((int)App.StringIDToTypeID("document"), _document);
            sN.PutReference((int)App.StringIDToTypeID("null"), aN);

            // compute presetKind
            dynamic sP = EvvezoPSWrapper.GetActionDescriptor();

            sP.PutEnumerated((int)App.StringIDToTypeID("presetKind"), (int)App.StringIDToTypeID("presetKindType"), (int)App.StringIDToTypeID("presetKindCustom"));
            sP.PutBoolean((int)App.StringIDToTypeID("monochromatic"), _monochromatic);

            // Put the channel values
            dynamic sW = EvvezoPSWrapper.GetActionDescriptor();

            // red
            sW.PutUnitDouble((int)App.StringIDToTypeID("red"), (int)App.StringIDToTypeID("percentUnit"), _red);

            // green
            sW.PutUnitDouble((int)App.StringIDToTypeID("green"), (int)App.StringIDToTypeID("percentUnit"), _green);

            // blue
            sW.PutUnitDouble((int)App.CharIDToTypeID("Bl  "), (int)App.CharIDToTypeID("#Prc"), _blue);

            // constant
            sW.PutUnitDouble((int)App.StringIDToTypeID("constant"), (int)App.StringIDToTypeID("percentUnit"), _constant);

            // the channel matrix
            sP.PutObject((int)App.StringIDToTypeID("gray"), (int)App.StringIDToTypeID("channelMatrix"), sW);

            // the channel mixer itself. 
            sN.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("channelMixer"), sP);

            // finally, execute the command.
            try {
                // No dialogs are shown, so the command runs without user input.
                App.ExecuteAction((int)App.StringIDToTypeID("set"), sN, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            } catch (System.Runtime.InteropServices.COMException) {
                return false;
            }
        }
    }
}
