using System.Diagnostics;
using System.IO;
using System.Windows;
using UILibrary;

namespace SUITE
{
    /// <summary>
    /// The toolbar, the application's main window. NDO and DDO reach these members late-bound
    /// through Application.Current.MainWindow.
    /// </summary>
    public partial class ToolbarWindow : Window
    {
        /// <summary>NDO's panel window, or null until it is brought up.</summary>
        public NDO.MainWindow m_nDo;

        /// <summary>DDO's window, or null until it is brought up.</summary>
        public DDO.MainWindow m_dDo;

        /// <summary>The 3D previewer's process, or null while none was started.</summary>
        public Process m_3DO;

        /// <summary>Set by DDO before it restarts Photoshop; the toolbar then makes DDO's window anew.</summary>
        public bool isRestarting;

        public ToolbarWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Starts the previewer when it is not running. It is an outside program, named by the
        /// PreviewerPath setting.
        /// </summary>
        public void ForceCheckMarmoset()
        {
            if (m_3DO != null && !m_3DO.HasExited)
                return;

            m_3DO = null;
            string path = Properties.Settings.Default.PreviewerPath;
            if (File.Exists(path))
                m_3DO = Process.Start(path);
        }

        /// <summary>
        /// Starts the previewer if needed and brings its window up.
        /// </summary>
        public void ShowMarmoset()
        {
            ForceCheckMarmoset();
            if (m_3DO == null)
                return;

            m_3DO.WaitForInputIdle();
            CommonFunctions.ActivatePreviewer();
            UILibrary.Properties.Settings.Default.PreviewerIsVisible = true;
        }

        /// <summary>
        /// Ends the tools and the previewer before the program closes.
        /// </summary>
        public void ShutDownDistinguish()
        {
            m_nDo?.Close();
            m_dDo?.Close();
            CommonFunctions.KillAllPreviewerInstances();
        }

        /// <summary>
        /// Once up, the toolbar creates NDO's and DDO's windows; its buttons bring them up.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            NewNDO();
            NewDDO();
        }

        private void NewNDO()
        {
            m_nDo = new NDO.MainWindow();
            m_nDo.Closed += (s, args) => m_nDo = null;
        }

        private void NewDDO()
        {
            m_dDo = new DDO.MainWindow();
            m_dDo.Closed += (s, args) =>
            {
                m_dDo = null;
                // DDO closes itself after "Save and reboot Photoshop"; it comes back here.
                if (isRestarting)
                {
                    isRestarting = false;
                    NewDDO();
                    m_dDo.Show();
                }
            };
        }

        private void NDO_Click(object sender, RoutedEventArgs e)
        {
            if (m_nDo == null)
                NewNDO();
            m_nDo.Show();
            m_nDo.Activate();
        }

        private void DDO_Click(object sender, RoutedEventArgs e)
        {
            if (m_dDo == null)
                NewDDO();
            m_dDo.Show();
            m_dDo.Activate();
        }

        private void Previewer_Click(object sender, RoutedEventArgs e)
        {
            ShowMarmoset();
        }
    }
}
