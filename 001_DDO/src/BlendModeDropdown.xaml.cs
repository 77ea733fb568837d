using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using UILibrary;

namespace DDO
{
	/// <summary>
	/// Interaction logic for BlendModeDropdown.xaml
	/// </summary>
	public partial class BlendModeDropdown : ComboBox
	{
		public BlendModeDropdown()
		{
			this.InitializeComponent();
		}

		private static string EscapeJs(string value)
		{
			return value?.Replace("\\", "\\\\").Replace("'", "\\'");
		}

		private void ItemSelected(object sender, MouseButtonEventArgs e)
		{
            ComboBoxItem item = sender as ComboBoxItem;
            string modifierString = "";
            // The previewer script runs only when redraw-on-tweak is on and the previewer is
            // visible. Holding Alt alone skips it, but Alt with another modifier does not.
            if (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible && Keyboard.Modifiers != ModifierKeys.Alt)
            {
                if (DDO.Properties.Settings.Default.Is3DPaintMode)
                {
                    // If the Tag names the active layer, for example Tag "Base" with active layer
                    // "Base", the previewer is asked to re-export.
                    bool mustReExport = this.Tag.ToString() == Properties.Settings.Default.ActiveLayer;
                    // ToLower turns the bool into a JavaScript literal, true or false.
                    modifierString = $"PropagateActiveToPreviewer3D('{EscapeJs(Properties.Settings.Default.ActiveLayer)}', {mustReExport.ToString().ToLower()});";
                }
                else
                {
                    modifierString = "PropagateActiveToPreviewer();";
                }

            }
			// Set the layer's blend mode to the selected item
			CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx",
				$"setBlendByName('{EscapeJs(this.Tag.ToString())}', '{item.Name}'); {modifierString}", false, false);
            DDOStyles.ExportIfCrossApp(true);
        }

        private void ComboBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // A disabled dropdown is drawn at quarter opacity.
            this.Opacity = this.IsEnabled ? 1 : 0.25;
        }
    }
}
