/*
 * Keeps the tileable and no-edge-bevel check boxes from both being checked. Each box's Click
 * handler clears the other box once this box becomes checked. The mouse-up handlers toggle a box
 * themselves and then apply the same rule.
 */
namespace NDO
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Логика взаимодействия для PhotographOptionsView.xaml
    /// </summary>
    public partial class PhotographOptionsView : UserControl
    {
        public PhotographOptionsView()
        {
            InitializeComponent();
        }

        private void IsTileableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Click fires after the box has toggled. For example, if no-edge-bevel is checked and
            // tileable becomes checked, no-edge-bevel is set to !true, so it is cleared.
            if (NoEdgeBevelCheckBox.IsChecked.Value)
                NoEdgeBevelCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;
        }

        private void NoEdgeBevelCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (IsTileableCheckBox.IsChecked.Value)
                IsTileableCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
        }

        private void IsTileable_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // This toggle is done by hand because this handler, not the check box's own click,
            // changes the state.
            IsTileableCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;

            if (NoEdgeBevelCheckBox.IsChecked.Value)
                NoEdgeBevelCheckBox.IsChecked = !IsTileableCheckBox.IsChecked;
        }

        private void NoEdgeBevel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            NoEdgeBevelCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;

            if (IsTileableCheckBox.IsChecked.Value)
                IsTileableCheckBox.IsChecked = !NoEdgeBevelCheckBox.IsChecked;
        }

        private void PreProcess_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Only toggles the box; no other box depends on it here.
            PreProcessCheckBox.IsChecked = !PreProcessCheckBox.IsChecked;
        }
    }
}
