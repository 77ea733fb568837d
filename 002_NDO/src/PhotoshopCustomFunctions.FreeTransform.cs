/*
 * Opens a Photoshop transform on the current layer with no offset and no rotation preset, shown
 * with every dialog enabled. It builds one action descriptor, runs it through App.ExecuteAction,
 * and returns false instead of throwing when the COM call fails.
 */
using System.Runtime.InteropServices;
using System.Windows;
using UILibrary;
using PhotoshopController = UILibrary.EvvezoPSWrapper;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool FreeTransform()
        {
            dynamic desc = PhotoshopController.GetActionDescriptor();
            dynamic reference = PhotoshopController.GetActionReference();

            dynamic type = App.StringIDToTypeID("layer");
            dynamic ord = App.StringIDToTypeID("ordinal");
            dynamic tge = App.StringIDToTypeID("targetEnum");
            // Targets the currently selected layer by ordinal enumeration rather than by name or
            // index.
            reference.PutEnumerated((int)type, (int)ord, (int)tge);

            desc.PutReference((int)App.StringIDToTypeID("null"), reference);

            type = App.StringIDToTypeID("freeTransformCenterState");
            dynamic quad = App.StringIDToTypeID("quadCenterState");
            dynamic q = App.StringIDToTypeID("QCSAverage");
            // Places the transform reference point at the average of the quad corners.
            desc.PutEnumerated((int)type, (int)quad, (int)q);

            dynamic action = PhotoshopController.GetActionDescriptor();

            dynamic unit = App.StringIDToTypeID("pixelsUnit");

            // Horizontal Offset
            action.PutUnitDouble((int)App.StringIDToTypeID("horizontal"), (int)unit, 0);

            // Vertical Offset
            dynamic vert = App.CharIDToTypeID("Vrtc");
            dynamic Pxl = App.CharIDToTypeID("#Pxl");
            action.PutUnitDouble((int)vert, (int)Pxl, 0);

            // Offset
            dynamic offsetKey = App.StringIDToTypeID("offset");
            dynamic offsetElem = App.StringIDToTypeID("offset");
            // The offset object holds zero pixels on both axes, so the layer is not moved before
            // the dialog opens.
            desc.PutObject((int)offsetKey, (int)offsetElem, action);

            // Rotations
            type = App.StringIDToTypeID("angle");
            // A zero angle means no rotation is preset.
            desc.PutUnitDouble((int)type, (int)App.StringIDToTypeID("angleUnit"), 0);

            // Apply changes
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("transform"), desc, (int)EPsDialogModes.psDisplayAllDialogs);
                return true;

            }catch(COMException e)
            {
                // Any COMException becomes false for the caller.
                return false;
            }
        }

    }
}
