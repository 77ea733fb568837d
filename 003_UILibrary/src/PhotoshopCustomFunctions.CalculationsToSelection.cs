/*
 * Replaces Photoshop's current selection with the result of a Calculations step between two
 * channel sources, each given as a channel, a layer and a document. It nests three action
 * references in two descriptors: the target is the selection channel, and the calculation object
 * holds one source under "to" and the other under "source2". A single "set" action runs it without
 * dialogs, and a COM failure becomes a false return.
 */
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        //Calculations as in the PS wrapper but returning a bool for success
        public static bool CalculationsToSelection(string _channel, string _layer, string _document, string _channel1, string _layer1, string _document1)
        {
            // sd5 is the outer "set" descriptor, and sr5 points it at the selection channel.
            dynamic sd5 = EvvezoPSWrapper.GetActionDescriptor(), sr5 = EvvezoPSWrapper.GetActionReference();
            sr5.PutProperty((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("selection"));
            sd5.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), sr5);
            dynamic sd6 = EvvezoPSWrapper.GetActionDescriptor(), sr6 = EvvezoPSWrapper.GetActionReference();
            // The channel and layer arguments are string IDs converted to type IDs, so they must
            // be IDs Photoshop knows, while the document is matched by name.
            sr6.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID(_channel));
            sr6.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID(_layer));
            sr6.PutName((int)EvvezoPSWrapper.App.StringIDToTypeID("document"), _document);
            sd6.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("to"), sr6);
            dynamic sr7 = EvvezoPSWrapper.GetActionReference();
            sr7.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID(_channel1));
            sr7.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID(_layer1));
            sr7.PutName((int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"), _document1);
            sd6.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("source2"), sr7);
            // The calculation descriptor is attached only here, after both sources are in it.
            sd5.PutObject((int)EvvezoPSWrapper.App.StringIDToTypeID("to"), (int)EvvezoPSWrapper.App.StringIDToTypeID("calculation"), sd6);
            // Only ExecuteAction is inside the try, so an error raised while building the
            // descriptors reaches the caller and is not turned into false.
            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("set"), sd5, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }
    }
}
