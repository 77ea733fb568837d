using System.Windows;
using System.Windows.Controls;
using UILibrary;

namespace NDO
{
    /// <summary>
    /// Interaction logic for LaunchDocumentView.xaml
    /// </summary>
    public partial class LaunchDocumentView : UserControl
    {
        public LaunchDocumentView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each click opens a new DocumentWindow. Show creates its native window before it is
            // passed to AttachToPhotoshop.
            var DocumentFrom = new DocumentWindow();
            DocumentFrom.Show();
            CommonFunctions.AttachToPhotoshop(DocumentFrom);
        }
    }
}
