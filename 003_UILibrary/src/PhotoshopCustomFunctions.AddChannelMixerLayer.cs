/*
 * Creates a channel mixer adjustment layer in Photoshop by building a nested action descriptor and
 * running a "make" action with dialogs suppressed, then returns the active layer. The nesting runs
 * inward to outward: per-channel descriptors hold percentages, desc4 gathers them as the channel
 * mixer settings, desc3 adds the layer name and type, and desc2 carries the class reference plus
 * the "using" payload.
 */
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static object AddChannelMixerLayer(string name, double red, double green, double blue, double constant)
        {
            dynamic desc2 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            // The reference names a class rather than an existing layer, so the action creates a
            // new adjustment layer instead of editing one.
            reference.PutClass(EvvezoPSWrapper.App.StringIDToTypeID("adjustmentLayer"));
            desc2.PutReference(EvvezoPSWrapper.App.StringIDToTypeID("null"), reference);
            dynamic desc3 = EvvezoPSWrapper.GetActionDescriptor();
            desc3.PutString(EvvezoPSWrapper.App.StringIDToTypeID("name"), name);
            dynamic desc4 = EvvezoPSWrapper.GetActionDescriptor();
            // The custom preset kind ties the layer to the explicit percentages below rather than
            // to a built-in preset.
            desc4.PutEnumerated(EvvezoPSWrapper.App.StringIDToTypeID("presetKind"), EvvezoPSWrapper.App.StringIDToTypeID("presetKindType"), EvvezoPSWrapper.App.StringIDToTypeID("presetKindCustom"));
            dynamic desc5 = EvvezoPSWrapper.GetActionDescriptor();
            desc5.PutUnitDouble(EvvezoPSWrapper.App.StringIDToTypeID("red"), EvvezoPSWrapper.App.StringIDToTypeID("percentUnit"), red);
            desc4.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("red"), EvvezoPSWrapper.App.StringIDToTypeID("channelMatrix"), desc5);
            dynamic desc6 = EvvezoPSWrapper.GetActionDescriptor();
            // Green and blue use four-character IDs where red uses string IDs; both resolve to
            // type IDs through the application.
            desc6.PutUnitDouble(EvvezoPSWrapper.App.CharIDToTypeID("Grn "), EvvezoPSWrapper.App.CharIDToTypeID("#Prc"), green);
            desc4.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("green"), EvvezoPSWrapper.App.StringIDToTypeID("channelMatrix"), desc6);
            dynamic desc7 = EvvezoPSWrapper.GetActionDescriptor();
            desc7.PutUnitDouble(EvvezoPSWrapper.App.CharIDToTypeID("Bl  "), EvvezoPSWrapper.App.CharIDToTypeID("#Prc"), blue);
            // The constant is added only to the blue channel's matrix descriptor.
            desc7.PutUnitDouble(EvvezoPSWrapper.App.StringIDToTypeID("constant"), EvvezoPSWrapper.App.StringIDToTypeID("percentUnit"), constant);
            desc4.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("blue"), EvvezoPSWrapper.App.StringIDToTypeID("channelMatrix"), desc7);
            desc3.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("type"), EvvezoPSWrapper.App.StringIDToTypeID("channelMixer"), desc4);
            desc2.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("using"), EvvezoPSWrapper.App.StringIDToTypeID("adjustmentLayer"), desc3);
            // A COMException from the action is swallowed, so a failed make does not reach the
            // caller.
            try
            {
                EvvezoPSWrapper.App.ExecuteAction(EvvezoPSWrapper.App.StringIDToTypeID("make"), desc2, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException)
            {
            }
            // After a successful make this is the new layer; after a swallowed failure it is not.
            return EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
        }
    }
}
