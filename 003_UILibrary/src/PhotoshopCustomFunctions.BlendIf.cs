/*
 * Builds and runs a "set" action on the currently targeted layer that sends one blend range for a
 * named channel and sets the layer-effects scale. Descriptors are nested from the inside out. The
 * channel range object goes into a list. The list and an effects descriptor go into the layer
 * descriptor. That goes into the outer action descriptor next to the target reference. Returns
 * true when the action runs and false when the COM call throws.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Set the blend-if ranges of a channel on the target layer
        /// </summary>
        public static Boolean BlendIf(String channel, int srcBlackMin, int srcBlackMax, int srcWhiteMin, int srcWhiteMax, int destBlackMin, int destBlackMax, int destWhiteMin, int desaturate, double scale)
        {
            dynamic actionRef1 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionRef = EvvezoPSWrapper.GetActionReference();

            // The reference picks the layer by ordinal target enum, so the action applies to
            // whichever layer is currently targeted.
            actionRef.PutEnumerated(EvvezoPSWrapper.App.StringIDToTypeID("layer"), EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            actionRef1.PutReference(EvvezoPSWrapper.App.StringIDToTypeID("null"), actionRef);
            dynamic idGrp = EvvezoPSWrapper.GetActionDescriptor();
            dynamic idGrp2 = EvvezoPSWrapper.GetActionList();
            dynamic ret = EvvezoPSWrapper.GetActionDescriptor();
            dynamic idByID3 = EvvezoPSWrapper.GetActionReference();

            // channel goes straight into StringIDToTypeID, so it must be a string ID the host
            // recognises, or ExecuteAction may reject the action.
            idByID3.PutEnumerated(EvvezoPSWrapper.App.StringIDToTypeID("channel"), EvvezoPSWrapper.App.StringIDToTypeID("channel"), EvvezoPSWrapper.App.StringIDToTypeID(channel));
            ret.PutReference(EvvezoPSWrapper.App.StringIDToTypeID("channel"), idByID3);
            ret.PutInteger(EvvezoPSWrapper.App.StringIDToTypeID("srcBlackMin"), srcBlackMin);
            ret.PutInteger(EvvezoPSWrapper.App.StringIDToTypeID("srcBlackMax"), srcBlackMax);
            // String IDs and four-character IDs are mixed here, and each integer is stored exactly
            // as given, with no range check.
            ret.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("SrcW"), srcWhiteMin);
            ret.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("Srcm"), srcWhiteMax);
            ret.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("DstB"), destBlackMin);
            ret.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("Dstl"), destBlackMax);
            ret.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("DstW"), destWhiteMin);
            ret.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("Dstt"), desaturate);
            // The list holds a single range object, so only this channel's range is sent in the
            // action.
            idGrp2.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("blendRange"), ret);
            idGrp.PutList(EvvezoPSWrapper.App.StringIDToTypeID("blendRange"), idGrp2);
            dynamic idact = EvvezoPSWrapper.GetActionDescriptor();
            // scale is stored in percent units, so 100 means unscaled.
            idact.PutUnitDouble(EvvezoPSWrapper.App.StringIDToTypeID("scale"), EvvezoPSWrapper.App.StringIDToTypeID("percentUnit"), scale);
            idGrp.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("layerEffects"), EvvezoPSWrapper.App.StringIDToTypeID("layerEffects"), idact);
            actionRef1.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("to"), EvvezoPSWrapper.App.StringIDToTypeID("layer"), idGrp);

            try

            {

                // Dialogs are suppressed so the call cannot stop on a prompt. Only a COMException
                // is turned into false, and any other exception propagates to the caller.
                EvvezoPSWrapper.App.ExecuteAction(EvvezoPSWrapper.App.StringIDToTypeID("set"), actionRef1, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }

            catch (System.Runtime.InteropServices.COMException)

            {
                return false;
            }

        }
    }
}
