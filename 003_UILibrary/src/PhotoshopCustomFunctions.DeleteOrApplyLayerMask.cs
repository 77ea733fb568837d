/*
 * Removes the current layer's mask in Photoshop, optionally applying it first, and tests whether
 * the active selection covers the whole document. Both go through the COM wrapper, and a
 * COMException makes either method return false instead of throwing.
 */
using System;


namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DeleteLayerMask(bool apply)
        {
            dynamic idList = EvvezoPSWrapper.GetActionDescriptor();
            dynamic idDel = EvvezoPSWrapper.GetActionReference();

            // The reference points at the mask channel, so the delete action removes only the mask
            // and leaves the layer itself in place.
            idDel.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("mask"));
            idList.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), idDel);
            // When apply is true, Photoshop applies the mask to the layer pixels before removing
            // it; when false, the mask is simply discarded.
            idList.PutBoolean((int)EvvezoPSWrapper.App.StringIDToTypeID("apply"), apply);
            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("delete"), idList, (int)EPsDialogModes.psDisplayNoDialogs);
                return (true);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return (false);
            }
        }

        public static bool IsSelectAll()
        {
            try
            {
                var selection = EvvezoPSWrapper.App.ActiveDocument.Selection.Bounds as Array;
                double docWidth = EvvezoPSWrapper.App.ActiveDocument.Width;
                double docHeight = EvvezoPSWrapper.App.ActiveDocument.Height;
                // Values are compared as strings, so a 1000×800 document needs bounds exactly "0",
                // "0", "1000", "800".
                if (selection.GetValue(0).ToString() != "0" || selection.GetValue(1).ToString() != "0" || selection.GetValue(2).ToString() != docWidth.ToString() || selection.GetValue(3).ToString() != docHeight.ToString())
                {
                    return (false);
                }
            }
            catch(System.Runtime.InteropServices.COMException)
            {
                // A failure reading the selection or document size counts as not select-all.
                return (false);
            }

            return (true);
        }
    }
}
