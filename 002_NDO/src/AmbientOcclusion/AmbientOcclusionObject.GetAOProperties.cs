/*
 * Loads this ambient occlusion object's settings from Photoshop, taking name, blend mode and
 * opacity from the layer set and distance, blur and curve from a drop shadow effect on a layer it
 * finds by name.
 */
using System;
using System.Text;
using UILibrary;

namespace NDO.AmbientOcclusion
{
    public partial class AmbientOcclusionObject
    {
        private void GetAOProperties()
        {
            // Drops the first three characters of the second child layer's name; the rest is the
            // key used to find the effect layer.
            m_GUID = m_AOLayerSet.Layers[1].Name.Substring(3);
            dynamic Ref = EvvezoPSWrapper.GetActionReference();
            // String concatenation makes the looked-up name "ao3" followed by that key.
            Ref.PutName((int)App.StringIDToTypeID("layer"), "ao" + 3 + (string)m_GUID);
            dynamic effects = App.ExecuteActionGet(Ref).GetObjectValue((int)App.StringIDToTypeID("layerEffects"));
            dynamic dropShadow = effects.GetObjectValue((int)App.StringIDToTypeID("dropShadow"));
            dynamic spec = dropShadow.GetObjectValue((int)App.StringIDToTypeID("transferSpec"));
            m_Name = m_AOLayerSet.Name;
            // The blend mode's integer value is used as a position in EPsBlendMode's declared
            // order, so value 2 picks the third member.
            m_Blend = Enum.GetValues(typeof(EPsBlendMode)).GetValue(Convert.ToInt32((int)m_AOLayerSet.BlendMode));
            // Math.Round defaults to banker's rounding, so an opacity of 50.5 becomes 50.
            m_Opacity = Math.Round(m_AOLayerSet.Opacity);
            m_Distance = dropShadow.GetUnitDoubleValue((int)App.StringIDToTypeID("distance"));
            m_Blur = dropShadow.GetDouble((int)App.StringIDToTypeID("blur"));
            try
            {
                // A curve without a name raises COMException, which sends control to the fallback
                // below.
                m_Curve = PhotoshopCustomFunctions.ConvertToSafeCurve(spec.GetString((int)App.StringIDToTypeID("name")));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Any error reading the curve list is ignored, and the curve is recorded as
                // "Custom" either way.
                try
                {
                    crv = spec.GetList((int)App.StringIDToTypeID("curve"));
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
                m_Curve = "Custom";
            }
        }
    }
}
