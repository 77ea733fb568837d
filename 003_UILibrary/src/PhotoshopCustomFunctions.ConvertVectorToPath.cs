using System.Linq;
using System.Runtime.InteropServices;

namespace UILibrary
{
    /**
     * Custom functions for Photoshop that use dynamic typing
     * to call the Photoshop action API for things that aren't easily achieved other ways.
     */
    public partial class PhotoshopCustomFunctions
    {
        /**
         * Converts the vector mask of the target layer into a path with the given name
         * and returns the most recently added path of the active document.
         */
        public static dynamic ConvertVectorToPath(string name)
        {
            // Builds the "make" descriptor: the class to create, the source reference and the new
            // name.
            dynamic desc2 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref2 = EvvezoPSWrapper.GetActionReference();
            // PutClass names a class rather than an existing object, so "make" creates a new path.
            ref2.PutClass((int)EvvezoPSWrapper.App.StringIDToTypeID("path"));                          // desired class = "path"
            desc2.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), ref2); // "null" = path
            dynamic ref3 = EvvezoPSWrapper.GetActionReference();
            ref3.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("path"),            // "path" = path
                               (int)EvvezoPSWrapper.App.StringIDToTypeID("path"),            // "path" = path
                               (int)EvvezoPSWrapper.App.StringIDToTypeID("vectorMask"));     // "vectorMask" = vectorMask
            // This comes after the path entry because the reference reads innermost first: the
            // vector mask path of the targeted layer.
            ref3.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"),            // layer
                              (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"),          // ordinal
                              (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));      // targetEnum
            desc2.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("from"), ref3);      // "from" = vectorMask
            desc2.PutString((int)EvvezoPSWrapper.App.StringIDToTypeID("name"), name);        // "name" = name
            try {
            EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("make"), desc2, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException e) {
                // 0x8007274C follows OK on the duplicate-path dialog, and the path is still made.
                // Any other COMException means no path was made, so there is nothing to return.
                if (unchecked((uint)e.ErrorCode) != 0x8007274C) return null;
            }
            return EvvezoPSWrapper.App.ActiveDocument.PathItems[LastPathIndexOf(1)];
        }
    }
}
