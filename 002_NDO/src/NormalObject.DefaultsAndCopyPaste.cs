/*
 * Keeps the normal-map style settings of a NormalObject in step with three sources: the persisted
 * application settings, fixed presets, and a copied settings list. SetDefaultProperties fills the
 * fields from Properties.Settings.Default, and OverwriteDefaultProperties writes the current
 * fields back into those same settings. The three preset methods assign fixed values and then call
 * ApplyMultiNormalProperties or ApplyNormalProperties, chosen by m_IsMultiNormal. CopySettings and
 * PasteSettings exchange the same nineteen fields as a positional List<object>, so both must keep
 * one order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.CSharp;
using UILibrary;

namespace NDO
{
    public partial class NormalObject
    {
        #region logic
        #region default methods

        public void SetDefaultProperties()
        {
            // A fresh identifier is generated on every call, so running this on an existing object
            // also changes its identity.
            m_GUID = ShortGuid.NewGuid();

            m_EditMode = EEditMode.Normal;
            
            // The host application is reached late-bound through dynamic, so member names are
            // resolved only at run time. When any document is open, the name is taken from the
            // active layer of the active document; otherwise the root type's name is used.
            m_Name = ((dynamic)EvvezoPSWrapper.App).Documents.Count > 0
                ? ((dynamic)EvvezoPSWrapper.App).ActiveDocument.ActiveLayer.Name
                : m_RootType.ToString();
            // The parse ignores case and throws ArgumentException if the stored text is not a
            // member name. OverwriteDefaultProperties stores enum names with ToString, so a value
            // it saved parses back here.
            m_Blend = (EPsBlendMode) Enum.Parse(typeof(EPsBlendMode), Properties.Settings.Default.DefaultBlend, true);
            m_Opacity = Properties.Settings.Default.DefaultOpacity;
            m_Scale = Properties.Settings.Default.DefaultScale;
            m_Shape = (EShape) Enum.Parse(typeof(EShape), Properties.Settings.Default.DefaultShape, true);
            m_Bevel = (EBevel) Enum.Parse(typeof(EBevel), Properties.Settings.Default.DefaultBevel, true);
            m_Depth = Properties.Settings.Default.DefaultDepth;
            m_Contrast = Properties.Settings.Default.DefaultContrast;
            m_Size = Properties.Settings.Default.DefaultSize;
            m_Slant = (ESlant) Enum.Parse(typeof(ESlant), Properties.Settings.Default.DefaultSlant, true);
            m_BevelCurveType = Properties.Settings.Default.DefaultBevelCurveType;
            m_bAntiAliasGloss = Properties.Settings.Default.DefaultAntiAliasGloss;
            m_Softness = Properties.Settings.Default.DefaultSoftness;
            m_bUseContour = Properties.Settings.Default.DefaultUseContour;
            m_Curve = Properties.Settings.Default.DefaultCurve;
            m_AntiAlias = Properties.Settings.Default.DefaultAntiAlias;
            m_Falloff = Properties.Settings.Default.DefaultFalloff;
            m_bUseBump = Properties.Settings.Default.DefaultUseBump;
            m_PlaneFill = Properties.Settings.Default.DefaultPlaneFill;
            m_ZFactor = Properties.Settings.Default.DefaultZFactor;
        }

        public void OverwriteDefaultProperties()
        {
            // Enums are saved by name rather than by number to match the Enum.Parse calls in
            // SetDefaultProperties. The identifier, name and edit mode are not saved.
            Properties.Settings.Default.DefaultBlend = m_Blend.ToString();
            Properties.Settings.Default.DefaultOpacity = m_Opacity;
            Properties.Settings.Default.DefaultScale = m_Scale;
            Properties.Settings.Default.DefaultShape = m_Shape.ToString();
            Properties.Settings.Default.DefaultBevel = m_Bevel.ToString();
            Properties.Settings.Default.DefaultDepth = m_Depth;
            Properties.Settings.Default.DefaultContrast = m_Contrast;
            Properties.Settings.Default.DefaultSize = m_Size;
            Properties.Settings.Default.DefaultSlant = m_Slant.ToString();
            Properties.Settings.Default.DefaultBevelCurveType = m_BevelCurveType;
            Properties.Settings.Default.DefaultAntiAliasGloss = m_bAntiAliasGloss;
            Properties.Settings.Default.DefaultSoftness = m_Softness;
            Properties.Settings.Default.DefaultUseContour = m_bUseContour;
            Properties.Settings.Default.DefaultCurve = m_Curve;
            Properties.Settings.Default.DefaultAntiAlias = m_AntiAlias;
            Properties.Settings.Default.DefaultFalloff = m_Falloff;
            Properties.Settings.Default.DefaultUseBump = m_bUseBump;
            Properties.Settings.Default.DefaultPlaneFill = m_PlaneFill;
            Properties.Settings.Default.DefaultZFactor = m_ZFactor;
        }
        #endregion

        #region factory methods

        public void SetFactoryDefaultProperties()
        {
            // Unlike SetDefaultProperties, this preset leaves the identifier, name and edit mode
            // as they are and ignores the saved defaults. It sets every style field that
            // SetDefaultProperties sets.
            m_Blend = EPsBlendMode.psNormalBlend;
            m_Opacity =  100.0;
            m_Scale = 100.0;
            m_Shape = EShape.Smooth;
            m_Bevel =  EBevel.Inner;
            m_Depth =  1000.0;
            m_Contrast =  68.0;
            m_Size =  8.0;
            m_Slant =  ESlant.Up;
            m_BevelCurveType = @"Linear";
            m_bAntiAliasGloss =  false;
            m_Softness =  0.0;
            m_bUseContour =  true;
            m_Curve =  "Linear";
            m_AntiAlias =  0.0;
            m_Falloff =  50.0;
            m_bUseBump =  false;
            m_PlaneFill =  100.0;
            m_ZFactor = 1.0d;

            // Runs only after all fields are assigned, so the apply routine sees the complete
            // preset.
            if (m_IsMultiNormal)
                ApplyMultiNormalProperties();
            else ApplyNormalProperties();
        }

        /// <summary>
        /// This preset is softer than the factory one: depth 220 instead of 1000, softness 16, a
        /// "Half Round" curve and falloff 100. It leaves m_Size, m_Slant, m_PlaneFill and m_ZFactor
        /// at their current values.
        /// </summary>
        public void SetSoftNormal()
        {
            m_Blend = EPsBlendMode.psNormalBlend;
            m_Opacity = 100.0;
            m_Scale = 100.0;
            m_Shape = EShape.Smooth;
            m_Bevel = EBevel.Inner;
            m_Depth = 220.0;
            m_Contrast = 68.0;
            m_BevelCurveType = @"Linear";
            m_bAntiAliasGloss = false;
            m_Softness = 16.0;
            m_bUseContour = true;
            m_Curve = "Half Round";
            m_AntiAlias = 0.0;
            m_Falloff = 100.0;
            m_bUseBump = false;

            if (m_IsMultiNormal)
                ApplyMultiNormalProperties();
            else ApplyNormalProperties();
        }

        /// <summary>
        /// This preset uses the ChiseledShallow shape with depth 999. It does not assign m_Bevel,
        /// m_Size, m_Slant, m_PlaneFill or m_ZFactor, so those keep whatever values were set
        /// before.
        /// </summary>
        public void SetHardSurfaceNormal()
        {
            m_Blend = EPsBlendMode.psNormalBlend;
            m_Opacity = 100.0;
            m_Scale = 100.0;
            m_Shape = EShape.ChiseledShallow;
            
            m_Depth = 999.0;
            m_Contrast = 68.0;
            m_BevelCurveType = @"Linear";
            m_bAntiAliasGloss = false;
            m_Softness = 0.0;
            m_bUseContour = true;
            m_Curve = "Linear";
            m_AntiAlias = 0.0;
            m_Falloff = 50.0;
            m_bUseBump = false;

            if (m_IsMultiNormal)
                ApplyMultiNormalProperties();
            else ApplyNormalProperties();
        }
        #endregion

        #region copy paste methods

        /// <summary>
        /// Value-type fields are boxed into a nineteen-item list whose positions are the only key
        /// PasteSettings uses. Adding or reordering an entry here means changing the matching index
        /// in PasteSettings.
        /// </summary>
        public List<object> CopySettings()
        {
            return new List<object>()
            {
                m_Blend,
                m_Opacity,
                m_Scale,
                m_Shape,
                m_Bevel,
                m_Depth,
                m_Contrast,
                m_Size,
                m_Slant,
                m_BevelCurveType,
                m_bAntiAliasGloss,
                m_Softness,
                m_bUseContour,
                m_Curve,
                m_AntiAlias,
                m_Falloff,
                m_bUseBump,
                m_PlaneFill,
                m_ZFactor
            };
        }

        /// <summary>
        /// The list must hold at least nineteen items in CopySettings order, or indexing throws
        /// ArgumentOutOfRangeException. Each cast goes through dynamic, so an item of an unsuitable
        /// type fails only at run time.
        /// </summary>
        public void PasteSettings(List<object> settingsObject)
        {
            // Hack to avoid adding normal adjusment layer crushing the other others types normal
            m_Blend = ((dynamic)settingsObject[0] == EPsBlendMode.psDissolve) ? (object)EPsBlendMode.psNormalBlend : (object)settingsObject[0];
            m_Opacity = (double)(dynamic) settingsObject[1];
            m_Scale = (double)(dynamic) settingsObject[2];
            m_Shape = (EShape)(dynamic) settingsObject[3];
            m_Bevel = (EBevel)(dynamic) settingsObject[4];
            m_Depth = (double)(dynamic) settingsObject[5];
            m_Contrast = (double)(dynamic) settingsObject[6];
            m_Size = (double)(dynamic) settingsObject[7];
            m_Slant = (ESlant)(dynamic) settingsObject[8];
            m_BevelCurveType = (string)(dynamic) settingsObject[9];
            m_bAntiAliasGloss = (bool)(dynamic) settingsObject[10];
            m_Softness = (double)(dynamic) settingsObject[11];
            m_bUseContour = (bool)(dynamic) settingsObject[12];
            m_Curve = (string)(dynamic) settingsObject[13];
            m_AntiAlias = (double)(dynamic) settingsObject[14];
            m_Falloff = (double)(dynamic)settingsObject[15];
            m_bUseBump = (bool)(dynamic)settingsObject[16];
            m_PlaneFill = (double)(dynamic)settingsObject[17];
            m_ZFactor = (double)(dynamic)settingsObject[18];

            // Opacity and Blend are assigned through their properties after the fields, so those
            // setters run for these two values only. Blend is parsed back from the name of
            // m_Blend, ignoring case. For example, a copied psDissolve has already become
            // psNormalBlend here, so Blend receives psNormalBlend.
            Opacity = m_Opacity;
            Blend = (EPsBlendMode) Enum.Parse(typeof(EPsBlendMode), m_Blend.ToString(), true);
        }
        #endregion
        #endregion
    }
}
