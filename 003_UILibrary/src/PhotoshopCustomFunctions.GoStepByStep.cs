/*
 * Switches Photoshop's action playback mode to step-by-step. It builds a set-action descriptor
 * holding a target reference and a value object, then runs it with dialogs suppressed. A
 * COMException raised while running it is swallowed.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static void GoStepByStep()
        {

            dynamic d = EvvezoPSWrapper.GetActionDescriptor();
            dynamic r = EvvezoPSWrapper.GetActionReference();
            // The reference names a property on the enumerated target, and is stored under the
            // null key as the object the set action changes.
            r.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.CharIDToTypeID("PbkO"));
            r.PutEnumerated((int)EvvezoPSWrapper.App.CharIDToTypeID("capp"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));
            d.PutReference((int)EvvezoPSWrapper.App.CharIDToTypeID("null"), r);
            
            dynamic d2 = EvvezoPSWrapper.GetActionDescriptor();
            d2.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("performance"), (int)EvvezoPSWrapper.App.StringIDToTypeID("performance"), (int)EvvezoPSWrapper.App.StringIDToTypeID("stepByStep"));
            // The stepByStep enumeration is wrapped in an object of the same class as the
            // referenced property, which becomes the new value.
            d.PutObject((int)EvvezoPSWrapper.App.CharIDToTypeID("T   "), (int)EvvezoPSWrapper.App.CharIDToTypeID("PbkO"), d2);
            
            try
            {
                // Errors surface as COMException and are ignored, so callers get no signal if
                // Photoshop rejects the change.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.CharIDToTypeID("setd"), d, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (System.Runtime.InteropServices.COMException) { }
        }
    }
}
