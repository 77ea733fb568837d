/*
 * Builds a Photoshop "select" action that adds the named layer to the selection with the
 * continuous modifier, runs it through the wrapper's application object and reports success as a
 * bool.
 */
using System;
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        #region public methods
        public static bool SelectContinuous(String layer)
        {
            try
            {
                dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
                dynamic reference = EvvezoPSWrapper.GetActionReference();

                // The layer is addressed by name and the reference goes under the "null" key, the
                // target slot of the action.
                reference.PutName((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), layer);
                desc.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), reference);
                desc.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("selectionModifier"),
                    (int)EvvezoPSWrapper.App.StringIDToTypeID("selectionModifierType"),
                    (int)EvvezoPSWrapper.App.StringIDToTypeID("addToSelectionContinuous"));
                desc.PutBoolean((int)EvvezoPSWrapper.App.StringIDToTypeID("makeVisible"), false);
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("select"), desc, (int)EPsDialogModes.psDisplayAllDialogs);

                return true;
            }
            catch (COMException)
            {
                // Only COMException is caught and turned into false; other exception types still
                // propagate.
                return false;
            }
        }
        #endregion


    }
}
