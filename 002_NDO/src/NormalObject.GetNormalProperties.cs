/*
 * Reads this NormalObject's settings from its layer's stored root properties and from Photoshop's
 * layer-effects descriptors. GetNormalProperties first reads the GUID and edit mode. It then uses
 * the GUID to name the layer in an action reference and fetches the layer's descriptor. From there
 * it walks layerEffects into the bevel/emboss style, its shading and gloss contours, the
 * solid-fill overlay and the highlight color, and copies each value into a field. m_GUID must be
 * set before the reference is built.
 */
using System;
using System.Runtime.InteropServices;

namespace NDO;

using NDO.Normal;
using UILibrary;

public partial class NormalObject
{
    private void GetNormalProperties()
    {
        // Must run before the action reference below, which names the layer from this GUID.
        m_GUID = (ShortGuid)CNormalRoot.GetRootProperty(m_RootLayer, "gUID");
        // Enum.Parse throws if the stored editMode text is not an EEditMode name.
        m_EditMode = (EEditMode)Enum.Parse(typeof(EEditMode), CNormalRoot.GetRootProperty(m_RootLayer, "editMode"));

        dynamic actionDescriptorReference = EvvezoPSWrapper.GetActionReference();
        // int plus string concatenates, so the layer name is "4" followed by the GUID text.
        actionDescriptorReference.PutName((int)App.StringIDToTypeID("layer"), 4 + (string)m_GUID);
        dynamic actionDescReferenceGet = App.ExecuteActionGet(actionDescriptorReference);
        dynamic layerEffects = App.StringIDToTypeID("layerEffects");
        dynamic effects = actionDescReferenceGet.GetObjectValue((int)layerEffects);

        dynamic bevelEmboss = App.StringIDToTypeID("bevelEmboss");
        dynamic dStyle = effects.GetObjectValue((int)bevelEmboss);

        dynamic transferSpec = App.StringIDToTypeID("transferSpec");
        dynamic dShading = dStyle.GetObjectValue((int)transferSpec);

        dynamic mappingShape = App.StringIDToTypeID("mappingShape");
        dynamic dGloss = dStyle.GetObjectValue((int)mappingShape);

        dynamic solidFill = App.StringIDToTypeID("solidFill");
        dynamic dOverlay = effects.GetObjectValue((int)solidFill);

        dynamic highlightColor = App.StringIDToTypeID("highlightColor");
        dynamic Highlight = dStyle.GetObjectValue((int)highlightColor);

        m_Name = (string)m_Normal.Name;
        // Selects the blend mode by its position in EPsBlendMode's value array, not by its numeric
        // value; an out-of-range index throws.
        m_Blend = Enum.GetValues(typeof(EPsBlendMode)).GetValue(Convert.ToInt32((int)m_Normal.BlendMode));
        m_Opacity = Convert.ToDouble(Math.Round((((double)m_Normal.Opacity))));
        m_Scale = Convert.ToDouble(effects.GetDouble((int)App.CharIDToTypeID("Scl ")));
        m_Shape = (EShape)Enum.ToObject(typeof(EShape), dStyle.GetEnumerationValue((int)App.StringIDToTypeID("bevelTechnique")));
        int style = (int)dStyle.GetEnumerationValue((int)App.StringIDToTypeID("bevelStyle"));
        // Branches on how many digits the bevelStyle ID has: 1234 reads the style from the frameFX
        // descriptor, while 12345 is used directly as the EBevel value.
        if (style.ToString().Length <= 4)
        {
            dynamic frameFX = App.StringIDToTypeID("frameFX");
            dynamic emboss = effects.GetObjectValue((int)frameFX);
            m_Bevel = (EBevel)Enum.ToObject(typeof(EBevel), emboss.GetEnumerationValue((int)App.StringIDToTypeID("style")));
        }
        else
        {
            m_Bevel = (EBevel)Enum.ToObject(typeof(EBevel), style);
        }
        m_Depth = dStyle.GetUnitDoubleValue((int)App.CharIDToTypeID("srgR"));
        m_Contrast = dStyle.GetUnitDoubleValue((int)App.CharIDToTypeID("hglO"));
        m_Size = dStyle.GetDouble((int)App.StringIDToTypeID("blur"));
        m_Slant = (ESlant)Enum.ToObject(typeof(ESlant), dStyle.GetEnumerationValue((int)App.StringIDToTypeID("bevelDirection")));
        m_BevelCurveType = PhotoshopCustomFunctions.ConvertToSafeCurve(dShading.GetString((int)App.StringIDToTypeID("name")));
        m_bAntiAliasGloss = dStyle.GetBoolean((int)App.StringIDToTypeID("antialiasGloss"));
        m_Softness = dStyle.GetUnitDoubleValue((int)App.StringIDToTypeID("softness"));
        m_bUseContour = dStyle.GetBoolean((int)App.StringIDToTypeID("useShape"));
        // A named gloss contour is preferred; if reading the name throws, the curve list is
        // attempted and m_Curve becomes "Custom" whether or not that read succeeds.
        try
        {
            m_Curve = PhotoshopCustomFunctions.ConvertToSafeCurve(dGloss.GetString((int)App.StringIDToTypeID("name")));
        }
        catch (COMException)
        {
            try
            {
                crv = dGloss.GetList((int)App.StringIDToTypeID("curve"));
            }
            catch (COMException)
            {

            }
            m_Curve = "Custom";
        }
        // The Boolean is stored as byte 1 or 0.
        m_AntiAlias = dStyle.GetBoolean((int)App.CharIDToTypeID("AntA")) ? (byte)1 : (byte)0;
        m_Falloff = Convert.ToDouble(dStyle.GetUnitDoubleValue((int)App.StringIDToTypeID("inputRange")));
        m_bUseBump = dStyle.GetBoolean((int)(App.StringIDToTypeID("useTexture")));
        m_PlaneFill = dOverlay.GetUnitDoubleValue((int)App.CharIDToTypeID("Opct"));
        // Blue component divided by 25, e.g. 250 gives 10.
        m_ZFactor = Highlight.GetUnitDoubleValue((int)App.StringIDToTypeID("blue")) / 25;
    }
}
