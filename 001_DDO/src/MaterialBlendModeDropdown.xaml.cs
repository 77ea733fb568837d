/*
 * Presents a blend-mode combo box whose items, when clicked, send a SwitchActiveTexture script
 * call built from the clicked item's bound layer values, its Name and current settings. Holding
 * Ctrl at click time sends the call as an invisible run marked apply-to-all; otherwise it goes
 * through DoJavaScript labelled "Switch Texture". Either path ends with ExportIfCrossApp, given
 * the opposite of the Ctrl flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace DDO
{
    public partial class MaterialBlendModeDropdown : ComboBox
    {
        public MaterialBlendModeDropdown()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Doubles backslashes, then escapes single quotes, so a'b becomes a\'b inside a
        /// single-quoted script literal; null passes through unchanged.
        /// </summary>
        static string EscapeScriptString(string value)
        {
            return value == null ? value : value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        void ItemSelected(System.Object sender, MouseButtonEventArgs e)
        {
            ComboBoxItem cbi = sender as ComboBoxItem;
            UILibrary.Layer theLayer = (sender as ComboBoxItem).DataContext as UILibrary.Layer;
            int amt = theLayer.TexelDensityOffset;
            int amt2 = theLayer.Rotation;
            int amt3 = theLayer.OffsetX;
            int amt4 = theLayer.OffsetY;
            string matID = EscapeScriptString(theLayer.MaterialID);

            // Get the blend mode
            string selected = cbi.Name;

            // Inserted unquoted, so the script receives a null literal rather than a string.
            string fillColor = "null";

            // Control is tested as a flag, so other modifiers held at the same time still count.
            bool applyToAll = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;

            // Get the project mode
            string is3DPaintMode = DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower();

            string activeLayer = EscapeScriptString(DDO.Properties.Settings.Default.ActiveLayer);

            // Booleans are lowercased so they read as script literals true or false.
            if (applyToAll)
            {
                UILibrary.CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "SwitchActiveTexture('" + matID + "', " + amt + ", " + amt2 + ", " + amt3 + ", " + amt4 + ", " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible).ToString().ToLower() + ", '" + selected + "', " + fillColor + ", " + applyToAll.ToString().ToLower() + ", " + is3DPaintMode + ", '" + activeLayer + "');", true, false, false, "Refreshing...", 30);
            }
            else
            {
                UILibrary.CommonFunctions.DoJavaScript("GenerateEverything.jsx", "SwitchActiveTexture('" + matID + "', " + amt + ", " + amt2 + ", " + amt3 + ", " + amt4 + ", " + (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible).ToString().ToLower() + ", '" + selected + "', " + fillColor + ", " + applyToAll.ToString().ToLower() + ", " + is3DPaintMode + ", '" + activeLayer + "');", "Switch Texture", false);
            }
            // Passes true only for the single-layer path.
            DDOStyles.ExportIfCrossApp(!applyToAll);
        }

        void ComboBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Dims the control to a quarter opacity while disabled.
            Opacity = IsEnabled ? 1 : 0.25;
        }
    }
}
