/*
 * Finds the data folder relative to the executable's location and keeps one process-wide list of
 * define strings shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace NDO.Data
{
    public class CnDoSettings : Object
    {
        private static string m_DataFolder = "";
        private static List<string> m_Defines = new List<string>();

        private static CultureInfo m_Culture = new CultureInfo("en-US");

        public CnDoSettings()
            : base()
        {
        }

        public static string DataReadPath
        {
            get
            {
                string assemblyPath = CEHWindowUtils.GetAssemblyExePath();
                // Tries one level above the path from GetAssemblyExePath first. If that folder is
                // absent, it falls back to a run folder four levels up without checking that it
                // exists. For an assembly path of C:\a\b\c\d\e, the two bases are C:\a\b\c\d\ and
                // C:\a\run\, each followed by m_DataFolder.
                string dataPath = Path.GetFullPath(assemblyPath + @"\..\") + m_DataFolder;
                if (Directory.Exists(dataPath) == false)
                {
                    dataPath = Path.GetFullPath(assemblyPath + @"\..\..\..\..\run\") + m_DataFolder;
                    return dataPath;
                }
                return dataPath;
            }
        }

        public static string DataWritePath
        {
            get
            {
                // Writes go to the same folder that reads resolve to, including the fallback.
                return DataReadPath;
            }
        }

        public static List<string> Defines
        {
            private set { }
            // Returns the static list itself, so items added through it are seen by every reader.
            // The private setter discards any value given to it.
            get
            {
                return m_Defines;
            }
        }

    }
}
