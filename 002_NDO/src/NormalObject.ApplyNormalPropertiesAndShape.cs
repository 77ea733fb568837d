/*
 * Builds script text that sets directional bevels on the normal layer set and runs it through
 * App.DoJavaScript, and exposes this object's identity, root type, edit mode, shape settings and
 * name. Each apply method builds two versions of the same script. If EvvezoPSWrapper.Version
 * starts with "9", the plain text is run. Otherwise the script is passed as a quoted argument to
 * activeDocument.suspendHistory under a history name such as "Normal tweak". The edit mode picks
 * which bevels are set.
 */
using System;
using System.Text.RegularExpressions;
using UILibrary;

namespace NDO
{
    public partial class NormalObject
    {
        #region Member Properties

        /// <summary>
        /// In Normal mode the whole script comes from ApplyMultiNormalPropertiesJS. In other modes
        /// only the Front bevel is set, with an extra true argument, and then the shared
        /// SetDirectionalBevelJS tail follows.
        /// </summary>
        private void ApplyMultiNormalProperties()
        {
            if (m_EditMode == EEditMode.Normal)
            {
                string json = ApplyMultiNormalPropertiesJS();
                // Newlines, carriage returns and tabs become spaces because the script sits inside
                // a double-quoted string argument.
                string jsString = "activeDocument.suspendHistory(\"Normal tweak\",\"" + Regex.Replace(json, @"[\n\r\t]", " ") + "\");";

                App.DoJavaScript((EvvezoPSWrapper.Version.ToString().StartsWith("9") ? json : jsString));
            }
            else
            {
                string json = "SetDirectionalBevel('Front', 4, true); " + SetDirectionalBevelJS();
                string jsString = "activeDocument.suspendHistory(\"Sculpt normal tweak\",\"SetDirectionalBevel('Front', 4, true); " + Regex.Replace(SetDirectionalBevelJS(), @"[\n\r\t]", " ") + "\");";

                App.DoJavaScript((EvvezoPSWrapper.Version.ToString().StartsWith("9") ? json : jsString));
            }
        }

        /// <summary>
        /// Bevels go in this order with these indices: Front 4, Left 3, Right 2, Bottom 1, Top 0.
        /// The shared SetDirectionalBevelJS text is appended after them.
        /// </summary>
        private string ApplyNormalPropertiesJS()
        {
            return "SetDirectionalBevel('Front', 4); SetDirectionalBevel('Left', 3); SetDirectionalBevel('Right', 2); SetDirectionalBevel('Bottom', 1); SetDirectionalBevel('Top', 0); " + SetDirectionalBevelJS();
        }

        private void ApplyNormalProperties()
        {
            if (m_EditMode == EEditMode.Normal)
            {
                string json = ApplyNormalPropertiesJS();
                string jsString = "activeDocument.suspendHistory(\"Normal tweak\",\"" + Regex.Replace(json, @"[\n\r\t]", " ") + "\");";

                App.DoJavaScript((EvvezoPSWrapper.Version.ToString().StartsWith("9") ? json : jsString));
            }
            else
            {
                // Sculpt-style modes only reset the Front bevel. SetDirectionalBevelJS is called
                // once for each of the two strings.
                string json = "SetDirectionalBevel('Front', 4); " + SetDirectionalBevelJS();
                string jsString = "activeDocument.suspendHistory(\"Sculpt normal tweak\",\"SetDirectionalBevel('Front', 4); " + Regex.Replace(SetDirectionalBevelJS(), @"[\n\r\t]", " ") + "\");";

                App.DoJavaScript((EvvezoPSWrapper.Version.ToString().StartsWith("9") ? json : jsString));
            }
        }

        /// <summary>
        /// Ignores the edit mode and always sets only the Front bevel, recording the step under "Z
        /// tweak".
        /// </summary>
        private void ApplyZNormalProperties()
        {
            string json = "SetDirectionalBevel('Front', 4); " + SetDirectionalBevelJS();
            string jsString = "activeDocument.suspendHistory(\"Z tweak\",\"SetDirectionalBevel('Front', 4); " + Regex.Replace(SetDirectionalBevelJS(), @"[\n\r\t]", " ") + "\");";

            App.DoJavaScript((EvvezoPSWrapper.Version.ToString().StartsWith("9") ? json : jsString));
        }

        public bool IsMultiNormal { get { return m_IsMultiNormal; } }

        public ShortGuid GUID
        {
            get
            {
                return m_GUID;
            }
        }

        public ERootType NormalRootType
        {
            get
            {
                return m_RootType;
            }
        }

        public ERootType SourceRootType
        {
            get
            {
                // Reads the "rootType" property of the last layer in the set and parses it by
                // name. Enum.Parse throws if the text matches no ERootType member. An empty Layers
                // collection gives index -1.
                return (ERootType)Enum.Parse(typeof(ERootType), NDO.Normal.CNormalRoot.GetRootProperty(m_Normal.Layers[m_Normal.Layers.Count - 1], "rootType"));
            }
        }

        public EEditMode NormalEditMode
        {
            get
            {
                return m_EditMode;
            }
            set
            {
                m_EditMode = value;
            }
        }

        /// <summary>
        /// Returns the underlying dynamic layer set, so member calls on it are resolved at runtime.
        /// </summary>
        public dynamic LayerSet { get { return m_Normal; } }

        public EShape Shape
        {
            get { return m_Shape; }
            set
            {
                m_Shape = value;
            }
        }

        public ESlant Slant
        {
            get { return m_Slant; }
            set
            {
                m_Slant = value;
            }
        }

        public EBevel Bevel
        {
            get { return m_Bevel; }
            set
            {
                m_Bevel = value;
            }
        }

        public string Curve
        {
            get { return m_Curve; }
            set
            {
                m_Curve = value;
            }
        }

        public string Name
        {
            get
            {
                return m_Name;
            }
            set
            {
                // Renames the layer set and stores the assigned value in m_Name, so both names
                // match.
                m_Name = (string)(m_Normal.Name = value);
            }
        }

        #endregion
    }
}
