/*
 * Builds and runs an action that makes a Levels adjustment layer on the composite channel, using
 * the given black and white input points, then returns the active layer. Descriptors are nested
 * inside out: the channel reference and input list go into a levelsAdjustment object, which sits
 * in a list under a levels type object, which fills the "using" key of the make request.
 */
using UILibrary;

namespace NDO
{
    partial class AdjustmentLayers
    {
        /// <summary>
        /// Parameters arrive white first, but the input list below stores black first, so callers
        /// must not swap the arguments.
        /// </summary>
        public static dynamic MakeLevels(int _inputWhite, int _inputBlack)
        {
            dynamic adjustmentLayer = EvvezoPSWrapper.GetActionDescriptor();
            dynamic adjustmentLayerRef = EvvezoPSWrapper.GetActionReference();

            adjustmentLayerRef.PutClass((int)App.StringIDToTypeID("adjustmentLayer"));
            // The "null" key names the target: a new object of class adjustmentLayer.
            adjustmentLayer.PutReference((int)App.StringIDToTypeID("null"), adjustmentLayerRef);

            dynamic levels = EvvezoPSWrapper.GetActionDescriptor();
            dynamic color = EvvezoPSWrapper.GetActionDescriptor();
            dynamic adjustment = EvvezoPSWrapper.GetActionList();
            dynamic strokeDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic channel = EvvezoPSWrapper.GetActionReference();

            channel.PutEnumerated((int)App.StringIDToTypeID("channel"),
            (int)App.StringIDToTypeID("channel"),
            (int)App.StringIDToTypeID("composite"));
            strokeDesc.PutReference((int)App.StringIDToTypeID("channel"), channel);

            // List entries keep insertion order, and the input list reads black point first, then white.
            dynamic toAdd = EvvezoPSWrapper.GetActionList();
            toAdd.PutInteger(_inputBlack);
            toAdd.PutInteger(_inputWhite);

            strokeDesc.PutList((int)App.StringIDToTypeID("input"), toAdd);
            adjustment.PutObject((int)App.StringIDToTypeID("levelsAdjustment"), strokeDesc);

            color.PutList((int)App.StringIDToTypeID("adjustment"), adjustment);

            levels.PutObject((int)App.StringIDToTypeID("type"),
            (int)App.StringIDToTypeID("levels"),
            color);

            adjustmentLayer.PutObject((int)App.StringIDToTypeID("using"),
               (int)App.StringIDToTypeID("adjustmentLayer"),
               levels);

            // No dialogs are shown, so the call runs without waiting for user input.
            App.ExecuteAction((int)App.StringIDToTypeID("make"), adjustmentLayer, (int)EPsDialogModes.psDisplayNoDialogs);

            // The result is read back as the document's active layer once the make action has run.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
