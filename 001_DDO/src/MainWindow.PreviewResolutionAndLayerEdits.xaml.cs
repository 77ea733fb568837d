/*
 * Handles the preview-resolution menu and edits made in the layer panel. The menu's checks are
 * read from, and stored in, a PreviewResolution attribute on the first node of the active
 * document's Project.xml. Layer edits (opacity, texel density, ID creation, entering and leaving
 * groups) build a JSX call string from the bound Layer and from settings, and run it through
 * CommonFunctions. Then they call DDOStyles.ExportIfCrossApp, and some also call PopulateUI. Layer
 * names, material IDs and library paths pass through EscapeJsx before being wrapped in single
 * quotes.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Xml;
using Brushes = System.Windows.Media.Brushes;
using MessageBox = System.Windows.MessageBox;
using Point = System.Windows.Point;
using TextBox = System.Windows.Controls.TextBox;
using UILibrary;
using System.Security.Policy;
using ContextMenu = System.Windows.Controls.ContextMenu;
using System.Runtime.CompilerServices;
using System.Windows.Media.Media3D;
using Settings = UILibrary.Properties.Settings;

namespace DDO
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Checks the menu item whose Tag equals the stored resolution, or "1.0" if the attribute
        /// is missing. Any exception (no active document, bad XML, a non-MenuItem child) is
        /// swallowed, so the menu still opens.
        /// </summary>
        private void PreviewResolution_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                dynamic doc = App.ActiveDocument;
                string path = doc.Path;

                // Only the document folder itself is searched. With no Project.xml, the menu
                // checks stay as they were.
                string[] files = Directory.GetFiles(path, "Project.xml");

                if (files.Length == 0)
                    return;
                string file = files[0];

                string projXML = File.ReadAllText(file);

                XmlDocument doc2 = new XmlDocument();
                doc2.InnerXml = projXML;

                // The attribute is read from FirstChild, so it must sit on the document's first
                // node.
                XmlAttribute attr = doc2.FirstChild.Attributes["PreviewResolution"];
                string res = "1.0";

                if (attr != null)
                    res = attr.Value;

                foreach (MenuItem i in PR.Items)
                {
                    // This is an exact string match, so a stored "1" would not check an item
                    // tagged "1.0".
                    i.IsChecked = i.Tag.ToString() == res;
                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Running previewers are stopped first. The checks are updated before the file is touched,
        /// so the menu shows the click even if saving fails.
        /// </summary>
        private void PR_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                CommonFunctions.KillAllPreviewerInstances();

                string p = (sender as MenuItem).Tag.ToString();

                dynamic doc = App.ActiveDocument;
                string path = doc.Path;

                foreach (MenuItem i in PR.Items)
                {
                    i.IsChecked = i.Tag.ToString() == p;
                }

                string[] files = Directory.GetFiles(path, "Project.xml");

                if (files.Length == 0)
                    return;
                string file = files[0];

                string projXML = File.ReadAllText(file);

                XmlDocument doc2 = new XmlDocument();
                doc2.InnerXml = projXML;

                XmlAttribute attr = doc2.FirstChild.Attributes["PreviewResolution"];
                // Only an existing attribute is rewritten. If it is absent, the choice shows in
                // the menu but is not stored, and the next Opened falls back to "1.0".
                if (attr != null)
                {
                    attr.Value = p;
                    // The whole file is overwritten with the re-serialized document.
                    using (StreamWriter w = new StreamWriter(file))
                    {
                        w.Write(doc2.OuterXml);
                    }

                }
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Opens the library dialog, then runs IDFromActiveLayer with the chosen path, the type
        /// ("Layer" or "Group"), the redraw flag, the 3D paint mode and the active layer name. It
        /// waits for the script to finish before exporting and repopulating the UI.
        /// </summary>
        private void IDFromActive(string type)
        {
            PBRLibrary pbr = new PBRLibrary();
            pbr.ShowDialogCenteredToMouse();
            string idPath = pbr.PhysicalIDPath;
            // A library closed without a choice leaves the layer as it is.
            if (idPath == null)
                return;

            // Redraw flag example: RedrawOnTweak true, previewer visible and Alt held gives false.
            // The check is equality with Alt alone, so Alt+Shift still gives true.
            CommonFunctions.RunInvisibleJSXInstruction("#include GenerateEverything.jsx", "IDFromActiveLayer('" + EscapeJsx(idPath) + "', \"" + type + "\", " + (Settings.Default.RedrawOnTweak && Settings.Default.PreviewerIsVisible && !(Keyboard.Modifiers == ModifierKeys.Alt)).ToString().ToLower() + ", " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + EscapeJsx(DDO.Properties.Settings.Default.ActiveLayer) + "');", waitTillComplete: true, addDocSuspendWrapper: false, disableFlags: false, 
                message: "Creating...", messageWidth: 30); // Activelayer IS supposed to have single quotation; references functions for 3D paint
            DDOStyles.ExportIfCrossApp(false);
            PopulateUI();
        }

        private void IDFromActive_Click(object sender, RoutedEventArgs e)
        {
            // Ctrl-click creates a group ID. Since this is exact equality, Ctrl+Shift creates a
            // layer ID.
            bool isGroup = Keyboard.Modifiers == ModifierKeys.Control;
            IDFromActive(isGroup ? "Group" : "Layer");

        }

        private void IDGroupFromActive_Click(object sender, RoutedEventArgs e)
        {
            IDFromActive("Group");
        }

        private void EnterGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selects the entry at index 1 of the active layer's Layers collection. If the
                // active layer has no child layers, the exception is swallowed and PopulateUI is
                // skipped.
                dynamic active = App.ActiveDocument;
                dynamic layer = active.ActiveLayer;
                PhotoshopCustomFunctions.SelectLayer(layer.Layers[1].Name.ToString(), false);
                PopulateUI();
            }
            catch { }
        }

        private void ExitGroup_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Selects the active layer's parent by name. Any failure is swallowed, and the UI
                // is then not refreshed.
                dynamic active = App.ActiveDocument;
                dynamic layer = active.ActiveLayer;
                PhotoshopCustomFunctions.SelectLayer(layer.Parent.Name.ToString(), false);
                PopulateUI();
            }
            catch { }
        }

        /// <summary>
        /// Makes text safe inside a single-quoted JSX string. Backslashes are doubled before quotes
        /// are escaped; in the other order, the backslash added for each quote would itself be
        /// doubled. Example: O'Neil\x becomes O\'Neil\\x. Null is returned unchanged.
        /// </summary>
        private static string EscapeJsx(string text)
        {
            if (text == null)
                return text;
            return text.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        /// <summary>
        /// Builds calls such as setOpacityByNameAndPropagateMap('Rust', 50, true), where function
        /// is the property name spliced in. In 3D paint mode the name gets a 3D suffix and two more
        /// arguments: the active layer name and whether the named layer is that layer, e.g.
        /// ...Map3D('Rust', 50, true, 'Base', false).
        /// </summary>
        private void SetAndPropagate(string name, double value, string function)
        {
            bool isActiveLayer = name == DDO.Properties.Settings.Default.ActiveLayer;
            CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "set" + function + "ByNameAndPropagateMap" + (DDO.Properties.Settings.Default.Is3DPaintMode ? "3D" : "") + "('" + EscapeJsx(name) + "', " + value + ", " + (Settings.Default.RedrawOnTweak && Settings.Default.PreviewerIsVisible && !(Keyboard.Modifiers == ModifierKeys.Alt)).ToString().ToLower() + (DDO.Properties.Settings.Default.Is3DPaintMode ? ", '" + EscapeJsx(DDO.Properties.Settings.Default.ActiveLayer) + "', " + isActiveLayer.ToString().ToLower() : "") + ");", waitTillComplete: true, addDocSuspendWrapper: false);
            DDOStyles.ExportIfCrossApp(true);
        }

        private void Opacity_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox sender2 = (sender as TextBox);
            int value;
            // The text is stripped with digitsOnly before parsing, and nothing is sent until the
            // window is loaded. An unparsable value leaves the layer unchanged.
            if (int.TryParse(digitsOnly.Replace(sender2.Text, ""), out value) && this.IsLoaded)
            {
                SetAndPropagate((sender2.DataContext as Layer).Name, value, "Opacity");
            }
        }

        private void TexelDensity_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox sender2 = (sender as TextBox);
            int value;
            if (int.TryParse(digitsOnly.Replace(sender2.Text, ""), out value) && this.IsLoaded)
            {
                // Rotation and offsets are resent from the layer as they are, so only the density
                // changes in SwitchTexture.
                Layer l = (sender2.DataContext as Layer);
                int rot = l.Rotation;
                int OfX = l.OffsetX;
                int OfY = l.OffsetY;
                string materialID = l.MaterialID;
                // useRes goes to the script as the quoted string 'null', while check3DPaint goes
                // as a bare null literal.
                string useRes = "null";
                string check3DPaint = "null";
                CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "SwitchTexture('" + EscapeJsx(materialID) + "', " + value + ", " + rot + ", " + OfX + ", " + OfY + ", " + (Settings.Default.RedrawOnTweak && Settings.Default.PreviewerIsVisible && !(Keyboard.Modifiers == ModifierKeys.Alt)).ToString().ToLower() + ", '" + useRes + "', " + check3DPaint + ", false, true, " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + EscapeJsx(DDO.Properties.Settings.Default.ActiveLayer) + "');", waitTillComplete: true, addDocSuspendWrapper: false, disableFlags: false,
                    message: "Creating...", messageWidth: 30);
                DDOStyles.ExportIfCrossApp(false);
            }
        }

        /// <summary>
        /// Enter moves focus to the next control, which fires the LostFocus handlers above and
        /// applies the typed value.
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                (sender as TextBox).MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Runs when the slider is released. Ctrl picks the Multi script variant, which runs
        /// invisibly and is waited on. Otherwise the plain variant runs without waiting, and
        /// ExportIfCrossApp gets true.
        /// </summary>
        private void Opacity_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            Slider sender2 = (sender as Slider);
            bool isMultiProps = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control;
            bool isActiveLayer = ((sender2.DataContext as Layer).Name == DDO.Properties.Settings.Default.ActiveLayer);
            if (isMultiProps)
            {
                // isMultiProps is always true in this branch, so the suffix here is always Multi,
                // and it is always empty in the else branch.
                CommonFunctions.RunInvisibleJSXInstruction("#include funcLib/BaseFunctions.jsx", "setOpacityByNameAndPropagateMap" + (isMultiProps ? "Multi" : "") + (DDO.Properties.Settings.Default.Is3DPaintMode ? "3D" : "") + "('" + EscapeJsx((sender2.DataContext as Layer).Name) + "', " + sender2.Value + ", " + (Settings.Default.RedrawOnTweak && Settings.Default.PreviewerIsVisible && !(Keyboard.Modifiers == ModifierKeys.Alt)).ToString().ToLower() + (DDO.Properties.Settings.Default.Is3DPaintMode ? ", '" + EscapeJsx(DDO.Properties.Settings.Default.ActiveLayer) + "', " + isActiveLayer.ToString().ToLower() : "") + ");", waitTillComplete: true,
                    addDocSuspendWrapper: false, disableFlags: false,
                    message: "Refreshing...", messageWidth: 30);
            }
            else
            {
                CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "setOpacityByNameAndPropagateMap" + (isMultiProps ? "Multi" : "") + (DDO.Properties.Settings.Default.Is3DPaintMode ? "3D" : "") + "('" + EscapeJsx((sender2.DataContext as Layer).Name) + "', " + sender2.Value + ", " + (Settings.Default.RedrawOnTweak && Settings.Default.PreviewerIsVisible && !(Keyboard.Modifiers == ModifierKeys.Alt)).ToString().ToLower() + (DDO.Properties.Settings.Default.Is3DPaintMode ? ", '" + EscapeJsx(DDO.Properties.Settings.Default.ActiveLayer) + "', " + isActiveLayer.ToString().ToLower() : "") + ");", waitTillComplete: false, addDocSuspendWrapper: false);
            }
            DDOStyles.ExportIfCrossApp(!isMultiProps);
        }

        /// <summary>
        /// Sends the same SwitchTexture call as TexelDensity_LostFocus, but takes the density from
        /// the layer's TexelDensityOffset instead of a text box, and shows "Refreshing...".
        /// </summary>
        private void SetTexelDensity(Layer l)
        {
            int density = l.TexelDensityOffset;
            int rot = l.Rotation;
            int OfX = l.OffsetX;
            int OfY = l.OffsetY;
            string materialID = l.MaterialID;
            string useRes = "null";
            string check3DPaint = "null";
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "SwitchTexture('" + EscapeJsx(materialID) + "', " + density + ", " + rot + ", " + OfX + ", " + OfY + ", " + (Settings.Default.RedrawOnTweak && Settings.Default.PreviewerIsVisible && !(Keyboard.Modifiers == ModifierKeys.Alt)).ToString().ToLower() + ", '" + useRes + "', " + check3DPaint + ", false, true, " + DDO.Properties.Settings.Default.Is3DPaintMode.ToString().ToLower() + ", '" + EscapeJsx(DDO.Properties.Settings.Default.ActiveLayer) + "');", waitTillComplete: true, addDocSuspendWrapper: false, disableFlags: false,
                message: "Refreshing...", messageWidth: 30);
            DDOStyles.ExportIfCrossApp(false);
        }
    }
}
