/*
 * Writes the layer's stored opacity, and its fill opacity for group content layers, to the layer
 * held in m_LayerReference through one scripted set action.
 */
using System.Dynamic;
using UILibrary;

namespace NDO
{
    public partial class Layer
    {
        public void Render()
        {
            //select layers
            dynamic stringid = EvvezoPSWrapper.App;
            dynamic referenceToMakeCompareTo = EvvezoPSWrapper.GetActionDescriptor();
            // Despite its name this is an action descriptor; its "null" key holds the target layer
            // reference for the set action.
            referenceToMakeCompareTo.PutReference((int)stringid.StringIDToTypeID("null"), m_LayerReference);

            // Set Layer to Target Opacity
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            descriptor.PutUnitDouble((int)stringid.StringIDToTypeID("opacity"), (int)stringid.StringIDToTypeID("percentUnit"),
                m_Opacity);

            // Only this layer type gets a fillOpacity entry in the same descriptor.
            if (LayerType == "layerSectionContent")
            {
                // Set Fill of group to target opacity

                descriptor.PutUnitDouble((int)stringid.StringIDToTypeID("fillOpacity"), (int)stringid.StringIDToTypeID("percentUnit"),
                    m_FillOpacity);
            }

            // Apply the settings to the layer
            referenceToMakeCompareTo.PutObject((int)stringid.StringIDToTypeID("to"), (int)stringid.StringIDToTypeID("layer"),
                descriptor);

            // Nothing reaches the layer until this call runs the set action without showing
            // dialogs.
            stringid.ExecuteAction((int)stringid.StringIDToTypeID("set"), referenceToMakeCompareTo, (int)EPsDialogModes.psDisplayNoDialogs);
        }
    }
}
