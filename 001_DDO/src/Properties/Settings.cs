using System.Configuration;

namespace DDO.Properties
{
    /// <summary>
    /// DDO's user settings: the paint and cross-app modes, the export options and the link to the
    /// Unreal Editor plug-in. Saved per user with Save().
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// Name of the layer painted in 3D paint mode; the scripts take it to find that layer.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string ActiveLayer
        {
            get { return (string)this["ActiveLayer"]; }
            set { this["ActiveLayer"] = value; }
        }

        /// <summary>
        /// Layer in colour paint mode, or null while none is.
        /// </summary>
        [UserScopedSetting]
        public string ColorPaintLayer
        {
            get { return (string)this["ColorPaintLayer"]; }
            set { this["ColorPaintLayer"] = value; }
        }

        /// <summary>
        /// Document ID of the map that colour paint mode was entered from.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int ColorPaintChannelDocument
        {
            get { return (int)this["ColorPaintChannelDocument"]; }
            set { this["ColorPaintChannelDocument"] = value; }
        }

        /// <summary>
        /// Layer whose mask is being painted, or null while none is.
        /// </summary>
        [UserScopedSetting]
        public string MaskPaintLayer
        {
            get { return (string)this["MaskPaintLayer"]; }
            set { this["MaskPaintLayer"] = value; }
        }

        /// <summary>
        /// Export folder: a full path, or a folder name that is made beside the project.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Export")]
        public string Path
        {
            get { return (string)this["Path"]; }
            set { this["Path"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("8")]
        public string BitDepth
        {
            get { return (string)this["BitDepth"]; }
            set { this["BitDepth"] = value; }
        }

        /// <summary>
        /// Export size in percent of the maps' size ("50%").
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("100%")]
        public string Resolution
        {
            get { return (string)this["Resolution"]; }
            set { this["Resolution"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("bicubic")]
        public string ResampleType
        {
            get { return (string)this["ResampleType"]; }
            set { this["ResampleType"] = value; }
        }

        /// <summary>
        /// Prefix of the exported file names.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string OutName
        {
            get { return (string)this["OutName"]; }
            set { this["OutName"] = value; }
        }

        /// <summary>
        /// How exported file names end (the calibration script reads it).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Standard")]
        public string SuffixType
        {
            get { return (string)this["SuffixType"]; }
            set { this["SuffixType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("tga")]
        public string FileType
        {
            get { return (string)this["FileType"]; }
            set { this["FileType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("png")]
        public string MaskFileType
        {
            get { return (string)this["MaskFileType"]; }
            set { this["MaskFileType"] = value; }
        }

        /// <summary>
        /// Name given to the exported masks.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Mask")]
        public string MaskLayerName
        {
            get { return (string)this["MaskLayerName"]; }
            set { this["MaskLayerName"] = value; }
        }

        /// <summary>
        /// Base name of the export script in presets\Workflow (Default for Default.jsx).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Default")]
        public string Calibration
        {
            get { return (string)this["Calibration"]; }
            set { this["Calibration"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Is3DPaintMode
        {
            get { return (bool)this["Is3DPaintMode"]; }
            set { this["Is3DPaintMode"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsColorPaintMode
        {
            get { return (bool)this["IsColorPaintMode"]; }
            set { this["IsColorPaintMode"] = value; }
        }

        /// <summary>
        /// True while cross-app mode runs (Photoshop works behind the other app).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsInvisibleMode
        {
            get { return (bool)this["IsInvisibleMode"]; }
            set { this["IsInvisibleMode"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool IsTopmost
        {
            get { return (bool)this["IsTopmost"]; }
            set { this["IsTopmost"] = value; }
        }

        /// <summary>
        /// Hide Photoshop's window in cross-app mode.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool HidePS
        {
            get { return (bool)this["HidePS"]; }
            set { this["HidePS"] = value; }
        }

        /// <summary>
        /// Attach the tools' windows to the other app in cross-app mode.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool FuseWithApp
        {
            get { return (bool)this["FuseWithApp"]; }
            set { this["FuseWithApp"] = value; }
        }

        /// <summary>
        /// Keep the other app's window on top in cross-app mode.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool AppInPS
        {
            get { return (bool)this["AppInPS"]; }
            set { this["AppInPS"] = value; }
        }

        /// <summary>
        /// Talk to the Unreal Editor plug-in when the other app is the Unreal Editor.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool AllowUnrealConnection
        {
            get { return (bool)this["AllowUnrealConnection"]; }
            set { this["AllowUnrealConnection"] = value; }
        }

        /// <summary>
        /// Ask the Unreal Editor to import the export folder when cross-app mode starts.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool AlwaysPropagateUnrealContent
        {
            get { return (bool)this["AlwaysPropagateUnrealContent"]; }
            set { this["AlwaysPropagateUnrealContent"] = value; }
        }

        /// <summary>
        /// Copy the project's mesh into the export folder once.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CopyMeshOnExport
        {
            get { return (bool)this["CopyMeshOnExport"]; }
            set { this["CopyMeshOnExport"] = value; }
        }

        /// <summary>
        /// True while a mask is painted in quick (simple) mode.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool PerformancePaintMode
        {
            get { return (bool)this["PerformancePaintMode"]; }
            set { this["PerformancePaintMode"] = value; }
        }

        /// <summary>
        /// Address of the Unreal Editor plug-in's listener (this machine unless set).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("127.0.0.1")]
        public string UnrealHost
        {
            get { return (string)this["UnrealHost"]; }
            set { this["UnrealHost"] = value; }
        }

        /// <summary>
        /// Port of the Unreal Editor plug-in's listener.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("5115")]
        public int UnrealPort
        {
            get { return (int)this["UnrealPort"]; }
            set { this["UnrealPort"] = value; }
        }
    }
}
