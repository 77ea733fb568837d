/*
 * Opens Photoshop's free transform on the active layer and reports whether it went through. The
 * method builds one action descriptor that targets the layer with a zero offset and zero angle. It
 * runs the transform with all dialogs shown, so the user finishes it interactively. It returns
 * true on completion and false when the call raises a COMException.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool FreeTransform()
        {
            // desc9 holds every argument of the transform action, and ref9 names the layer it
            // applies to.
            dynamic desc9 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref9 = EvvezoPSWrapper.GetActionReference();

            // The ordinal/targetEnum pair selects whichever layer is currently targeted, not a
            // fixed one by name or index.
            ref9.PutEnumerated(
                (int)EvvezoPSWrapper.App.StringIDToTypeID("layer"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            desc9.PutReference(
                (int)EvvezoPSWrapper.App.StringIDToTypeID("null"),
                ref9);
            desc9.PutEnumerated(
                (int)EvvezoPSWrapper.App.StringIDToTypeID("freeTransformCenterState"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("quadCenterState"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("QCSAverage"));

            // Offset
            dynamic desc10 = EvvezoPSWrapper.GetActionDescriptor();
            // Zero pixel offsets on both axes mean nothing moves until the user acts.
            desc10.PutUnitDouble(
                (int)EvvezoPSWrapper.App.StringIDToTypeID("horizontal"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("pixelsUnit"),
                0);
            desc10.PutUnitDouble(
                (int)EvvezoPSWrapper.App.CharIDToTypeID("Vrtc"),
                (int)EvvezoPSWrapper.App.CharIDToTypeID("#Pxl"),
                0);
            desc9.PutObject(
                (int)EvvezoPSWrapper.App.StringIDToTypeID("offset"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("offset"),
                desc10);
            // A zero angle keeps the starting rotation unchanged.
            desc9.PutUnitDouble(
                (int)EvvezoPSWrapper.App.StringIDToTypeID("angle"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("angleUnit"),
                0);
            try
            {
                // psDisplayAllDialogs hands the transform to the user rather than applying the
                // preset values silently.
                EvvezoPSWrapper.App.ExecuteAction(
                    (int)EvvezoPSWrapper.App.StringIDToTypeID("transform"),
                    desc9,
                    (int)EPsDialogModes.psDisplayAllDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Free transform cancelled
                return false;
            }
        }
    }
}
