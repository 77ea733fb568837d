using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// The export options (DDO's settings) and the export of all maps of the project.
    /// </summary>
    public partial class Exporter : Window
    {
        public Exporter()
        {
            InitializeComponent();
            // The workflows are the export scripts in presets\Workflow, shared ones included.
            var workflows = new List<string>();
            foreach (string folder in new[] { UILibrary.Properties.Settings.Default.SharedFolder + "\\presets\\Workflow", CommonFunctions.GetScriptRoot() + "\\presets\\Workflow" })
            {
                if (Directory.Exists(folder))
                {
                    workflows.AddRange(Directory.GetFiles(folder, "*.jsx").Select(Path.GetFileNameWithoutExtension));
                }
            }
            CalibrationBox.ItemsSource = workflows.Distinct().OrderBy(name => name).ToList();
        }

        private void BrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Where do you want to export the maps?";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                Properties.Settings.Default.Path = dialog.SelectedPath;
            }
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.Save();
            try
            {
                DDOStyles.Export(false, true);
            }
            catch (Exception error)
            {
                CommonFunctions.Alert("Export failed", error.Message);
                return;
            }
            CommonFunctions.Alert("Done!", "Maps exported to " + DDOStyles.SolvePath());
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
