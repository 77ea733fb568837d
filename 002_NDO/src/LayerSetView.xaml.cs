using System;
using System.Diagnostics;
using System.Linq;
using UILibrary;
using System.Windows;
using System.Windows.Input;
using NDO.Normal;

namespace NDO
{
    /// <summary>
    /// Interaction logic for LayerSetView.xaml
    /// </summary>
    public partial class LayerSetView
    {
        /// <summary>
        /// Constructor for the LayerSetView class that initializes the component.
        /// </summary>
        public LayerSetView()
        {
            InitializeComponent();
        }

        #region Control Events

        /// <summary>
        /// Creates a new sculpt layer in the active document.
        /// </summary>
        /// <param name="sender">The object that sent the event.</param>
        /// <param name="e">The event arguments.</param>
        /// <remarks>
        /// The layer inside the active layer set is selected first: index 2 when the set is named NORMAL, otherwise index 1.
        /// Holding the shift key changes how the sculpt layer is created. Finally the user interface is reloaded and any errors are ignored.
        /// </remarks>
        private void NewSculptLayer_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                dynamic activeLayer = EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
                // This sits outside the inner try, so a failure here skips creating the layer.
                dynamic layers = activeLayer.Layers;

                try
                {
                    // Picks the third child in a NORMAL set, otherwise the second. If that fails,
                    // the sculpt layer is still made from the current selection.
                    dynamic layer = activeLayer.Name == "NORMAL" ? layers[2] : layers[1];
                    EvvezoPSWrapper.App.ActiveDocument.ActiveLayer = layer;
                }
                catch
                {
                    // ignored
                }

                // Passes false only when Shift is the sole modifier held; Shift with Ctrl counts
                // as not held.
                CWindowFunctions.NewSculptLayer(!(Keyboard.Modifiers == ModifierKeys.Shift));

                CWindowFunctions.ReloadUI();
            }
            catch (Exception exception)
            {
                // ignored
            }
        }

        private void NewMultiNormal_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if(EvvezoPSWrapper.Version >= 13)
                {
                    NormalObject normalObject = new NormalObject();
                    CWindowFunctions.ReloadUI();
                    PhotoshopCustomFunctions.SelectTool("paintbrushTool");
                    // Starting the editor's executable again brings the running editor back to the
                    // front.
                    Process.Start(EvvezoPSWrapper.App.Path + "/Photoshop.exe");
                }
                else
                {
                    CommonFunctions.Alert("Not supported", "This feature requires CS6 or up!");
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
      
        /// <summary>
        /// Refreshes the previewer from the active document, using the name between the last " [" and "]" of the document name.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void Refresh_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string documentName = (string)EvvezoPSWrapper.App.ActiveDocument.Name;
                // Keeps the text after the last " [". If there is none, LastIndexOf gives -1 and
                // only the first character is dropped. Example: "Scene [Head]" becomes "Head]" and
                // then "Head".
                documentName = documentName.Substring(documentName.LastIndexOf(" [") + 2);
                // With no closing "]" this throws, and the message box below shows the error.
                documentName = documentName.Substring(0, documentName.LastIndexOf("]"));
                CNormalCommon.ForceUpdatePreviewerFromActiveDocument(documentName, false, true);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }
        #endregion
    }
}
