using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// Maps a layer's material mask to ID colors: it lists the ID colors of the active material
    /// (the Alphas of Project.xml, whose PBR choice can be changed there) and the IDs of the
    /// layer's mask (MaterialMask.xml in the "ui" runtime folder, as TextureMaskCreator keeps it).
    /// Adding a color rebuilds the layer's mask in Photoshop. Changes to the colors are saved to
    /// Project.xml when the window closes.
    /// </summary>
    public partial class MaterialMaskIDMapper : Window
    {
        public bool m_QuickPreview;
        public string m_Name;
        public string m_MapType;

        private readonly bool m_PopulateDDOOnClose;
        private readonly XmlDataProvider m_ProjectProvider;
        private readonly XmlDataProvider m_MaskProvider;
        private readonly string m_ProjectPath;

        /// <param name="quickPreview">Rebuild the mask in quick preview.</param>
        /// <param name="name">The layer whose mask is mapped.</param>
        /// <param name="populateDDOOnClose">Refresh DDO's layer list when the window closes.</param>
        /// <param name="isLayerMask">The layer is a group; the scripts find this from the layer itself.</param>
        /// <param name="idInfluence">ID influence of a mask started from the Default preset.</param>
        public MaterialMaskIDMapper(bool quickPreview, string name, string mapType, bool populateDDOOnClose, bool isLayerMask, double idInfluence)
        {
            InitializeComponent();
            m_QuickPreview = quickPreview;
            m_Name = name;
            m_MapType = mapType;
            m_PopulateDDOOnClose = populateDDOOnClose;
            LayerText.Text = name + " (" + mapType + ")";

            m_MaskProvider = (XmlDataProvider)Resources["MaskProvider"];
            m_MaskProvider.Document = TextureMaskCreator.LoadLayerMask(name, idInfluence);

            m_ProjectProvider = (XmlDataProvider)Resources["ProjectProvider"];
            try
            {
                m_ProjectPath = Path.Combine(Path.GetDirectoryName(PhotoshopCustomFunctions.GetActiveDocumentFullName()), "Project.xml");
                if (File.Exists(m_ProjectPath))
                {
                    XmlDocument project = new XmlDocument();
                    project.InnerXml = File.ReadAllText(m_ProjectPath);
                    m_ProjectProvider.Document = project;
                    ColorList.SetBinding(ItemsControl.ItemsSourceProperty, new Binding
                    {
                        Source = m_ProjectProvider,
                        XPath = "/*/Materials/" + DDOStyles.GetMaterialFromActiveDocument() + "/Alphas/*"
                    });
                }
            }
            catch (Exception e)
            {
                CommonFunctions.Log("Project of " + name + " not read: " + e.Message);
            }
        }

        /// <summary>
        /// Adds the material's ID color hex ("RRGGBB") to the layer's mask and rebuilds the mask.
        /// With zoom the mask document stays in front for adjusting; otherwise the document that
        /// was active comes back.
        /// </summary>
        public void AddID(string hex, bool zoom)
        {
            XmlDocument project = m_ProjectProvider.Document;
            if (project == null)
            {
                return;
            }
            XmlNode alpha = null;
            foreach (XmlNode candidate in project.SelectNodes("/*/Materials/" + DDOStyles.GetMaterialFromActiveDocument() + "/Alphas/*"))
            {
                if (candidate.Attributes["ColorID"] != null && candidate.Attributes["ColorID"].Value.ToLower() == hex.ToLower())
                {
                    alpha = candidate;
                }
            }
            if (alpha == null)
            {
                return;
            }
            string physicalID = alpha.Attributes["PhysicalID"]?.Value ?? "";
            string variation = alpha.Attributes["Variation"]?.Value;

            string path = CommonFunctions.GetRuntimePath("ui") + "\\MaterialMask.xml";
            XmlDocument mask = new XmlDocument();
            mask.InnerXml = File.ReadAllText(path);
            XmlNode physical = mask.GetElementsByTagName("PhysicalIDs")[0];
            foreach (XmlNode id in physical.ChildNodes)
            {
                if (id.InnerText == physicalID && id.Attributes["Variation"]?.Value == variation)
                {
                    return;
                }
            }
            XmlElement element = mask.CreateElement("PhysicalID");
            element.InnerText = physicalID;
            element.SetAttribute("Opacity", "100");
            element.SetAttribute("ColorID", alpha.Attributes["ColorID"].Value);
            if (variation != null)
            {
                element.SetAttribute("Variation", variation);
            }
            physical.AppendChild(element);
            mask.Save(path);
            m_MaskProvider.Document = mask;

            string previousDocument = PhotoshopCustomFunctions.GetActiveDocumentFullName();
            string data = DDOStyles.ToScriptString(mask.OuterXml);
            DDOStyles.SelectMaskDocument();
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "UpdateIDMask(new XML('" + data + "')); CreateMaterialMaskWithPreview('" + data + "', " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", " + m_QuickPreview.ToString().ToLower() + ", '" + DDOStyles.ToScriptString(m_Name) + "', '" + DDOStyles.ToScriptString(m_MapType) + "')", true, false, false, "Creating...", 30);
            DDOStyles.ExportIfCrossApp(false);
            if (!zoom && previousDocument != null)
            {
                PhotoshopCustomFunctions.OpenByName(previousDocument, false);
            }
        }

        /// <summary>
        /// Brings the mask document to the front, where the mask is rebuilt next, and closes.
        /// </summary>
        public void SelectMaskDocumentAndClose()
        {
            DDOStyles.SelectMaskDocument();
            Close();
        }

        private void AddSelected_Click(object sender, RoutedEventArgs e)
        {
            XmlNode alpha = ColorList.SelectedItem as XmlNode;
            if (alpha?.Attributes["ColorID"] != null)
            {
                AddID(alpha.Attributes["ColorID"].Value, false);
            }
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            try
            {
                if (m_ProjectProvider.Document != null)
                {
                    m_ProjectProvider.Document.Save(m_ProjectPath);
                }
            }
            catch (Exception error)
            {
                CommonFunctions.Alert("Project not saved", error.Message);
            }
            if (m_PopulateDDOOnClose)
            {
                ((dynamic)Application.Current.MainWindow).m_dDo.ClearLayerList();
                ((dynamic)Application.Current.MainWindow).m_dDo.ForcePopulateLayerExplorer();
            }
        }
    }
}
