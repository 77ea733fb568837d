/*
 * Sets a blend range on the currently targeted Photoshop layer through a "set" action and reports
 * success. Descriptors nest from the inside out: the channel reference and range integers go in
 * one descriptor, which is wrapped in a blendRange list, placed as the "to" layer object, and
 * paired with a "null" reference to the target layer.
 */
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// The channel string goes to StringIDToTypeID, so it must be a Photoshop channel string
        /// ID.
        /// </summary>
        public static bool BlendIf2(string channel, int srcBlackMin, int srcBlackMax, int srcWhiteMin, int srcWhiteMax, int destBlackMin, int destBlackMax, int destWhiteMin, int desaturate)
        {
            dynamic desc3 = EvvezoPSWrapper.GetActionDescriptor(); // ActionDescriptor
            dynamic ref7 = EvvezoPSWrapper.GetActionReference();  // ActionReference
            // The ordinal/targetEnum reference selects whichever layer is active, not a layer by
            // name or index.
            ref7.PutEnumerated(EvvezoPSWrapper.App.StringIDToTypeID("layer"), EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            desc3.PutReference(EvvezoPSWrapper.App.StringIDToTypeID("null"), ref7);
            dynamic desc6 = EvvezoPSWrapper.GetActionDescriptor(); // ActionDescriptor
            dynamic list3 = EvvezoPSWrapper.GetActionList(); // ActionList
            dynamic desc7 = EvvezoPSWrapper.GetActionDescriptor(); // ActionDescriptor
            dynamic ref10 = EvvezoPSWrapper.GetActionReference(); // ActionReference
            ref10.PutEnumerated(EvvezoPSWrapper.App.StringIDToTypeID("channel"), EvvezoPSWrapper.App.StringIDToTypeID("channel"), EvvezoPSWrapper.App.StringIDToTypeID(channel));
            desc7.PutReference(EvvezoPSWrapper.App.StringIDToTypeID("channel"), ref10);
            // Every range key is filled from srcBlackMin or srcWhiteMin; with 10 and 200, both
            // source and destination ranges span 10 to 200.
            desc7.PutInteger(EvvezoPSWrapper.App.StringIDToTypeID("srcBlackMin"), srcBlackMin);
            desc7.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("Srcl"), srcBlackMin);
            desc7.PutInteger(EvvezoPSWrapper.App.StringIDToTypeID("srcWhiteMin"), srcWhiteMin);
            desc7.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("Srcm"), srcWhiteMin);
            desc7.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("DstB"), srcBlackMin);
            desc7.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("Dstl"), srcBlackMin);
            desc7.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("DstW"), srcWhiteMin);
            desc7.PutInteger(EvvezoPSWrapper.App.CharIDToTypeID("Dstt"), srcWhiteMin);
            // The list holds a single entry, so one blend range is sent.
            list3.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("blendRange"), desc7);
            desc6.PutList(EvvezoPSWrapper.App.StringIDToTypeID("blendRange"), list3);
            desc3.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("to"), EvvezoPSWrapper.App.StringIDToTypeID("layer"), desc6);
            try
            {
                // No Photoshop dialogs are shown while the action runs.
                EvvezoPSWrapper.App.ExecuteAction(EvvezoPSWrapper.App.StringIDToTypeID("set"), desc3, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // Only COMException becomes false; other exceptions propagate to the caller.
                return false;
            }
        }
    }
}
