/*
 * Reads a layer's blend, bevel, emboss, contour and texture settings from Photoshop action
 * descriptors through late-bound dynamic calls and stores them in this object's fields. The edit
 * mode is set first, from the layer's visibility and a probe for effects. Every later value comes
 * from the layerEffects descriptor of the layer referenced by target.
 */
using System;
using UILibrary;

namespace NDO
{
    public partial class NormalObject
    {
        private void GetMultiNormalProperties()
        {
            dynamic layer = m_Normal.LayerSets[1];
            string guid = layer.Name;
            // Substring(1, Length - 1) drops only the first character of the layer name, and an
            // empty name would throw here.
            m_GUID = (ShortGuid)guid.Substring(1, guid.Length - 1);
            dynamic target = UILibrary.EvvezoPSWrapper.GetActionReference();
            // Adding the int 4 to the string gives the text "4" followed by m_GUID, and that
            // becomes the layer name this reference targets.
            target.PutName((int)App.StringIDToTypeID("layer"), 4 + (string)m_GUID);

            //get if sculpt
            if (!layer.Visible)
            {
                m_EditMode = EEditMode.Zip;
            }
            else
            {
                bool bSculpt = false;
                dynamic layerEffect = UILibrary.EvvezoPSWrapper.GetActionReference();
                // This probe uses the full layer name, including the character that was dropped
                // from m_GUID.
                layerEffect.PutName((int)App.StringIDToTypeID("layer"), guid);
                // Any exception from the lookup is swallowed. A layer with no readable
                // layerEffects leaves bSculpt false and gets Sculpt mode, while a successful read
                // gets Normal mode.
                try
                {
                    App.ExecuteActionGet(layerEffect).GetObjectValue((int)App.StringIDToTypeID("layerEffects"));
                    bSculpt = true;
                }
                catch
                {
                }
                if (!bSculpt)
                {
                    m_EditMode = EEditMode.Sculpt;
                }
                else
                {
                    m_EditMode = EEditMode.Normal;
                }
            }

            //get layerEffects for bevel and emboss
            dynamic layerEffects = App.ExecuteActionGet(target).GetObjectValue((int)App.StringIDToTypeID("layerEffects"));

            //Get Bevel And Emboss Properties
            dynamic layerEffectbevelEmboss = layerEffects.GetObjectValue((int)App.StringIDToTypeID("bevelEmboss"));
            dynamic transferSpec = layerEffectbevelEmboss.GetObjectValue((int)App.StringIDToTypeID("transferSpec"));
            dynamic mappingShape = layerEffectbevelEmboss.GetObjectValue((int)App.StringIDToTypeID("mappingShape"));
            dynamic solidFill = layerEffects.GetObjectValue((int)App.StringIDToTypeID("solidFill"));
            dynamic highlightColor = layerEffectbevelEmboss.GetObjectValue((int)App.StringIDToTypeID("highlightColor"));
            //Get Bevel Properties
            m_Name = m_Normal.Name;

            // The blend mode's integer is used as a position in the declared order of
            // EPsBlendMode, not as an enum value, so 2 selects the third declared member.
            m_Blend = Enum.GetValues(typeof(EPsBlendMode)).GetValue(System.Convert.ToInt32((int)m_Normal.BlendMode));
            m_Opacity = Math.Round(m_Normal.Opacity);
            m_Scale = layerEffects.GetDouble((int)App.CharIDToTypeID("Scl "));

            m_Shape = (EShape)Enum.ToObject(typeof(EShape), layerEffectbevelEmboss.GetEnumerationValue((int)App.StringIDToTypeID("bevelTechnique")));
            int bevelStyle = (int)layerEffectbevelEmboss.GetEnumerationValue((int)App.StringIDToTypeID("bevelStyle"));
            // The test counts decimal characters. A value such as 1234 takes the style from the
            // frameFX descriptor, while a five-digit value such as 12345 is cast straight to
            // EBevel.
            if (bevelStyle.ToString().Length <= 4)
            {
                dynamic frameFX = layerEffects.GetObjectValue((int)App.StringIDToTypeID("frameFX"));
                m_Bevel = (EBevel)Enum.ToObject(typeof(EBevel), frameFX.GetEnumerationValue((int)App.StringIDToTypeID("style")));
            }
            else
            {
                m_Bevel = (EBevel)Enum.ToObject(typeof(EBevel), bevelStyle);
            }

            m_Depth = layerEffectbevelEmboss.GetUnitDoubleValue((int)App.CharIDToTypeID("srgR"));
            m_Contrast = layerEffectbevelEmboss.GetUnitDoubleValue((int)App.CharIDToTypeID("hglO"));
            m_Size = layerEffectbevelEmboss.GetDouble((int)App.StringIDToTypeID("blur"));
            m_Slant = (ESlant)Enum.ToObject(typeof(ESlant), layerEffectbevelEmboss.GetEnumerationValue((int)App.StringIDToTypeID("bevelDirection")));
            m_BevelCurveType = PhotoshopCustomFunctions.ConvertToSafeCurve(transferSpec.GetString((int)App.StringIDToTypeID("name")));
            m_bAntiAliasGloss = layerEffectbevelEmboss.GetBoolean((int)App.StringIDToTypeID("antialiasGloss"));
            m_Softness = layerEffectbevelEmboss.GetUnitDoubleValue((int)App.StringIDToTypeID("softness"));
            m_bUseContour = layerEffectbevelEmboss.GetBoolean((int)App.StringIDToTypeID("useShape"));
            try
            {
                m_Curve = PhotoshopCustomFunctions.ConvertToSafeCurve(mappingShape.GetString((int)App.StringIDToTypeID("name")));
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // When the contour has no readable name, its point list is read into crv if
                // possible, and m_Curve becomes "Custom" whether or not that read succeeds.
                try
                {
                    crv = mappingShape.GetList((int)App.StringIDToTypeID("curve"));
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
                m_Curve = "Custom";
            }

            // The flag is stored as 1 or 0 rather than as a bool.
            m_AntiAlias = layerEffectbevelEmboss.GetBoolean((int)App.CharIDToTypeID("AntA")) ? 1 : 0;
            m_Falloff = layerEffectbevelEmboss.GetUnitDoubleValue((int)App.StringIDToTypeID("inputRange"));

            //Get Texture Properties
            m_bUseBump = layerEffectbevelEmboss.GetBoolean((int)App.StringIDToTypeID("useTexture"));
            m_PlaneFill = solidFill.GetUnitDoubleValue((int)App.CharIDToTypeID("Opct"));
            // The blue component is divided by 25, so a blue of 100 gives a ZFactor of 4.
            m_ZFactor = highlightColor.GetUnitDoubleValue((int)App.StringIDToTypeID("blue")) / 25;
        }
    }
}
