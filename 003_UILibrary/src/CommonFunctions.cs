using System;
using System.IO;

namespace UILibrary
{
    public static partial class CommonFunctions
    {
        /// <summary>
        /// The program's folder, ending with a separator.
        /// </summary>
        public static string GetApplicationRoot()
        {
            return AppDomain.CurrentDomain.BaseDirectory.TrimEnd('\\', '/') + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// The folder "script" beside the program, which holds presets, textures and the scripts.
        /// </summary>
        public static string GetScriptRoot()
        {
            return GetApplicationRoot() + "script";
        }
    }
}
