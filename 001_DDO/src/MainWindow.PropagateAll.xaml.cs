/*
 * Builds a JSX command that pushes either the active layer (Ctrl held) or all layers to the
 * previewer, using 3D variants in 3D paint mode. It runs the command only while the process in
 * m_3DO is alive: visibly with Ctrl, otherwise invisibly with a "Refreshing..." message. It then
 * always runs cross-app export with the same Ctrl flag, and runs a forced check when the previewer
 * is hidden and invisible mode is off.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using UILibrary;
using System.Drawing.Imaging;


namespace DDO
{
    public partial class MainWindow : Window
    {

        private void PropagateAll_Click(object sender, RoutedEventArgs e)
        {
            // Because it is dynamic, m_3DO and ForceCheckMarmoset are bound at runtime.
            dynamic activeWindow = System.Windows.Application.Current.MainWindow;

            if (activeWindow.m_3DO != null && !activeWindow.m_3DO.HasExited)
            {
                string cmd = "";
                string activeLayer = EscapeJsxString(Properties.Settings.Default.ActiveLayer);
                // Modifiers must equal Control exactly, so Ctrl+Shift takes the all-layers branch.
                if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                {
                    if (Properties.Settings.Default.Is3DPaintMode)
                    {
                        // The lowercased bool becomes a JSX literal: it is true when the
                        // document's active layer name matches the stored setting.
                        cmd = "PropagateActiveToPreviewer3D('" + activeLayer + "', " + (m_App.ActiveDocument.ActiveLayer.Name == Properties.Settings.Default.ActiveLayer).ToString().ToLower() + ")";
                    }
                    else
                    {
                        cmd = "PropagateActiveToPreviewer();";
                    }
                } else
                {


                    if (Properties.Settings.Default.Is3DPaintMode)
                    {
                        cmd = "PropagateAllToPreviewer3D('" + activeLayer + "', " + (m_App.ActiveDocument.ActiveLayer.Name == Properties.Settings.Default.ActiveLayer).ToString().ToLower() + ");";
                    }
                    else
                    {
                        cmd = "PropagateAllToPreviewer();";
                    }
                }
                if (System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control)
                {
                    CommonFunctions.RunJSXInstruction("#include funcLib/BaseFunctions.jsx", cmd, true, false);
                } else
                {
                    CommonFunctions.RunInvisibleJSXInstruction("#include funcLib/BaseFunctions.jsx", cmd, true, false, false, "Refreshing...", 30);
                }
            }
            DDOStyles.ExportIfCrossApp(System.Windows.Input.Keyboard.Modifiers == System.Windows.Input.ModifierKeys.Control);
            if (!global::UILibrary.Properties.Settings.Default.PreviewerIsVisible && !Properties.Settings.Default.IsInvisibleMode) {
                activeWindow.ForceCheckMarmoset();
            }
        }

        private static string EscapeJsxString(string value)
        {
            // Backslashes are escaped first so the ones added before quotes aren't doubled. For
            // example, a'b\c becomes a\'b\\c, and null becomes "".
            return (value ?? "").Replace("\\", "\\\\").Replace("'", "\\'");
        }
    }
}
