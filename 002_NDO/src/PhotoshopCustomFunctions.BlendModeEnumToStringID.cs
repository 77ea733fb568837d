/*
 * Converts a blend mode value into its string ID, and clears the active document by selecting
 * everything, clearing it and then deselecting.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static string BlendModeEnumToStringID(dynamic blendMode)
        {
            // If blendMode cannot be cast to int at runtime, as with a string, the binder
            // exception is caught and its ToString() is returned instead.
            try
            {
                // Any int that matches none of these six modes falls back to "normal".
                if ((int)blendMode == (int)EPsBlendMode.psNormalBlend) { return "normal"; }
                else if ((int)blendMode == (int)EPsBlendMode.psOverlay) { return "overlay"; }
                else if ((int)blendMode == (int)EPsBlendMode.psSoftLight) { return "softLight"; }
                else if ((int)blendMode == (int)EPsBlendMode.psHardLight) { return "hardLight"; }
                else if ((int)blendMode == (int)EPsBlendMode.psVividLight) { return "vividLight"; }
                else if ((int)blendMode == (int)EPsBlendMode.psLinearLight) { return "linearLight"; }

                else { return "normal"; }
            }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException) { return blendMode.ToString(); }
        }

        public static void ClearAll()
        {
            App.ActiveDocument.Selection.SelectAll();
            App.ActiveDocument.Selection.Clear();
            // Deselect runs last so no selection is left active after clearing.
            App.ActiveDocument.Selection.Deselect();
        }
    }
}
