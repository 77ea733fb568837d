/*
 * Builds an action descriptor that points at the "PbkO" property of the targeted application,
 * gives it a nested descriptor whose "performance" enum is "stepByStep", and runs it through
 * App.ExecuteAction with the "setd" ID and no dialogs.
 */
using UILibrary;
namespace NDO
{
    using Microsoft.Win32;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Forms;
    public partial class PhotoshopCustomFunctions
    {
        public static void GoStepByStep()
        {
            dynamic settings = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic action = UILibrary.EvvezoPSWrapper.GetActionReference();
            action.PutProperty((int) App.CharIDToTypeID("Prpr"), (int) App.CharIDToTypeID("PbkO"));
            // The property and the enumerated target both go on one reference, which is then
            // stored under the "null" key as the command's target.
            action.PutEnumerated((int) App.CharIDToTypeID("capp"),
                (int) App.CharIDToTypeID("Ordn"),
                (int) App.CharIDToTypeID("Trgt"));
            settings.PutReference((int) App.CharIDToTypeID("null"), action);
            dynamic g_desc = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            g_desc.PutEnumerated((int) App.StringIDToTypeID("performance"),
                (int) App.StringIDToTypeID("performance"),
                (int) App.StringIDToTypeID("stepByStep"));
            settings.PutObject((int) App.CharIDToTypeID("T   "),
                (int) App.CharIDToTypeID("PbkO"),
                g_desc);
            try
            {
                // Any COMException from this call is caught and dropped, so a rejected setting
                // gives the caller no error.
                App.ExecuteAction((int) App.CharIDToTypeID("setd"), settings,
                    (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException) { }
        }
    }
}
