/*
 * Groups the currently selected Photoshop layers into a new layer group with a given name, opacity
 * and blend mode. It builds an Action Manager "make" request for a layerSection, runs it without
 * dialogs, and returns whichever layer is active afterwards.
 */
using UILibrary;
using System.Linq;
using System.Runtime.InteropServices;


namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static object GroupSelected(string name, double opacity, string mode)
        {
            dynamic descriptor1 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = UILibrary.EvvezoPSWrapper.GetActionReference();
            reference.PutClass((int)App.StringIDToTypeID("layerSection"));
            descriptor1.PutReference((int)App.StringIDToTypeID("null"), reference);
            dynamic ActionReference = UILibrary.EvvezoPSWrapper.GetActionReference();
            // The ordinal targetEnum reference points at the current layer selection, so every
            // selected layer is moved into the new group.
            ActionReference.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            descriptor1.PutReference((int)App.StringIDToTypeID("from"), ActionReference);
            dynamic ActionDescriptor = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            ActionDescriptor.PutString((int)App.StringIDToTypeID("name"), name);
            // Opacity is in percent units, so 50 gives half opacity, not 0.5.
            ActionDescriptor.PutUnitDouble((int)App.StringIDToTypeID("opacity"), (int)App.StringIDToTypeID("percentUnit"), opacity);
            // The mode must be a blend-mode string ID such as "multiply", since it is converted
            // through StringIDToTypeID.
            ActionDescriptor.PutEnumerated((int)App.StringIDToTypeID("mode"), (int)App.StringIDToTypeID("blendMode"), (int)App.StringIDToTypeID(mode));
            descriptor1.PutObject((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("layerSection"), ActionDescriptor);
            // A COMException is swallowed, so a failed make leaves no new group and the method
            // still returns the previously active layer.
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("make"), descriptor1, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException)
            {
            }
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
