
/*
 * Sets the active Photoshop document's view zoom by temporarily changing its resolution without
 * resampling, running a select action on a menu item through the COM wrapper, and then restoring
 * the saved resolution. COM failures during the action or the restore return false instead of
 * throwing.
 */
namespace UILibrary { 
    public partial class PhotoshopCustomFunctions
    {
       
     


        public static bool SetZoom(double zoom)
        {
            // The original resolution is saved so that the finally block can put it back.
            var outputvalue = EvvezoPSWrapper.App.ActiveDocument.Resolution;

            // For example, a screen resolution of 96 and a zoom of 200 give 96 / 2.0 = 48. This
            // call sits outside the try, so its exceptions propagate to the caller.
            EvvezoPSWrapper.App.ActiveDocument.ResizeImage(null, null, GetScreenResolution() / (zoom / 100.0), EPsResampleMethod.psNoResampling);

            dynamic action = EvvezoPSWrapper.GetActionDescriptor();
            dynamic x = EvvezoPSWrapper.GetActionReference();

            x.PutEnumerated((int)EvvezoPSWrapper.App.CharIDToTypeID("Mn  "), (int)EvvezoPSWrapper.App.CharIDToTypeID("MnIt"), (int)EvvezoPSWrapper.App.CharIDToTypeID("PrnS"));
            action.PutReference((int)EvvezoPSWrapper.App.CharIDToTypeID("null"), x);
            bool success = false;

            try
            {
                try
                {
                    EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.CharIDToTypeID("slct"), action, (int)EPsDialogModes.psDisplayNoDialogs);
                }
                finally
                {
                    // This runs even when the action throws, so the temporary resolution is undone
                    // on failure as well.
                    EvvezoPSWrapper.App.ActiveDocument.ResizeImage(null, null, outputvalue, EPsResampleMethod.psNoResampling);
                }
                success = true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
               
            }

            // The result is true only when both the action and the restore completed without a
            // COMException.
            return success;


        }
    }



}
