/*
 * Replaces the active Photoshop selection with the result of a calculation between two channels,
 * each picked by channel, layer and document name. It builds one action descriptor, runs it as a
 * "set" action, and reports success as a bool.
 */
using UILibrary;
using System.Windows;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {

        static public bool CalculationsToSelection(string _channel, string _layer, string _document, string _channel1, string _layer1, string _document1)
        {
            dynamic desc10 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref7 = EvvezoPSWrapper.GetActionReference();
            // The target of the set action is the selection property of the channel class, so the
            // calculation result becomes the new selection.
            ref7.PutProperty((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("selection"));
            desc10.PutReference((int)App.StringIDToTypeID("null"), ref7);
            dynamic desc11 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref8 = EvvezoPSWrapper.GetActionReference();
            // Every argument except the two document names goes through StringIDToTypeID, so each
            // must be a valid Photoshop string ID.
            ref8.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID(_channel));
            ref8.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID(_layer));
            ref8.PutName((int)App.StringIDToTypeID("document"), _document);
            desc11.PutReference((int)App.StringIDToTypeID("to"), ref8);
            dynamic ref9 = EvvezoPSWrapper.GetActionReference();
            ref9.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID(_channel1));
            ref9.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID(_layer1));
            ref9.PutName((int)App.CharIDToTypeID("Dcmn"), _document1);
            desc11.PutReference((int)App.StringIDToTypeID("source2"), ref9);
            // The two channel references only take effect once wrapped as a calculation object
            // under the "to" key.
            desc10.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("calculation"), desc11);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("set"), desc10, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // A COM failure is reported to the caller only as false.
                return false;
            }
        }
    }
}
