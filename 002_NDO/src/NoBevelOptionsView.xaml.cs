/*
 * Options panel code-behind: a mouse-up handler flips the no-edge-bevel checkbox, and the
 * checkbox's click handler clears the tileable setting whenever the saved no-edge-bevel setting is
 * on.
 */
namespace NDO
{
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows;

    public partial class NoBevelOptionsView : UserControl
    {
        public NoBevelOptionsView()
        {
            InitializeComponent();
        }

        private void NoEdgeBevel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // IsChecked is a nullable bool, so negating null leaves it null rather than checked.
            NoEdgeBevelCheckBox.IsChecked = !(NoEdgeBevelCheckBox.IsChecked);
        }

        private void NoEdgeBevelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // If no edge bevel = on then turn off tile which can't have no edges
            if (NDO.Properties.Settings.Default.NoEdgeBevel == true)
            {
                NDO.Properties.Settings.Default.IsTileable = false;
            }
        }
    }
}
