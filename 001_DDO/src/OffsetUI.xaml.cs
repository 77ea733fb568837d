using System;
using System.Windows;
using System.Windows.Input;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// Moves a layer's material texture: the offsets (percent of the texture) replace the
    /// layer's, with its texel density and rotation kept.
    /// </summary>
    public partial class OffsetUI : Window
    {
        private readonly Layer m_Layer;

        public OffsetUI(Layer layer, double offsetX, double offsetY)
        {
            InitializeComponent();
            m_Layer = layer;
            Title = "Offset " + layer.DisplayName;
            OffsetXSlider.Value = offsetX;
            OffsetYSlider.Value = offsetY;
        }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            m_Layer.MakeActive();
            int offsetX = (int)OffsetXSlider.Value;
            int offsetY = (int)OffsetYSlider.Value;
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "SwitchTexture('" + DDOStyles.ToScriptString(m_Layer.MaterialID) + "', " + m_Layer.TexelDensityOffset + ", " + m_Layer.Rotation + ", " + offsetX + ", " + offsetY + ", " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt).ToString().ToLower() + ", 'null', null, false, true, " + Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + DDOStyles.ToScriptString(Properties.Settings.Default.ActiveLayer) + "');", true, false, false, "Refreshing...", 30);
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
