/*
 * Rebuilds a layer group in the active document: CloseGroup selects the group, records its name,
 * opacity and blend mode, ungroups it with an action descriptor, then groups the current selection
 * with those settings. If ungrouping fails, the original group is returned unchanged.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        #region Main Methods

        /// <summary>
        /// Ungroups selected groups
        /// </summary>
        public static bool UngroupLayers()
        {
            dynamic as_desc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic as_ref = EvvezoPSWrapper.GetActionReference();

            // The ordinal target reference points the action at whatever layers are currently
            // selected.
            as_ref.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            as_desc.PutReference((int)App.StringIDToTypeID("null"), as_ref);

            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("ungroupLayersEvent"), as_desc, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A COM failure is reported as false, so CloseGroup can keep the existing group.
                return false;
            }
        }


        /// <summary>
        /// Wrap all selected layers in layer group
        /// </summary>
        /// <param name="_layerSet">The layer set to set as selected</param>
        public static dynamic CloseGroup(dynamic _layerSet)
        {
            dynamic activeLayer = App.ActiveDocument.ActiveLayer;
            App.ActiveDocument.ActiveLayer = _layerSet;

            // These must be read before ungrouping, because ungrouping removes the group.
            string name = _layerSet.Name;
            double opacity = _layerSet.Opacity;
            string mode = PhotoshopCustomFunctions.BlendModeEnumToStringID(_layerSet.BlendMode);

            if (!PhotoshopCustomFunctions.UngroupLayers())
                return _layerSet;

            return (PhotoshopCustomFunctions.GroupSelected(name, opacity, mode));
        }

        #endregion
    }
}
