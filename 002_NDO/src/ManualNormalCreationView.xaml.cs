using System.Windows;
using System.Windows.Controls;
using NDO.Normal;

namespace NDO
{
    /// <summary>
    /// Shown by ReloadUI for a normal root type that has no normal while AutoCreateNormal is off:
    /// the user creates it here.
    /// </summary>
    public partial class ManualNormalCreationView : UserControl
    {
        public ManualNormalCreationView()
        {
            InitializeComponent();
        }

        private void CreateNormal_Click(object sender, RoutedEventArgs e)
        {
            // The flag is raised only around the NormalObject construction, as for the other
            // create-normal paths.
            bool previousAuto = Properties.Settings.Default.AutoCreateNormal;
            Properties.Settings.Default.AutoCreateNormal = true;
            new NormalObject((CWindowFunctions.mainWindow.DataContext as Layer).RootType);
            Properties.Settings.Default.AutoCreateNormal = previousAuto;

            CWindowFunctions.ReloadUI();
            CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", true, false);
        }
    }
}
