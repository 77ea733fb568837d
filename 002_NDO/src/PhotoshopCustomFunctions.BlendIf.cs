/*
 * Sets one blend-if range on Photoshop's currently targeted layer through a single "set" action.
 * It builds nested descriptors: a layer reference, then a blend-range entry holding the channel
 * and eight integer bounds, plus a layer-effects scale percentage. It reports whether Photoshop
 * accepted the action.
 */
using System;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {


        // custom Photoshop function, call PS to do blendif

        public static Boolean BlendIf(string channel, int srcBlackMin, int srcBlackMax, int srcWhiteMin, int srcWhiteMax, int destBlackMin, int destBlackMax, int destWhiteMin, int desaturate, double scale)
        {
            dynamic desc5 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic layerRef = UILibrary.EvvezoPSWrapper.GetActionReference();
            // Ordinal "targetEnum" on "layer" points the action at the currently active layer
            // rather than a named or indexed one.
            layerRef.PutEnumerated(App.StringIDToTypeID("layer"), App.StringIDToTypeID("ordinal"), App.StringIDToTypeID("targetEnum"));
            desc5.PutReference(App.StringIDToTypeID("null"), layerRef);
            dynamic desc6 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            // "blendRange" is stored as a list, so the single range object is wrapped in this list
            // before being attached.
            dynamic desc7 = UILibrary.EvvezoPSWrapper.GetActionList();
            dynamic desc8 = UILibrary.EvvezoPSWrapper.GetActionDescriptor(); //BlendIf
            dynamic layerRef2 = UILibrary.EvvezoPSWrapper.GetActionReference();
            // The channel argument is turned into a type ID by string ID, so it must be a string
            // ID that Photoshop recognises.
            layerRef2.PutEnumerated(App.StringIDToTypeID("channel"), App.StringIDToTypeID("channel"), App.StringIDToTypeID(channel));
            desc8.PutReference(App.StringIDToTypeID("channel"), layerRef2);
            desc8.PutInteger(App.StringIDToTypeID("srcBlackMin"), srcBlackMin);
            desc8.PutInteger(App.StringIDToTypeID("srcBlackMax"), srcBlackMax);
            desc8.PutInteger(App.CharIDToTypeID("SrcW"), srcWhiteMin);
            desc8.PutInteger(App.CharIDToTypeID("Srcm"), srcWhiteMax);
            desc8.PutInteger(App.CharIDToTypeID("DstB"), destBlackMin);
            desc8.PutInteger(App.CharIDToTypeID("Dstl"), destBlackMax);
            desc8.PutInteger(App.CharIDToTypeID("DstW"), destWhiteMin);
            desc8.PutInteger(App.CharIDToTypeID("Dstt"), desaturate);
            desc7.PutObject(App.StringIDToTypeID("blendRange"), desc8);
            desc6.PutList(App.StringIDToTypeID("blendRange"), desc7);

            dynamic desc9 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            // The scale is sent in percent units inside a "layerEffects" object that sits
            // alongside the blend range.
            desc9.PutUnitDouble(App.StringIDToTypeID("scale"), App.StringIDToTypeID("percentUnit"), scale);
            desc6.PutObject(App.StringIDToTypeID("layerEffects"), App.StringIDToTypeID("layerEffects"), desc9);
            desc5.PutObject(App.StringIDToTypeID("to"), App.StringIDToTypeID("layer"), desc6);

            try
            {
                // Dialogs are suppressed so the action never waits for user input.
                App.ExecuteAction(App.StringIDToTypeID("set"), desc5, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Only COM failures become false; any other exception propagates to the caller.
                return false;
            }

            return true;
        }

    }
}
