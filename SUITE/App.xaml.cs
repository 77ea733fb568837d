using System.Linq;
using System.Windows;

namespace SUITE
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ToolbarWindow toolbar = new ToolbarWindow();
            MainWindow = toolbar;

            // DDO reads the command line in its constructor: with input paths it runs the batch
            // and closes, and the program ends with it.
            if (e.Args.Contains("-inputpaths"))
            {
                toolbar.m_dDo = new DDO.MainWindow();
                Shutdown();
                return;
            }

            toolbar.Show();
        }
    }
}
