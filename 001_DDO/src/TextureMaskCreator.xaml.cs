using System;
using System.IO;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// Dynamask: edits the material mask of one layer while its mask is painted in Photoshop
    /// (fully shaded in the 3D previewer, or quick). The mask is the layer's MaterialMask of
    /// Project.xml (the Default preset for a layer without one), kept while editing in the "ui"
    /// runtime folder as MaterialMask.xml. Apply commits it and Discard drops the edits; both
    /// end the paint mode and close the window.
    /// </summary>
    public partial class TextureMaskCreator : Window
    {
        /// <summary>
        /// The layer whose mask is edited.
        /// </summary>
        public string m_Name;

        /// <summary>
        /// Refresh DDO's layer list when the window closes.
        /// </summary>
        public bool m_PopulateDDOOnClose = true;

        /// <summary>
        /// The mask shown and edited; its Document is the MaterialMask XmlDocument.
        /// </summary>
        public XmlDataProvider MaterialMaskProvider;

        private readonly string m_MapType;
        private readonly bool m_SimpleMask;

        /// <param name="isGroup">"true" for a group, "false" for a layer, as the script takes it.</param>
        /// <param name="simpleMask">Quick painting instead of fully shaded 3D painting.</param>
        public TextureMaskCreator(string layerName, string mapType, string isGroup, bool simpleMask)
        {
            InitializeComponent();
            m_Name = layerName;
            m_MapType = mapType;
            m_SimpleMask = simpleMask;
            LayerText.Text = layerName + " (" + mapType + ")";

            MaterialMaskProvider = (XmlDataProvider)Resources["MaterialMaskProvider"];
            MaterialMaskProvider.Document = LoadLayerMask(layerName, 0);

            Properties.Settings.Default.MaskPaintLayer = layerName;
            if (!simpleMask)
            {
                Properties.Settings.Default.Is3DPaintMode = true;
                Properties.Settings.Default.ActiveLayer = layerName;
            }
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "EditMask(" + isGroup + ", " + simpleMask.ToString().ToLower() + ", '" + DDOStyles.ToScriptString(layerName) + "', '" + DDOStyles.ToScriptString(mapType) + "');", true, false, false, "Preparing...", 30);
        }

        /// <summary>
        /// The mask of the layer named "&lt;name&gt; [&lt;key&gt;]" from the Project.xml beside the
        /// active document, or the Default preset with this ID influence when it has none. It is
        /// also written to the "ui" runtime folder as MaterialMask.xml, where the mask rows edit it.
        /// </summary>
        internal static XmlDocument LoadLayerMask(string layerName, double idInfluence)
        {
            XmlDocument mask = new XmlDocument();
            try
            {
                string project = Path.Combine(Path.GetDirectoryName(PhotoshopCustomFunctions.GetActiveDocumentFullName()), "Project.xml");
                int bracketIndex = layerName.LastIndexOf(" [");
                if (bracketIndex != -1 && File.Exists(project))
                {
                    XmlDocument projectDocument = new XmlDocument();
                    projectDocument.InnerXml = File.ReadAllText(project);
                    string key = layerName.Substring(bracketIndex + 2, layerName.Length - 1 - (bracketIndex + 2));
                    XmlNode maskNode = projectDocument.GetElementsByTagName(key)[0]?.SelectSingleNode("MaterialMask");
                    if (maskNode != null)
                    {
                        mask.InnerXml = maskNode.OuterXml;
                    }
                }
            }
            catch (Exception e)
            {
                CommonFunctions.Log("Mask of " + layerName + " not read: " + e.Message);
            }
            if (mask.DocumentElement == null)
            {
                mask.InnerXml = File.ReadAllText(CommonFunctions.GetScriptRoot() + "\\presets\\Material Masks\\Default.xml");
                mask.FirstChild.SelectSingleNode("IDInfluence").InnerText = idInfluence.ToString();
            }
            mask.Save(CommonFunctions.GetRuntimePath("ui") + "\\MaterialMask.xml");
            return mask;
        }

        /// <summary>
        /// Commits the edited mask to the layer (previewed in the 3D previewer when asked) and
        /// closes.
        /// </summary>
        public void CreateMask(bool withPreview)
        {
            XmlDocument mask = MaterialMaskProvider.Document;
            mask.Save(CommonFunctions.GetRuntimePath("ui") + "\\MaterialMask.xml");
            string data = DDOStyles.ToScriptString(mask.OuterXml);
            string redraw = (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower();
            string create = withPreview
                ? "CreateMaterialMaskWithPreview('" + data + "', " + redraw + ", " + m_SimpleMask.ToString().ToLower() + ", '" + DDOStyles.ToScriptString(m_Name) + "', '" + DDOStyles.ToScriptString(m_MapType) + "')"
                : "CreateMaterialMask('" + data + "', false)";
            DDOStyles.SelectMaskDocument();
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "UpdateIDMask(new XML('" + data + "')); " + create, true, false, false, "Creating...", 30);
            DDOStyles.ExportIfCrossApp(false);
            Close();
        }

        /// <summary>
        /// Drops the edits and closes.
        /// </summary>
        public void ExitWindow()
        {
            Close();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            CreateMask(true);
        }

        private void Discard_Click(object sender, RoutedEventArgs e)
        {
            ExitWindow();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (Properties.Settings.Default.Is3DPaintMode)
            {
                CommonFunctions.DoJavaScript("funcLib/BaseFunctions.jsx", "Exit3DPaintMode();", "Exit mask");
            }
            Properties.Settings.Default.Is3DPaintMode = false;
            Properties.Settings.Default.ActiveLayer = "";
            Properties.Settings.Default.MaskPaintLayer = null;
            Properties.Settings.Default.PerformancePaintMode = false;
            if (m_PopulateDDOOnClose)
            {
                ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
                ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
            }
        }
    }
}
