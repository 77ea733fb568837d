/*
 * Downloads a file from a URL to a local path with a WebClient, shows progress in the window, and
 * on success opens the downloaded file and shuts down the main window and the whole application.
 * The constructor stores the text, title, URL, destination and the main window, and creates the
 * client. The download button starts the transfer and subscribes the progress and completion
 * handlers. Closing the window by any route sets a cancel flag and cancels the client, so the
 * completion handler then does nothing.
 */
namespace NDO
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Windows;
    using System.Windows.Controls;

    public partial class CEHDownloadDialog : Window
    {
        /// <summary>
        /// One client per dialog, shared by the download button, which starts the transfer, and
        /// Window_Closed, which cancels it.
        /// </summary>
        private WebClient m_Client;
        /// <summary>
        /// Set only in Window_Closed; the completion handler checks it so that a cancelled or
        /// closed download neither reports an error nor launches the file.
        /// </summary>
        private bool m_Canceled;
        /// <summary>
        /// Dynamic, so ShutDownDistinguish and Close are resolved at run time; if they are missing,
        /// the binder exception lands in the empty catch in the completion handler.
        /// </summary>
        private dynamic m_mainWindow;
        private string m_Text = "";
        private string m_Title = "Alert";
        private string m_URL = string.Empty;
        private string m_FileDestination = string.Empty;
        public CEHDownloadDialog(string Text, string TitleMessage, string url, string fileDestination, object mainWindow)
        {
            this.InitializeComponent();
            // Lets the XAML bind to the plain properties below, which raise no change
            // notifications.
            base.DataContext = this;
            this.Text = Text;
            this.TitleMessage = TitleMessage;
            this.URL = url;
            this.FileDestination = fileDestination;
            this.m_Client = new WebClient();
            this.m_mainWindow = mainWindow;
        }
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }
        private void client_DownloadFileCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (!this.m_Canceled)
            {
                // On failure the dialog stays open with the message, but the download button stays
                // disabled from the click, so there is no retry from here.
                if (e.Error != null)
                {
                    this.StatusText.Text = "Download failed: " + e.Error.Message;
                    return;
                }
                try
                {
                    // Starting the file path hands it to the shell's default handler, for example
                    // running a downloaded installer; any exception here or in the shutdown calls
                    // is swallowed.
                    Process.Start(this.FileDestination);
                    this.m_mainWindow.ShutDownDistinguish();
                    this.m_mainWindow.Close();
                    Application.Current.Shutdown();
                }
                catch (Exception)
                {
                }
                // Closing runs Window_Closed, which sets m_Canceled.
                base.Close();
            }
        }

        private void client_DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            int progressPercentage = e.ProgressPercentage;
            this.DownloadProgress.Value = progressPercentage;
            // A progress of 42 gives "Downloading (42%)..."; the cast to double does not change
            // the text of a whole number.
            this.StatusText.Text = "Downloading (" + ((double) progressPercentage) + "%)...";
        }
        private void DownloadFileButton_Click(object sender, RoutedEventArgs e)
        {
            // Removes any earlier copy at the destination before the new download writes there.
            if (File.Exists(this.FileDestination))
            {
                File.Delete(this.FileDestination);
            }
            this.DownloadProgress.Visibility = Visibility.Visible;
            (sender as System.Windows.Controls.Button).IsEnabled = false;
            this.m_Client.DownloadFileAsync(new System.Uri(this.URL), this.FileDestination);
            this.m_Client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(this.client_DownloadProgressChanged);
            this.m_Client.DownloadFileCompleted += new AsyncCompletedEventHandler(this.client_DownloadFileCompleted);
        }
        public string FileDestination
        {
            get
            {
                return this.m_FileDestination;
            }
            set
            {
                this.m_FileDestination = value;
            }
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
        public string URL
        {
            get
            {
                return this.m_URL;
            }
            set
            {
                this.m_URL = value;
            }
        }
        /// <summary>
        /// Runs however the window closes; the flag is set before CancelAsync so the completion
        /// event raised by cancelling is ignored.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            this.m_Canceled = true;
            this.m_Client.CancelAsync();
        }
    }
}
