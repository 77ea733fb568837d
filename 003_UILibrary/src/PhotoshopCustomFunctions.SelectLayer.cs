/*
 * Builds an action descriptor that targets a layer by name, runs Photoshop's "select" action
 * through the wrapper's application object, and reports whether it succeeded.
 */
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        // Selects a layer based on its name in PS
        public static bool SelectLayer(string layer, bool makeVisible)
        {
            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            actionReference.PutName((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), layer);
            // The layer reference is stored under the "null" key, which the select action reads as
            // its target.
            actionDescriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), actionReference);
            actionDescriptor.PutBoolean((int)EvvezoPSWrapper.App.StringIDToTypeID("makeVisible"), makeVisible);
            try
            {
                // Runs without showing any dialogs.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("select"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // A COMException from the action becomes false; other exception types still
                // propagate.
                return false;
            }
        }
    }
}
