/*
 * Runs a script instruction through UILibrary that includes a base script file and calls
 * generateMultiNormalGroup with the GUID, then returns the active document's active layer.
 */
using UILibrary;
using Microsoft.Win32;

using System.Windows;



namespace NDO
{
    class CMultiNormalGroup
    {
        public static dynamic Generate(EEditMode _editMode, ShortGuid _GUID)
        {
            UILibrary.CommonFunctions.RunInvisibleJSXInstruction("#include funcLib/BaseFunctions.jsx", "generateMultiNormalGroup('" + (string)_GUID + "');", true, false, false, "Creating...", 30);
            return UILibrary.EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
        }
    }
    
}
