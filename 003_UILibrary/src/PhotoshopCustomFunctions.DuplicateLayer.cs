using System;
using System.Runtime.InteropServices;

namespace UILibrary
{
    /// <summary>
    /// A collection of custom function wrappers built on Photoshop's action API.
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Custom function for duplicating Layers using Photoshop's internal functions.
        /// </summary>
        /// <param name="name">Name of the duplicated layer.</param>
        /// <param name="version">Version value stored with the duplicate action.</param>
        /// <returns>The active layer of the active document after duplicating.</returns>
        public static dynamic Duplicate(string name, int version)
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            // The ordinal/targetEnum pair targets the currently active layer, so the active layer
            // at call time is the one copied.
            reference.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"),
                       (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"),
                       (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            // The "null" key carries the action's target reference.
            descriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"),
                       reference);
            descriptor.PutString((int)EvvezoPSWrapper.App.StringIDToTypeID("name"),
                       name);
            descriptor.PutInteger((int)EvvezoPSWrapper.App.StringIDToTypeID("version"),
                       version);

            // COM errors reach the caller, so it can tell a failed copy apart from success.
            // Any other exception still propagates.
            EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("duplicate"),
                    descriptor, (int)EPsDialogModes.psDisplayNoDialogs);

            // After a successful duplicate, this is the new copy, which Photoshop makes active.
            return EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
        }
    }
}
