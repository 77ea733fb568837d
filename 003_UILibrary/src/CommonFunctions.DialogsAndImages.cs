using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace UILibrary
{
    public static partial class CommonFunctions
    {
        public static void Alert(string title, string message)
        {
            MessageBox.Show(message, title);
        }

        /// <summary>
        /// Shows the progress window at percent with message as its title; 100 closes it.
        /// </summary>
        public static void ShowProgress(int percent, string message)
        {
            ShowProgress(percent, message, 30);
        }

        /// <summary>
        /// As ShowProgress, the window sized for messageWidth characters. Without a running WPF
        /// application nothing is shown; the progress window never stops the work it stands for.
        /// </summary>
        private static void ShowProgress(int percent, string message, int messageWidth)
        {
            try
            {
                Application application = Application.Current;
                if (application == null)
                {
                    return;
                }
                application.Dispatcher.Invoke(new Action(() =>
                {
                    if (percent >= 100)
                    {
                        AppLoadingProgressBarWindow.m_Shown?.Close();
                        AppLoadingProgressBarWindow.m_Shown = null;
                        return;
                    }
                    if (AppLoadingProgressBarWindow.m_Shown == null)
                    {
                        AppLoadingProgressBarWindow.m_Shown = new AppLoadingProgressBarWindow();
                        AppLoadingProgressBarWindow.m_Shown.Show();
                    }
                    AppLoadingProgressBarWindow.m_Shown.Title = message;
                    AppLoadingProgressBarWindow.m_Shown.Width = Math.Max(messageWidth, (message ?? "").Length) * 8 + 40;
                    AppLoadingProgressBarWindow.m_Shown.pbStatus.Value = percent;
                }));
                if (application.Dispatcher.CheckAccess())
                {
                    // Lets the window draw before the caller keeps this thread busy.
                    application.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() => { }));
                }
            }
            catch (Exception e)
            {
                Log("Progress not shown: " + e.Message);
            }
        }

        /// <summary>
        /// Loads an image fully into memory, so that the file is not kept open and can be
        /// overwritten or deleted while the image is shown.
        /// </summary>
        public static BitmapImage LoadBitmapImageNolock(string path)
        {
            var image = new BitmapImage();
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
            }
            image.Freeze();
            return image;
        }

        /// <summary>
        /// Makes a preset's thumbnails from the image &lt;kind&gt;.jpg (or .png) that the scripts or
        /// the previewer left in the "script" runtime folder: &lt;name&gt;_174.jpg and &lt;name&gt;_512.jpg
        /// in folder. Does nothing when there is no such image.
        /// </summary>
        public static void SaveThumb(string kind, string folder, string name)
        {
            string source = Path.Combine(GetRuntimePath("script"), kind + ".jpg");
            if (!File.Exists(source))
            {
                source = Path.Combine(GetRuntimePath("script"), kind + ".png");
                if (!File.Exists(source))
                {
                    return;
                }
            }
            using (var stream = new MemoryStream(File.ReadAllBytes(source)))
            using (var image = System.Drawing.Image.FromStream(stream))
            {
                foreach (int size in new[] { 174, 512 })
                {
                    using (var thumb = new Bitmap(size, size))
                    {
                        using (Graphics graphics = Graphics.FromImage(thumb))
                        {
                            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            graphics.DrawImage(image, 0, 0, size, size);
                        }
                        thumb.Save(Path.Combine(folder, name + "_" + size + ".jpg"), ImageFormat.Jpeg);
                    }
                }
            }
        }
    }
}
