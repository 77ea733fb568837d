/*
 * Builds and runs a Photoshop "make" action that adds a Channel Mixer adjustment layer with a
 * custom preset, then returns the active layer. The descriptors nest: the action holds the
 * adjustmentLayer reference and a "using" object, which holds the name and a channelMixer "type"
 * object, which holds one channelMatrix per output channel.
 */
using UILibrary;


namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static object AddChannelMixerLayer(string name, double red, double green, double blue, double constant)
        {
            var action = EvvezoPSWrapper.GetActionDescriptor();

            var reference = EvvezoPSWrapper.GetActionReference();
            // Referencing a class rather than an existing layer makes the action create a new
            // adjustment layer.
            reference.PutClass((int)(App.StringIDToTypeID("adjustmentLayer")));
            action.PutReference((int)(App.StringIDToTypeID("null")), reference);

            var mixerInfo = EvvezoPSWrapper.GetActionDescriptor();
            mixerInfo.PutString((int)(App.StringIDToTypeID("name")), name);

            var preset = EvvezoPSWrapper.GetActionDescriptor();
            preset.PutEnumerated((int)(App.StringIDToTypeID("presetKind")), (int)(App.StringIDToTypeID("presetKindType")), (int)(App.StringIDToTypeID("presetKindCustom")));

            var rRed = EvvezoPSWrapper.GetActionDescriptor();
            // Each output channel gets its own descriptor; the percentage passed in is stored
            // unchanged.
            rRed.PutUnitDouble((int)(App.StringIDToTypeID("red")), (int)(App.StringIDToTypeID("percentUnit")), red);
            preset.PutObject((int)(App.StringIDToTypeID("red")), (int)(App.StringIDToTypeID("channelMatrix")), rRed);

            var rGreen = EvvezoPSWrapper.GetActionDescriptor();
            rGreen.PutUnitDouble((int)(App.CharIDToTypeID("Grn ")), (int)(App.CharIDToTypeID("#Prc")), green);
            preset.PutObject((int)(App.StringIDToTypeID("green")), (int)(App.StringIDToTypeID("channelMatrix")), rGreen);

            var rBlue = EvvezoPSWrapper.GetActionDescriptor();
            rBlue.PutUnitDouble((int)(App.CharIDToTypeID("Bl  ")), (int)(App.CharIDToTypeID("#Prc")), blue);
            // The constant goes only into the blue channel's matrix, so it applies to blue output
            // alone.
            rBlue.PutUnitDouble((int)(App.StringIDToTypeID("constant")), (int)(App.StringIDToTypeID("percentUnit")), constant);
            preset.PutObject((int)(App.StringIDToTypeID("blue")), (int)(App.StringIDToTypeID("channelMatrix")), rBlue);

            mixerInfo.PutObject(((int)App.StringIDToTypeID("type")), ((int)App.StringIDToTypeID("channelMixer")), preset);

            action.PutObject(((int)App.StringIDToTypeID("using")), ((int)App.StringIDToTypeID("adjustmentLayer")), mixerInfo);

            try
            {
                // Any COMException from the host is swallowed, so the call always reaches the
                // return.
                App.ExecuteAction((int)App.StringIDToTypeID("make"), action, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (System.Runtime.InteropServices.COMException)
            { }

            // After a swallowed failure, this returns whichever layer is active then, not
            // necessarily a mixer layer.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
