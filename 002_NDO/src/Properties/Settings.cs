using System.Configuration;

namespace NDO.Properties
{
    /// <summary>
    /// The panel's user settings. The Default* values are the normal's factory defaults
    /// (NormalObject.SetFactoryDefaultProperties); the *ViewVisibility flags say which view the
    /// panel shows. Save() keeps them for the next start.
    /// </summary>
    public sealed partial class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoCreateNormal
        {
            get { return (bool)this["AutoCreateNormal"]; }
            set { this["AutoCreateNormal"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool CreateInSculptMode
        {
            get { return (bool)this["CreateInSculptMode"]; }
            set { this["CreateInSculptMode"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoSelectSculptLayers
        {
            get { return (bool)this["AutoSelectSculptLayers"]; }
            set { this["AutoSelectSculptLayers"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AutoZip
        {
            get { return (bool)this["AutoZip"]; }
            set { this["AutoZip"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool SaveOriginalLayer
        {
            get { return (bool)this["SaveOriginalLayer"]; }
            set { this["SaveOriginalLayer"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool RedrawTweaks
        {
            get { return (bool)this["RedrawTweaks"]; }
            set { this["RedrawTweaks"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Is3DPaintMode
        {
            get { return (bool)this["Is3DPaintMode"]; }
            set { this["Is3DPaintMode"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ToggleOpenGL
        {
            get { return (bool)this["ToggleOpenGL"]; }
            set { this["ToggleOpenGL"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsTileable
        {
            get { return (bool)this["IsTileable"]; }
            set { this["IsTileable"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool NoEdgeBevel
        {
            get { return (bool)this["NoEdgeBevel"]; }
            set { this["NoEdgeBevel"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SixteenBit
        {
            get { return (bool)this["SixteenBit"]; }
            set { this["SixteenBit"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool KeepIntermediateMaps
        {
            get { return (bool)this["KeepIntermediateMaps"]; }
            set { this["KeepIntermediateMaps"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowBWDialog
        {
            get { return (bool)this["ShowBWDialog"]; }
            set { this["ShowBWDialog"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool FlipX
        {
            get { return (bool)this["FlipX"]; }
            set { this["FlipX"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool FlipY
        {
            get { return (bool)this["FlipY"]; }
            set { this["FlipY"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ReverseRGB
        {
            get { return (bool)this["ReverseRGB"]; }
            set { this["ReverseRGB"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("16")]
        public int Dilation
        {
            get { return (int)this["Dilation"]; }
            set { this["Dilation"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("16")]
        public int SculptRadius
        {
            get { return (int)this["SculptRadius"]; }
            set { this["SculptRadius"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("2048")]
        public int DocumentWidth
        {
            get { return (int)this["DocumentWidth"]; }
            set { this["DocumentWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("2048")]
        public int DocumentHeight
        {
            get { return (int)this["DocumentHeight"]; }
            set { this["DocumentHeight"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Gaussian")]
        public string TweakingCurve
        {
            get { return (string)this["TweakingCurve"]; }
            set { this["TweakingCurve"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(@"presets\NormalPresets")]
        public string NormalPresetPath
        {
            get { return (string)this["NormalPresetPath"]; }
            set { this["NormalPresetPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue(@"presets\AmbientOcclusion")]
        public string AmbientOcclusionPresetPath
        {
            get { return (string)this["AmbientOcclusionPresetPath"]; }
            set { this["AmbientOcclusionPresetPath"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("psNormalBlend")]
        public string DefaultBlend
        {
            get { return (string)this["DefaultBlend"]; }
            set { this["DefaultBlend"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double DefaultOpacity
        {
            get { return (double)this["DefaultOpacity"]; }
            set { this["DefaultOpacity"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double DefaultScale
        {
            get { return (double)this["DefaultScale"]; }
            set { this["DefaultScale"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Smooth")]
        public string DefaultShape
        {
            get { return (string)this["DefaultShape"]; }
            set { this["DefaultShape"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Inner")]
        public string DefaultBevel
        {
            get { return (string)this["DefaultBevel"]; }
            set { this["DefaultBevel"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1000")]
        public double DefaultDepth
        {
            get { return (double)this["DefaultDepth"]; }
            set { this["DefaultDepth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("68")]
        public double DefaultContrast
        {
            get { return (double)this["DefaultContrast"]; }
            set { this["DefaultContrast"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8")]
        public double DefaultSize
        {
            get { return (double)this["DefaultSize"]; }
            set { this["DefaultSize"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Up")]
        public string DefaultSlant
        {
            get { return (string)this["DefaultSlant"]; }
            set { this["DefaultSlant"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Linear")]
        public string DefaultBevelCurveType
        {
            get { return (string)this["DefaultBevelCurveType"]; }
            set { this["DefaultBevelCurveType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DefaultAntiAliasGloss
        {
            get { return (bool)this["DefaultAntiAliasGloss"]; }
            set { this["DefaultAntiAliasGloss"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double DefaultSoftness
        {
            get { return (double)this["DefaultSoftness"]; }
            set { this["DefaultSoftness"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool DefaultUseContour
        {
            get { return (bool)this["DefaultUseContour"]; }
            set { this["DefaultUseContour"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Linear")]
        public string DefaultCurve
        {
            get { return (string)this["DefaultCurve"]; }
            set { this["DefaultCurve"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public double DefaultAntiAlias
        {
            get { return (double)this["DefaultAntiAlias"]; }
            set { this["DefaultAntiAlias"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("50")]
        public double DefaultFalloff
        {
            get { return (double)this["DefaultFalloff"]; }
            set { this["DefaultFalloff"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DefaultUseBump
        {
            get { return (bool)this["DefaultUseBump"]; }
            set { this["DefaultUseBump"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double DefaultPlaneFill
        {
            get { return (double)this["DefaultPlaneFill"]; }
            set { this["DefaultPlaneFill"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public double DefaultZFactor
        {
            get { return (double)this["DefaultZFactor"]; }
            set { this["DefaultZFactor"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool NormalViewVisibility
        {
            get { return (bool)this["NormalViewVisibility"]; }
            set { this["NormalViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AmbientOcclusionViewVisibility
        {
            get { return (bool)this["AmbientOcclusionViewVisibility"]; }
            set { this["AmbientOcclusionViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool ManualNormalCreationViewVisibility
        {
            get { return (bool)this["ManualNormalCreationViewVisibility"]; }
            set { this["ManualNormalCreationViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UncontainedViewVisibility
        {
            get { return (bool)this["UncontainedViewVisibility"]; }
            set { this["UncontainedViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool LayerSetViewVisibility
        {
            get { return (bool)this["LayerSetViewVisibility"]; }
            set { this["LayerSetViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool CreateDocumentViewVisibility
        {
            get { return (bool)this["CreateDocumentViewVisibility"]; }
            set { this["CreateDocumentViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool PhotographOptionsViewVisibility
        {
            get { return (bool)this["PhotographOptionsViewVisibility"]; }
            set { this["PhotographOptionsViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool NoBevelOptionsViewVisibility
        {
            get { return (bool)this["NoBevelOptionsViewVisibility"]; }
            set { this["NoBevelOptionsViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DiffuseViewVisibility
        {
            get { return (bool)this["DiffuseViewVisibility"]; }
            set { this["DiffuseViewVisibility"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DisplacementViewVisibility
        {
            get { return (bool)this["DisplacementViewVisibility"]; }
            set { this["DisplacementViewVisibility"] = value; }
        }
    }
}
