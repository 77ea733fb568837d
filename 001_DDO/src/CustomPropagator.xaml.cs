using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// Copies the active custom layer (one the user made, not a DDO material) into the project's
    /// other maps that are chosen, then refreshes the previewer and the cross-app export.
    /// </summary>
    public partial class CustomPropagator : Window
    {
        private readonly string m_LayerName;

        public CustomPropagator()
        {
            InitializeComponent();
            m_LayerName = PhotoshopCustomFunctions.GetActiveLayerName();
            LayerText.Text = "Copy \"" + m_LayerName + "\" into:";
            string activeType = DDOStyles.GetMapTypeFromActiveDocument();
            foreach (string type in DDOStyles.GetMapTypesFromActiveDocument() ?? new List<string>())
            {
                if (type != activeType)
                {
                    MapList.Children.Add(new CheckBox { Content = type, Margin = new Thickness(0, 2, 0, 2) });
                }
            }
        }

        private void Propagate_Click(object sender, RoutedEventArgs e)
        {
            string activeDocument = PhotoshopCustomFunctions.GetActiveDocumentFullName();
            string file = Path.GetFileNameWithoutExtension(activeDocument);
            string baseDocument = Path.Combine(Path.GetDirectoryName(activeDocument), file.Substring(0, file.LastIndexOf(" [")) + " [MAP]" + Path.GetExtension(activeDocument));
            try
            {
                foreach (CheckBox box in MapList.Children)
                {
                    if (box.IsChecked != true)
                    {
                        continue;
                    }
                    string target = DDOStyles.GetMapDocument(baseDocument, (string)box.Content);
                    // The target has to be open to receive the copy; opening it brings it to the
                    // front, so the source comes back before the copy is made.
                    PhotoshopCustomFunctions.OpenByName(target, false);
                    PhotoshopCustomFunctions.OpenByName(activeDocument, false);
                    DuplicateActiveLayerTo(Path.GetFileName(target));
                }
            }
            catch (Exception error)
            {
                CommonFunctions.Alert("Photoshop error", error.Message);
                return;
            }
            if (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible)
            {
                CommonFunctions.RunInvisibleJSXInstruction("#include funcLib/BaseFunctions.jsx", "PropagateAllToPreviewer();", true, false, false, "Refreshing...", 30);
            }
            DDOStyles.ExportIfCrossApp(false);
            Close();
        }

        /// <summary>
        /// Layer › Duplicate Layer with the open document of this name as the destination.
        /// </summary>
        private void DuplicateActiveLayerTo(string documentName)
        {
            dynamic app = EvvezoPSWrapper.App;
            dynamic source = EvvezoPSWrapper.GetActionReference();
            source.PutEnumerated((int)app.CharIDToTypeID("Lyr "), (int)app.CharIDToTypeID("Ordn"), (int)app.CharIDToTypeID("Trgt"));
            dynamic target = EvvezoPSWrapper.GetActionReference();
            target.PutName((int)app.CharIDToTypeID("Dcmn"), documentName);
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
            descriptor.PutReference((int)app.CharIDToTypeID("null"), source);
            descriptor.PutReference((int)app.CharIDToTypeID("T   "), target);
            descriptor.PutString((int)app.CharIDToTypeID("Nm  "), m_LayerName);
            app.ExecuteAction((int)app.CharIDToTypeID("Dplc"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
        }
    }
}
