/*
 * Creates a channel mixer adjustment layer by building a nested action descriptor (a target class
 * reference, the layer name, and a channelMixer type holding one channelMatrix object per
 * channel), then running the make action on it and returning the active layer.
 */
using UILibrary;
namespace NDO
{
    partial class AdjustmentLayers
    {
        public static dynamic MakeChannelMixer(string _name,double _red,double _green,double _blue)
        {
            var d = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            var r = UILibrary.EvvezoPSWrapper.GetActionReference();

            // The reference names only a class, not an existing layer, so make creates a new
            // adjustmentLayer.
            r.PutClass(App.StringIDToTypeID("adjustmentLayer"));
            d.PutReference(App.StringIDToTypeID("null"), r);

            var a = UILibrary.EvvezoPSWrapper.GetActionDescriptor();

            a.PutString(App.StringIDToTypeID("name"), _name);

            var c = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            c.PutEnumerated(App.StringIDToTypeID("presetKind"), App.StringIDToTypeID("presetKindType"), App.StringIDToTypeID("presetKindDefault"));
            var m1 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            m1.PutUnitDouble(App.StringIDToTypeID("red"), App.StringIDToTypeID("percentUnit"), _red);
            c.PutObject(App.StringIDToTypeID("red"), App.StringIDToTypeID("channelMatrix"), m1);
            // Each channel gets a fresh descriptor, so the green value is not added to the object
            // already attached under red.
            m1 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            m1.PutUnitDouble(App.CharIDToTypeID("Grn "), App.CharIDToTypeID("#Prc"), _green);
            c.PutObject(App.StringIDToTypeID("green"), App.StringIDToTypeID("channelMatrix"), m1);
            m1 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            m1.PutUnitDouble(App.CharIDToTypeID("Bl  "), App.CharIDToTypeID("#Prc"), _blue);
            c.PutObject(App.StringIDToTypeID("blue"), App.StringIDToTypeID("channelMatrix"), m1);
            a.PutObject(App.StringIDToTypeID("type"), App.StringIDToTypeID("channelMixer"), c);
            
            d.PutObject(App.StringIDToTypeID("using"), App.StringIDToTypeID("adjustmentLayer"), a);
            // Runs with no dialogs, so the name and three percentages above are applied as given,
            // with no prompt to the user.
            App.ExecuteAction(App.StringIDToTypeID("make"), d, (int)EPsDialogModes.psDisplayNoDialogs);

            // The newly made layer is now the active layer.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
