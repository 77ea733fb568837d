using System;
using System.Windows;
using System.Windows.Controls;

namespace NDO
{
    /// <summary>
    /// The panel window: the menu and the views that CWindowFunctions.ReloadUI shows by the root
    /// type of the active Photoshop layer. Its DataContext is the active Layer.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The size kept by CWindowFunctions.ToggleUICompress while the panel is compact.
        /// </summary>
        public double m_Width;
        public double m_Height;

        public MainWindow()
        {
            InitializeComponent();
            m_Width = Width;
            m_Height = Height;

            CWindowFunctions.mainWindow = this;
            NormalObject.mainWindow = this;
            Layer.mainWindow = this;

            Closed += (sender, e) => Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Coming back from Photoshop, the panel follows its active document and layer.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            CWindowFunctions.ReloadUI();
        }

        /// <summary>
        /// The layer set view lists the sub-layers of the active group each time it is shown.
        /// </summary>
        private void LayerSetView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                (LayerSetView.LayoutRoot as ItemsControl).ItemsSource = new ObservableLayerSet();
            }
        }
    }
}
