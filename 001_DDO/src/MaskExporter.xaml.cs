using System;
using System.Windows;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// The mask export options (DDO's settings) and the export of the selected layers' masks.
    /// </summary>
    public partial class MaskExporter : Window
    {
        public MaskExporter()
        {
            InitializeComponent();
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
            try
            {
                DDOStyles.ExportMask();
            }
            catch (Exception error)
            {
                CommonFunctions.Alert("Export failed", error.Message);
                return;
            }
            Close();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Properties.Settings.Default.Save();
        }
    }
}
