using System.Configuration;

namespace UILibrary.Properties
{
    /// <summary>
    /// The user settings the tools share: previewer state, the shared preset folder, the app that
    /// cross-app mode works with, and the panel position. Saved per user with Save().
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool PreviewerIsVisible
        {
            get { return (bool)this["PreviewerIsVisible"]; }
            set { this["PreviewerIsVisible"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool RedrawOnTweak
        {
            get { return (bool)this["RedrawOnTweak"]; }
            set { this["RedrawOnTweak"] = value; }
        }

        /// <summary>
        /// Folder holding the presets shared between machines (presets\Materials, presets\Workflow,
        /// ...). Empty until CommonFunctions.SolveSharedFolder picks one.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string SharedFolder
        {
            get { return (string)this["SharedFolder"]; }
            set { this["SharedFolder"] = value; }
        }

        /// <summary>
        /// Process name of the app that cross-app mode works with ("photoshop" outside it).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("photoshop")]
        public string CrossAppName
        {
            get { return (string)this["CrossAppName"]; }
            set { this["CrossAppName"] = value; }
        }

        /// <summary>
        /// Full file name of the last project loaded; readers take its folder.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("Project.xml")]
        public string LastFolderPath
        {
            get { return (string)this["LastFolderPath"]; }
            set { this["LastFolderPath"] = value; }
        }

        /// <summary>
        /// True while Photoshop's window is hidden.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool InvisiblePS
        {
            get { return (bool)this["InvisiblePS"]; }
            set { this["InvisiblePS"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double Top
        {
            get { return (double)this["Top"]; }
            set { this["Top"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double Left
        {
            get { return (double)this["Left"]; }
            set { this["Left"] = value; }
        }
    }
}
