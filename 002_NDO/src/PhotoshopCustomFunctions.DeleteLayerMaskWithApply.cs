/*
 * Two Photoshop helpers driven through COM: one runs a "delete" action on the active layer's mask,
 * passing the caller's apply flag, and the other checks whether the current selection spans the
 * whole document. Each returns false when Photoshop raises a COMException.
 */
using UILibrary;
using System;
using System.Runtime.InteropServices;
using ActionDescriptor = System.Object;
using ActionReference = System.Object;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DeleteLayerMask(bool apply)
        {
            var desc0 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic id0 = UILibrary.EvvezoPSWrapper.GetActionReference();

            // The reference targets the channel enumerated as "mask", so the action acts on the
            // mask rather than the layer.
            id0.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));

            dynamic id1 = id0;
            // The "null" key carries the action's target reference.
            desc0.PutReference((int)App.StringIDToTypeID("null"), id1);

            desc0.PutBoolean((int)App.StringIDToTypeID("apply"), apply);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("delete"), desc0, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        public static bool IsSelectAll()
        {
            try
            {
                var bounds = App.ActiveDocument.Selection.Bounds as System.Array;

                double docWidth = App.ActiveDocument.Width;
                double docHeight = App.ActiveDocument.Height;

                // Bounds are compared as strings, so an 800x600 document is fully selected only
                // when the bounds read 0, 0, 800, 600.
                if (bounds.GetValue(0).ToString() != "0" || bounds.GetValue(1).ToString() != "0" ||
                    bounds.GetValue(2).ToString() != docWidth.ToString() || bounds.GetValue(3).ToString() != docHeight.ToString())
                    return false;
                else return true;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
