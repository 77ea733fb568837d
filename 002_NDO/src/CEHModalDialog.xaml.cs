/*
 * Shows a modal alert window whose constructor picks the content: text with the default "Alert"
 * title, text with a chosen title and an optional support button, the same plus a download button
 * that opens a URL with an optional caption, or an image in place of text. OK closes the window,
 * the download button hands the stored URL to the shell, and the support button opens a fixed
 * support page. Text and TitleMessage are plain properties read by the XAML through DataContext.
 */
namespace NDO
{
    using NDO.Rendering;
    using System;
    using System.Diagnostics;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media.Imaging;

    public partial class CEHModalDialog : Window
    {
        private string m_Text = "";
        private string m_Title = "Alert";
        private string m_DownloadURLString = "";
        public CEHModalDialog(string Text)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.Text = Text;
            // Reassigns the "Alert" default to itself, so this form always has the title "Alert"
            // and leaves the support button as the XAML sets it.
            this.TitleMessage = this.m_Title;
        }
        public CEHModalDialog(string Text, string TitleMessage, bool ShowSupportButton)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.Text = Text;
            this.TitleMessage = TitleMessage;
            if (!ShowSupportButton)
            {
                // Hidden keeps the button's layout space, unlike Collapsed.
                this.ContactSupportButton.Visibility = Visibility.Hidden;
            }
        }
        public CEHModalDialog(string Text, string TitleMessage, bool ShowSupportButton, string DownloadURLString)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.Text = Text;
            this.TitleMessage = TitleMessage;
            if (!ShowSupportButton)
            {
                this.ContactSupportButton.Visibility = Visibility.Hidden;
            }
            // Only these two constructors set the download button visible and store a URL for it.
            this.DownloadFileButton.Visibility = Visibility.Visible;
            this.m_DownloadURLString = DownloadURLString;
        }
        public CEHModalDialog(string Text, string TitleMessage, bool ShowSupportButton, string DownloadURLString, string ButtonName)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.Text = Text;
            this.TitleMessage = TitleMessage;
            if (!ShowSupportButton)
            {
                this.ContactSupportButton.Visibility = Visibility.Hidden;
            }
            this.DownloadFileButton.Visibility = Visibility.Visible;
            this.DownloadFileButton.Content = ButtonName;
            this.m_DownloadURLString = DownloadURLString;
        }

        /// <summary>
        /// Image form: the string is a relative URI, Text stays empty, and the support button is
        /// always hidden.
        /// </summary>
        public CEHModalDialog(string ImgSourceString, string TitleMessage)
        {
            this.InitializeComponent();
            base.DataContext = this;
            this.TitleMessage = TitleMessage;
            this.ContactSupportButton.Visibility = Visibility.Hidden;
            BitmapImage bitImg = new BitmapImage();
            bitImg.BeginInit();
            // OnLoad reads the whole image into memory when it loads, rather than on demand.
            bitImg.CacheOption = BitmapCacheOption.OnLoad;
            bitImg.UriSource = new Uri(ImgSourceString, UriKind.Relative);
            bitImg.EndInit();
            this.TextImage.Source = bitImg;
            try
            {
                // Scales the pixel width by the DPI factor; 200 pixels at a factor of 1.25 gives a
                // width of 250. If this throws, the width is left to layout.
                this.TextImage.Width = DPIWrapper.DPIXFactor * bitImg.PixelWidth;
            }
            catch
            {
            }
        }
        private void DownloadFileButton_Click(object sender, RoutedEventArgs e)
        {
            // The shell opens the stored string with its default handler, such as a browser for a
            // web address.
            Process.Start(new ProcessStartInfo(this.m_DownloadURLString));
        }
        private void Ok_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
        private void Support_Click(object sender, RoutedEventArgs e)
        {
            // Opens the fixed support page with the default browser.
            Process.Start(new ProcessStartInfo("http://support.example/site-content/getintouch.php"));
        }
        public string Text
        {
            get
            {
                return this.m_Text;
            }
            set
            {
                this.m_Text = value;
            }
        }
        public string TitleMessage
        {
            get
            {
                return this.m_Title;
            }
            set
            {
                this.m_Title = value;
            }
        }
    }
}
