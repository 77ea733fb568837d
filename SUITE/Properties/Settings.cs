using System.Configuration;

namespace SUITE.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The 3D previewer's program. It is an outside program; while this is empty or names no
        /// file, no previewer is started.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string PreviewerPath
        {
            get { return (string)this["PreviewerPath"]; }
            set { this["PreviewerPath"] = value; }
        }
    }
}
