using System;

using SDK = UILibrary.EvvezoPSWrapper;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Sets what layer is currently selected in Photoshop.
        /// </summary>
        /// <param name="layer">Name of the layer to select.</param>
        /// <param name="makeVisible">Whether the layer should be made visible or not.</param>
        /// <param name="path">String ID of the path value selected after the layer.</param>
        /// <returns>True if the selection succeeded, false if Photoshop raised a COM error.</returns>
        public static bool SelectLayer(string layer, bool makeVisible, string path)
        {
            var dic = SDK.GetActionDescriptor();
            var layerDescriptor = SDK.GetActionReference();
            dynamic selectTextureLayer = layerDescriptor;
            selectTextureLayer.PutName((int)SDK.App.StringIDToTypeID("layer"), layer);

            dynamic setPath = dic;
            // The "null" key holds the object the select action acts on.
            setPath.PutReference((int)SDK.App.StringIDToTypeID("null"), layerDescriptor);
            setPath.PutBoolean((int)SDK.App.StringIDToTypeID("makeVisible"), makeVisible);
            try
            {
                dynamic app = SDK.App;
                app.ExecuteAction((int)SDK.App.StringIDToTypeID("select"), dic, (int)EPsDialogModes.psDisplayNoDialogs);


                dynamic layerSet = SDK.GetActionDescriptor();
                dynamic setLayerReference = SDK.GetActionReference();
                int pathValue = (int)SDK.App.StringIDToTypeID("path");
                int pathClass = (int)SDK.App.StringIDToTypeID("path");
                // The path argument goes through StringIDToTypeID, so it must be a string ID
                // rather than a display name.
                int pathTarget = (int)SDK.App.StringIDToTypeID(path);
                setLayerReference.PutEnumerated(pathClass, pathValue, pathTarget);
                int targetClass = (int)SDK.App.StringIDToTypeID("layer");
                int ordinalValue = (int)SDK.App.StringIDToTypeID("ordinal");
                int targetEnumValue = (int)SDK.App.StringIDToTypeID("targetEnum");
                setLayerReference.PutEnumerated(targetClass, ordinalValue, targetEnumValue);
                layerSet.PutReference((int)SDK.App.StringIDToTypeID("null"), setLayerReference);
                dynamic setLayer = SDK.App;
                // This select runs only after the layer select, so the ordinal target resolves to
                // the layer just chosen.
                setLayer.ExecuteAction((int)setLayer.StringIDToTypeID("select"), layerSet, (int)EPsDialogModes.psDisplayNoDialogs);
                
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // A failure in the second select still returns false, even though the layer
                // selection already took effect.
                return false;
            }
        }
    }
}
