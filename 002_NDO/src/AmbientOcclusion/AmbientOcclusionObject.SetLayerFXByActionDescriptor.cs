/*
 * Applies a one-sided drop shadow as a layer effect to a layer named after the shadow direction
 * and m_GUID, for use as ambient occlusion. SetLayerFX2 picks a lighting angle for the direction
 * and builds nested action descriptors: the drop shadow settings go inside a layerEffects
 * descriptor, which goes inside the layer properties. It then sends one "set" action with dialogs
 * suppressed. It returns whether that action ran without a COMException.
 */
using UILibrary;

namespace NDO.AmbientOcclusion
{
    public partial class AmbientOcclusionObject
    {
        public bool SetLayerFX2(EShadowDirection _shadowDirection)
        {

            // These four values stay 0 for any enum value the switch does not match, which gives
            // the same angle as Left. The last three are used only as the RGB channels of the
            // shadow color, and they are 0 in every case, so the shadow is always black.
            double angle = 0;
            double altitude = 0;
            double inverse_s = 0;
            double inverse_w = 0;
            switch (_shadowDirection)
            {
                case EShadowDirection.Up:
                    // The angle is the local lighting angle. Up gives -90, Down 90, Right 180 and
                    // Left 0.
                    angle = 90 - 180;
                    altitude = 00;
                    inverse_s = 00;
                    inverse_w = 00;
                    break;
                case EShadowDirection.Down:
                    angle = 90;
                    altitude = 00;
                    inverse_s = 00;
                    inverse_w = 00;
                    break;
                case EShadowDirection.Right:
                    angle = 90 + 90;
                    altitude = 00;
                    inverse_s = 00;
                    inverse_w = 00;
                    break;
                case EShadowDirection.Left:
                    angle = 00;
                    altitude = 00;
                    inverse_s = 00;
                    inverse_w = 00;
                    break;
            }


            dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            // The target layer is found by its exact name, for example "ao" + 1 + m_GUID for an
            // enum value of 1. That layer must already exist under this name.
            actionReference.PutName((int)App.StringIDToTypeID("layer"), "ao" + (int)_shadowDirection + (string)m_GUID);
            actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
            dynamic actionDescriptor2 = EvvezoPSWrapper.GetActionDescriptor();
            // Fill opacity 0 hides the layer's own pixels while keeping its effects visible, so
            // only the shadow shows.
            actionDescriptor2.PutUnitDouble((int)App.StringIDToTypeID("fillOpacity"), (int)App.StringIDToTypeID("percentUnit"), 0);
            dynamic actionDescriptor3 = EvvezoPSWrapper.GetActionDescriptor();
            // Effect scale is 100 percent, so m_Distance and m_Blur apply as given.
            actionDescriptor3.PutUnitDouble((int)App.CharIDToTypeID("Scl "), (int)App.CharIDToTypeID("#Prc"), 100);

            dynamic actionDescriptor4 = EvvezoPSWrapper.GetActionDescriptor();

            actionDescriptor4.PutBoolean((int)App.StringIDToTypeID("enabled"), true);

            actionDescriptor4.PutEnumerated(
                (int)App.StringIDToTypeID("mode"),
                (int)App.StringIDToTypeID("blendMode"),
                (int)App.StringIDToTypeID("normal")
                );

            dynamic actionDescriptor_color = EvvezoPSWrapper.GetActionDescriptor();

            actionDescriptor_color.PutDouble((int)App.CharIDToTypeID("Rd  "), altitude);
            actionDescriptor_color.PutDouble((int)App.CharIDToTypeID("Grn "), inverse_s);
            actionDescriptor_color.PutDouble((int)App.CharIDToTypeID("Bl  "), inverse_w);

            actionDescriptor4.PutObject(
                (int)App.StringIDToTypeID("color"),
                (int)App.StringIDToTypeID("RGBColor"),
                actionDescriptor_color
                );

            actionDescriptor4.PutUnitDouble((int)App.CharIDToTypeID("Opct"), (int)App.CharIDToTypeID("#Prc"), 100);
            actionDescriptor4.PutBoolean((int)App.StringIDToTypeID("useGlobalAngle"), false);
            actionDescriptor4.PutUnitDouble((int)App.StringIDToTypeID("localLightingAngle"), (int)App.StringIDToTypeID("angleUnit"), angle);

            actionDescriptor4.PutUnitDouble((int)App.StringIDToTypeID("distance"), (int)App.StringIDToTypeID("pixelsUnit"), m_Distance);
            actionDescriptor4.PutUnitDouble((int)App.StringIDToTypeID("chokeMatte"), (int)App.StringIDToTypeID("pixelsUnit"), 0);
            actionDescriptor4.PutUnitDouble((int)App.StringIDToTypeID("blur"), (int)App.StringIDToTypeID("pixelsUnit"), m_Blur);
            actionDescriptor4.PutUnitDouble((int)App.StringIDToTypeID("noise"), (int)App.StringIDToTypeID("percentUnit"), 0);
            actionDescriptor4.PutBoolean((int)App.CharIDToTypeID("AntA"), true);
            dynamic actionDescriptor_ao = EvvezoPSWrapper.GetActionDescriptor();

            // m_Curve names the contour that shapes the shadow falloff.
            actionDescriptor_ao.PutString((int)App.StringIDToTypeID("name"), m_Curve);


            actionDescriptor4.PutObject(
                (int)App.StringIDToTypeID("transferSpec"),
                (int)App.StringIDToTypeID("shapeCurveType"),
                actionDescriptor_ao);

            // Hides the shadow wherever it lies under the layer's own shape.
            actionDescriptor4.PutBoolean((int)App.StringIDToTypeID("layerConceals"), true);
            // Nesting runs from the inside out: the drop shadow goes into layerEffects,
            // layerEffects into the layer properties, and those properties into the "to" of the
            // set action.
            actionDescriptor3.PutObject(
                (int)App.StringIDToTypeID("dropShadow"),
                (int)App.StringIDToTypeID("dropShadow"),
                actionDescriptor4
                );

            actionDescriptor2.PutObject(
                (int)App.StringIDToTypeID("layerEffects"),
                (int)App.StringIDToTypeID("layerEffects"),
                actionDescriptor3
                );
            actionDescriptor.PutObject(
                (int)App.StringIDToTypeID("to"),
                (int)App.StringIDToTypeID("layer"),
                actionDescriptor2
                );



            try
            {
                // With no dialogs, the action fails by throwing rather than asking the user. Only
                // COMException is turned into false; any other exception propagates.
                App.ExecuteAction((int)App.StringIDToTypeID("set"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }
        }
    }
}
