using System;
using System.Linq;
using System.Windows;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// The physical materials of the library (the PhysicalIDs of the materials MaterialBrowser
    /// lists), each with its reference albedo and specular color ("RRGGBB"). The choice is read
    /// from PhysicalIDPath, Albedo and Specular, which stay null when the window is closed without
    /// one. Opened for a layer, the choice sets that layer's solid color: its specular color in a
    /// Specular map, its albedo color in any other.
    /// </summary>
    public partial class PBRLibrary : Window
    {
        private readonly Layer m_Layer;

        public string PhysicalIDPath;
        public string Albedo;
        public string Specular;

        public PBRLibrary()
        {
            InitializeComponent();
            PhysicalList.ItemsSource = MaterialBrowser.ReadLibrary()
                .Where(material => material.PhysicalID != "")
                .GroupBy(material => material.PhysicalID)
                .Select(group => group.First())
                .OrderBy(material => material.PhysicalID)
                .ToList();
        }

        public PBRLibrary(Layer layer) : this()
        {
            m_Layer = layer;
        }

        public void ShowDialogCenteredToMouse()
        {
            CenterToMouse();
            ShowDialog();
        }

        public void ShowCenteredToMouse()
        {
            CenterToMouse();
            Show();
        }

        private void CenterToMouse()
        {
            // The cursor position is in pixels; the window is placed in device-independent units.
            double scale = SystemParameters.PrimaryScreenWidth / System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width;
            System.Drawing.Point mouse = System.Windows.Forms.Control.MousePosition;
            Left = Math.Max(0, mouse.X * scale - Width / 2);
            Top = Math.Max(0, mouse.Y * scale - Height / 2);
        }

        private void Choose_Click(object sender, RoutedEventArgs e)
        {
            MaterialBrowser.LibraryMaterial chosen = PhysicalList.SelectedItem as MaterialBrowser.LibraryMaterial;
            if (chosen == null)
            {
                return;
            }
            PhysicalIDPath = chosen.PhysicalID;
            Albedo = chosen.Albedo;
            Specular = chosen.Specular;
            if (m_Layer != null)
            {
                string color = m_Layer.MapType != null && m_Layer.MapType.Contains("Specular") ? Specular : Albedo;
                if (!string.IsNullOrEmpty(color))
                {
                    m_Layer.Solid = "#FF" + color;
                    DDOStyles.ExportIfCrossApp(true);
                }
            }
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
