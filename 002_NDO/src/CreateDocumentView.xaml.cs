using System.Windows;
using System.Windows.Controls;

namespace NDO
{
    /// <summary>
    /// The new-document form: a name and the size kept in the settings.
    /// </summary>
    public partial class CreateDocumentView : UserControl
    {
        public CreateDocumentView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Makes and saves the document; the DocumentWindow that holds the form closes after it.
        /// </summary>
        private void Create_Click(object sender, RoutedEventArgs e)
        {
            CWindowFunctions.NewDocument(DocumentName.Text, Properties.Settings.Default.DocumentWidth, Properties.Settings.Default.DocumentHeight);

            if (Window.GetWindow(this) is DocumentWindow documentWindow)
            {
                documentWindow.Close();
            }
        }
    }
}
