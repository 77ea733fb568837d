/*
 * Shows a window that only initializes its markup-defined components.
 */
using System.Windows;

namespace DDO
{
    public partial class MaterialIDLibrary : Window
    {
        public MaterialIDLibrary()
        {
            InitializeComponent();
        }
    }
}
