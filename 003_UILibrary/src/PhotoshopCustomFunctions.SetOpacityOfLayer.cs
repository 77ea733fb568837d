/*
 * Sets a named layer's opacity in Photoshop by building an action descriptor for a set action and
 * running it with dialogs suppressed, reporting success as a bool.
 */
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool SetOpacityOfLayer(double opacity, string layer)
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            reference.PutName((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), layer);
            // The null key holds the action's target, here the layer reference by name.
            descriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), reference);

            dynamic blendSettings = EvvezoPSWrapper.GetActionDescriptor();
            // The value is read in percent units, so pass 50 for half opacity, not 0.5.
            blendSettings.PutUnitDouble((int)EvvezoPSWrapper.App.StringIDToTypeID("opacity"), (int)EvvezoPSWrapper.App.StringIDToTypeID("percentUnit"), opacity);
            descriptor.PutObject((int)EvvezoPSWrapper.App.StringIDToTypeID("to"), (int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), blendSettings);

            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("set"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs); // DialogModes.DisplayNoDialogs
                return true;
            }
            catch (COMException)
            {
                // Only COM failures become false; other exceptions still propagate to the caller.
                return false;
            }
        }
    }
}
