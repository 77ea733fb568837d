using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;

namespace DDO
{
    /// <summary>
    /// Starts cross-app mode, where Photoshop works behind another app (a game engine or 3D
    /// package): Start sets the app (the CrossAppName setting) and turns IsInvisibleMode on with
    /// the chosen options; Cancel leaves IsInvisibleMode off.
    /// </summary>
    public partial class CrossAppLoader : Window
    {
        public CrossAppLoader()
        {
            InitializeComponent();
            // The apps that show a window, Photoshop and this program aside.
            string self = Process.GetCurrentProcess().ProcessName;
            AppBox.ItemsSource = Process.GetProcesses()
                .Where(p => p.MainWindowHandle != IntPtr.Zero && !p.ProcessName.ToLower().Contains("photoshop") && p.ProcessName != self)
                .Select(p => p.ProcessName)
                .Distinct()
                .OrderBy(name => name)
                .ToList();
            string current = UILibrary.Properties.Settings.Default.CrossAppName;
            AppBox.Text = current.ToLower() == "photoshop" ? "" : current;
        }

        private void Start_Click(object sender, RoutedEventArgs e)
        {
            string app = AppBox.Text.Trim();
            if (app.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                app = app.Substring(0, app.Length - 4);
            }
            if (app == "")
            {
                return;
            }
            UILibrary.Properties.Settings.Default.CrossAppName = app;
            Properties.Settings.Default.IsInvisibleMode = true;
            Properties.Settings.Default.Save();
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Properties.Settings.Default.IsInvisibleMode = false;
            Close();
        }
    }
}
