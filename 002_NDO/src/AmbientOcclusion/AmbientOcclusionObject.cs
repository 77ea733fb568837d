/*
 * Holds the settings of an ambient occlusion layer set in the host application's active document,
 * which is reached through a dynamic App object. The settings are filled from defaults, from a
 * Default.xml preset, from an XML element, or from the active layer. Initialize creates the
 * scaler, sets defaults, generates the layer group and applies the settings to it; Render only
 * reapplies them.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using UILibrary;


namespace NDO.AmbientOcclusion
{
    public partial class AmbientOcclusionObject
    {
        private dynamic m_App;
        private object crv;

        private ShortGuid m_GUID;
        private dynamic m_Blend;
        private double m_Opacity;
        private string m_Name;
        private dynamic m_AOLayerSet;
        private bool m_bUseShadow;
        private double m_ShadowOpacity;
        private double m_Distance;
        private double m_ShadowSpread;
        private double m_Blur;
        private double m_ShadowNoise;
        private bool m_bShadowAntiAlias;
        private string m_Curve;

        /// <summary>
        /// The App object is fetched from EvvezoPSWrapper on first use and then cached in m_App.
        /// </summary>
        public dynamic App { get { if (m_App == null) m_App = EvvezoPSWrapper.App; return m_App; } }

        public AmbientOcclusionObject(bool _initialize)
        {
            if (_initialize)
            {
                // The document's width and height are read before the preset is applied, and the
                // canvas is resized back if the width afterwards differs.
                string sPresetPath = EvvezoPSWrapper.GetScriptRoot() + @"\" + Properties.Settings.Default.AmbientOcclusionPresetPath + @"\Default.xml";

                //Get heightmap dimensions
                int iWidth = (int)App.ActiveDocument.Width, iHeight = (int)App.ActiveDocument.Height;

                //Initialize params
                ApplyPreset(sPresetPath);

                //Apply correct dimensions
                if ((int)App.ActiveDocument.Width != iWidth)
                    App.ActiveDocument.ResizeCanvas(iWidth, iHeight, 5);
            }
            else
            {
                // Only default values are set here; the document is not touched.
                SetDefaultProperties();
            }
            
        }
        public AmbientOcclusionObject(Object _layerSet)
        {
            // The active layer is taken as the layer set; if reading its properties throws, the
            // error is shown and m_AOLayerSet is reset to null.
            m_AOLayerSet = App.ActiveDocument.ActiveLayer;
            try
            {
                GetAOProperties();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                m_AOLayerSet = null;
            }
        }

        public void Initialize()
        {
            // Defaults must come before Generate, because the group is built from the GUID and
            // name they set.
            CAmbientOcclusionScaler.CreateScaler();
            SetDefaultProperties();
            m_AOLayerSet = CAmbientOcclusionGroup.Generate(m_GUID, m_Name);
            ApplyAOProperties();
        }

        public void Render()
        {
            ApplyAOProperties();
        }

        public void SetDefaultProperties()
        {
            // Each call assigns a fresh GUID.
            m_GUID = ShortGuid.NewGuid();
            m_Name = "Occlusion layer";
            m_Opacity = 50;
            m_Blend = "Normal";
            m_Distance = 5;
            m_Blur = 10;
            m_Curve = "Linear";
        }

        /// <summary>
        /// A missing Blend, Opacity, Distance or Blur element makes the parse throw. Numbers are
        /// parsed with the invariant culture, and Blend ignores case.
        /// </summary>
        private void SetAOProperties(XElement _xElement)
        {
            // Name and Curve are cast straight to string, so a missing element yields null instead
            // of throwing.
            m_Name = (string)_xElement.Element("Name");
            // m_Blend is dynamic, so it holds a string after SetDefaultProperties and an
            // EPsBlendMode value after this parse.
            m_Blend = (EPsBlendMode)Enum.Parse(typeof(EPsBlendMode), (string)_xElement.Element("Blend"), true);
            m_Opacity = double.Parse((string)_xElement.Element("Opacity"), System.Globalization.CultureInfo.InvariantCulture);
            m_Distance = double.Parse((string)_xElement.Element("Distance"), System.Globalization.CultureInfo.InvariantCulture);
            m_Blur = double.Parse((string)_xElement.Element("Blur"), System.Globalization.CultureInfo.InvariantCulture);
            m_Curve = (string)_xElement.Element("Curve");
        }        
    }
}
