using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// Adds a material to the library in the shared folder (presets\Materials, as MaterialBrowser
    /// reads it): &lt;MaterialID&gt;.xml with its physical ID, variation and reference colors, its
    /// texture copied as &lt;MaterialID&gt;&lt;extension&gt;, and the thumbnail
    /// &lt;MaterialID&gt;_32.jpg.
    /// </summary>
    public partial class MaterialCreator : Window
    {
        private readonly bool m_FromBrowser;

        /// <param name="fromBrowser">Opened from a material browser, which stays; otherwise DDO's
        /// panel, hidden meanwhile, comes back when the window closes.</param>
        public MaterialCreator(bool fromBrowser)
        {
            InitializeComponent();
            m_FromBrowser = fromBrowser;
        }

        private void BrowseTexture_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = "Texture of the material";
            dialog.Filter = "Images (*.png, *.jpg, *.tga, *.tif, *.psd)|*.png;*.jpg;*.jpeg;*.tga;*.tif;*.tiff;*.psd|All files|*.*";
            if (dialog.ShowDialog() == true)
            {
                TextureBox.Text = dialog.FileName;
                if (NameBox.Text == "")
                {
                    NameBox.Text = Path.GetFileNameWithoutExtension(dialog.FileName);
                }
            }
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            StringBuilder id = new StringBuilder();
            foreach (char c in NameBox.Text.Trim())
            {
                id.Append(Array.IndexOf(Path.GetInvalidFileNameChars(), c) == -1 && c != ' ' ? c : '_');
            }
            if (id.Length == 0 || !File.Exists(TextureBox.Text))
            {
                CommonFunctions.Alert("Material not saved", "Give the material a name and a texture.");
                return;
            }
            try
            {
                CommonFunctions.SolveSharedFolder();
                string folder = UILibrary.Properties.Settings.Default.SharedFolder + "\\presets\\Materials\\";
                Directory.CreateDirectory(folder);
                string texture = id + Path.GetExtension(TextureBox.Text);
                File.Copy(TextureBox.Text, folder + texture, true);

                XmlDocument material = new XmlDocument();
                XmlElement root = material.CreateElement("Material");
                root.SetAttribute("PhysicalID", PhysicalIDBox.Text.Trim());
                root.SetAttribute("Variation", VariationBox.Text.Trim());
                root.SetAttribute("Albedo", AlbedoBox.Text.Trim().TrimStart('#'));
                root.SetAttribute("Specular", SpecularBox.Text.Trim().TrimStart('#'));
                root.SetAttribute("Texture", texture);
                material.AppendChild(root);
                material.Save(folder + id + ".xml");

                // A texture the framework cannot read (.tga, .psd) gets no thumbnail.
                try
                {
                    using (var image = System.Drawing.Image.FromFile(folder + texture))
                    using (var thumbnail = new Bitmap(image, 32, 32))
                    {
                        thumbnail.Save(folder + id + "_32.jpg", ImageFormat.Jpeg);
                    }
                }
                catch (Exception error)
                {
                    CommonFunctions.Log("No thumbnail for " + texture + ": " + error.Message);
                }
            }
            catch (Exception error)
            {
                CommonFunctions.Alert("Material not saved", error.Message);
                return;
            }
            CommonFunctions.Alert("Success", "Material " + id + " added to the library.");
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if (!m_FromBrowser)
            {
                MainWindow panel = (object)((dynamic)Application.Current.MainWindow).m_dDo as MainWindow;
                panel?.ShowAll();
            }
        }
    }
}
