/*
 * Deletes named layers and creates a new layer by building an action descriptor and reference
 * through the wrapper and running it with ExecuteAction, with dialogs suppressed. Neither method
 * lets a COMException escape: the delete returns false and the make returns null.
 */
using System.Runtime.InteropServices;
using System.Web.Script.Serialization;
using System.Web;


namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DeleteLayersByName(string[] layerNames)
        {
            dynamic d = EvvezoPSWrapper.App;

            dynamic desc1 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            for (int i = 0; i < layerNames.Length; i++)
            {
                // Every name is added to one shared reference, so a single delete action covers
                // all listed layers instead of one call per name.
                reference.PutName((int)d.CharIDToTypeID("Lyr "), layerNames[i]);
            }

            // The reference is attached under the "null" key as the target of the action.
            desc1.PutReference((int)d.CharIDToTypeID("null"), reference);
            desc1.PutBoolean((int)d.CharIDToTypeID("MkVs"), false);

            try
            {
                d.ExecuteAction((int)d.StringIDToTypeID("delete"), desc1, (int)EPsDialogModes.psDisplayNoDialogs);

                return true;
            }

            catch (COMException)
            {
                return false;
            }
        }

        public static dynamic AddLayer()
        {
            dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            // PutClass names a class, not an existing object, so "make" creates a new layer
            // instead of targeting one.
            reference.PutClass((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"));

            desc.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), reference);

            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("make"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
            }

            catch (COMException)
            {
                // Callers must check for null, because a failed make gives no layer.
                return null;
            }

            // Reached only when the make succeeded, so this is the new layer.
            return EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
        }
    }
}
