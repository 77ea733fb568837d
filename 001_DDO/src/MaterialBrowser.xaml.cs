using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Xml;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// Lists the library materials and applies the chosen one to the active layer. The library is
    /// presets\Materials in the shared folder and under the script root: &lt;MaterialID&gt;.xml,
    /// whose root element carries PhysicalID, Variation, Albedo and Specular, beside its
    /// thumbnail &lt;MaterialID&gt;_32.jpg. A material of the shared folder hides one of the same ID
    /// under the script root.
    /// </summary>
    public partial class MaterialBrowser : Window
    {
        /// <summary>
        /// One material of the library.
        /// </summary>
        public class LibraryMaterial
        {
            public string MaterialID { get; set; }
            public string PhysicalID { get; set; }
            public string Variation { get; set; }
            public string Albedo { get; set; }
            public string Specular { get; set; }
            public string Thumbnail { get; set; }
        }

        private readonly string m_ColorID;
        private readonly string m_PhysicalID;
        private readonly string m_Variation;
        private readonly bool m_MaskToID;

        /// <summary>
        /// Browses the materials of a physical ID for the ID color picked in the previewer; the
        /// chosen one goes to the active layer, masked to that color when maskToID is set.
        /// selectedIndex is the row chosen at first.
        /// </summary>
        public MaterialBrowser(int selectedIndex, string physicalID, string colorID, string variation, bool maskToID)
        {
            InitializeComponent();
            m_PhysicalID = physicalID;
            m_ColorID = colorID;
            m_Variation = string.IsNullOrEmpty(variation) ? null : variation;
            m_MaskToID = maskToID;
            List<LibraryMaterial> materials = ReadLibrary().Where(m => m.PhysicalID == physicalID && (m_Variation == null || m.Variation == m_Variation)).ToList();
            FilterText.Text = physicalID + (m_Variation == null ? "" : " (" + m_Variation + ")") + "  #" + colorID;
            MaterialList.ItemsSource = materials;
            if (selectedIndex >= 0 && selectedIndex < materials.Count)
            {
                MaterialList.SelectedIndex = selectedIndex;
            }
        }

        /// <summary>
        /// Browses all materials to replace the active layer's material (materialID, chosen at
        /// first); with maskToID the layer is masked to nothing but the material's own ID.
        /// </summary>
        public MaterialBrowser(bool showAll, bool maskToID, string materialID)
        {
            InitializeComponent();
            m_MaskToID = maskToID;
            List<LibraryMaterial> materials = ReadLibrary();
            LibraryMaterial current = materials.FirstOrDefault(m => m.MaterialID == materialID);
            if (!showAll && current != null)
            {
                materials = materials.Where(m => m.PhysicalID == current.PhysicalID).ToList();
            }
            FilterText.Text = showAll ? "All materials" : current?.PhysicalID;
            MaterialList.ItemsSource = materials;
            MaterialList.SelectedItem = current;
        }

        /// <summary>
        /// The library materials, ordered by ID.
        /// </summary>
        public static List<LibraryMaterial> ReadLibrary()
        {
            var materials = new Dictionary<string, LibraryMaterial>();
            string[] folders =
            {
                CommonFunctions.GetScriptRoot() + "\\presets\\Materials\\",
                UILibrary.Properties.Settings.Default.SharedFolder + "\\presets\\Materials\\"
            };
            foreach (string folder in folders)
            {
                if (!Directory.Exists(folder))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(folder, "*.xml"))
                {
                    try
                    {
                        XmlDocument document = new XmlDocument();
                        document.Load(file);
                        XmlElement root = document.DocumentElement;
                        string id = Path.GetFileNameWithoutExtension(file);
                        string thumbnail = Path.Combine(Path.GetDirectoryName(file), id + "_32.jpg");
                        materials[id] = new LibraryMaterial
                        {
                            MaterialID = id,
                            PhysicalID = root.GetAttribute("PhysicalID"),
                            Variation = root.GetAttribute("Variation"),
                            Albedo = root.GetAttribute("Albedo"),
                            Specular = root.GetAttribute("Specular"),
                            Thumbnail = File.Exists(thumbnail) ? thumbnail : null
                        };
                    }
                    catch (Exception e)
                    {
                        CommonFunctions.Log("Material " + file + " not read: " + e.Message);
                    }
                }
            }
            return materials.Values.OrderBy(m => m.MaterialID).ToList();
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            LibraryMaterial material = MaterialList.SelectedItem as LibraryMaterial;
            if (material == null)
            {
                return;
            }
            string redraw = (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower();
            string is3DPaintMode = Properties.Settings.Default.Is3DPaintMode.ToString().ToLower();
            string activeLayer = DDOStyles.ToScriptString(Properties.Settings.Default.ActiveLayer);
            string script = "SwitchTexture('" + DDOStyles.ToScriptString(material.MaterialID) + "', 0, 0, 0, 0, " + redraw + ", 'null', null, false, false, " + is3DPaintMode + ", '" + activeLayer + "');";
            if (m_MaskToID)
            {
                // The mask starts from the default preset, fully driven by the ID, as a color
                // chosen from the layer's menu does.
                XmlDocument mask = new XmlDocument();
                mask.InnerXml = File.ReadAllText(CommonFunctions.GetScriptRoot() + "\\presets\\Material Masks\\Default.xml");
                mask.FirstChild.SelectSingleNode("IDInfluence").InnerText = "100";
                XmlElement id = mask.CreateElement("PhysicalID");
                id.InnerText = m_PhysicalID ?? material.PhysicalID;
                id.SetAttribute("Opacity", "100");
                id.SetAttribute("ColorID", m_ColorID ?? "");
                if (m_Variation != null)
                {
                    id.SetAttribute("Variation", m_Variation);
                }
                mask.FirstChild.SelectSingleNode("PhysicalIDs").AppendChild(id);
                script += " SwitchMask('" + DDOStyles.ToScriptString(mask.OuterXml) + "', " + redraw + ", " + is3DPaintMode + ", '" + activeLayer + "', true);";
            }
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", script, true, false, false, "Applying material...", 30);
            DDOStyles.ExportIfCrossApp(false);
            ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
            ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
