using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace UILibrary
{
    /// <summary>
    /// AppLoadingProgressBarWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AppLoadingProgressBarWindow : Window
    {
        /// <summary>
        /// The window CommonFunctions.ShowProgress keeps open between 0 and 100 percent.
        /// </summary>
        internal static AppLoadingProgressBarWindow m_Shown;

        public AppLoadingProgressBarWindow()
        {
            // Loads the XAML and sets pbStatus; touch pbStatus only after this.
            InitializeComponent();
        }
    }
}
