using System;
using System.Collections;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using UILibrary;
using Debug = System.Diagnostics.Debug;

namespace NDO
{
    public partial class ConverterWindow : Window
    {
        HwndSource hwndSource; // WPF resizing of borderless windows requires hwnd information

        // Photoshop new document mode (RGB) and fill (transparent)
        private const int PsNewRGB = 2;
        private const int PsTransparent = 3;
        private bool keepOpenAfterConvert;

        #region Public Methods

        public ConverterWindow()
        {
            InitializeComponent();
            SourceInitialized += InitializeWindowSource;
            // Both buttons are enabled only from the state at construction and are not refreshed
            // while the window is open.
            ActiveDocConvertButton.IsEnabled = (EvvezoPSWrapper.App.Documents.Count > 0) ? true : false;
            ClipBoardConvertButton.IsEnabled = System.Windows.Clipboard.GetDataObject().GetDataPresent(System.Windows.DataFormats.Bitmap);
        }


        #endregion

        #region Resize Logic

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = PresentationSource.FromVisual((Visual)sender) as HwndSource;
        }

        /// <summary>
        /// These values are added to 61440 in ResizeWindow, so each number, not only its name,
        /// decides the edge that moves; Left gives 61441 and BottomRight 61448.
        /// </summary>
        public enum ResizeDirection
        {
            Left = 1,
            Right = 2,
            Top = 3,
            TopLeft = 4,
            TopRight = 5,
            Bottom = 6,
            BottomLeft = 7,
            BottomRight = 8,
        }

        private void ResizeWindow(ResizeDirection direction)
        {
            // Needs hwndSource, which is null until SourceInitialized has fired.
            SendMessage(hwndSource.Handle, 0x112, (IntPtr)(61440 + (int)direction), IntPtr.Zero);
        }

        private void ResetCursor(object sender, MouseEventArgs e)
        {
            // Holding the cursor while the button is down keeps the resize cursor during a drag
            // that leaves the thin edge rectangle.
            if (Mouse.LeftButton != MouseButtonState.Pressed)
            {
                Cursor = Cursors.Arrow;
                LayoutRoot.IsEnabled = true;
            }
        }

        private void Resize(object sender, MouseButtonEventArgs e)
        {
            // LayoutRoot stays disabled until ResetCursor sees a mouse move with the left button
            // released. A rectangle name not listed below still disables it but starts no resize.
            LayoutRoot.IsEnabled = false;
            // Each case string must match an x:Name of an edge rectangle in the XAML.
            var direction = (sender as Rectangle).Name;
            switch (direction)
            {
                case "left":
                    ResizeWindow(ResizeDirection.Left); break;
                case "right":
                    ResizeWindow(ResizeDirection.Right); break;
                case "top":
                    ResizeWindow(ResizeDirection.Top); break;
                case "topLeft":
                    ResizeWindow(ResizeDirection.TopLeft); break;
                case "topRight":
                    ResizeWindow(ResizeDirection.TopRight); break;
                case "bottom":
                    ResizeWindow(ResizeDirection.Bottom); break;
                case "bottomLeft":
                    ResizeWindow(ResizeDirection.BottomLeft); break;
                case "bottomRight":
                    ResizeWindow(ResizeDirection.BottomRight); break;
            }
        }

        private void DisplayResizeCursor(object sender, MouseEventArgs e)
        {
            var direction = (sender as Rectangle).Name;
            switch (direction)
            {
                case "left":
                    Cursor = Cursors.SizeWE; break;
                case "right":
                    Cursor = Cursors.SizeWE; break;
                case "top":
                    Cursor = Cursors.SizeNS; break;
                case "topLeft":
                    Cursor = Cursors.SizeNWSE; break;
                case "topRight":
                    Cursor = Cursors.SizeNESW; break;
                case "bottom":
                    Cursor = Cursors.SizeNS; break;
                case "bottomLeft":
                    Cursor = Cursors.SizeNESW; break;
                case "bottomRight":
                    Cursor = Cursors.SizeNWSE; break;
            }
        }

        #endregion

        #region Window Logic

        // Drag anywhere to move window
        private void Drag(object sender, MouseButtonEventArgs e)
        {
            // PreviewMouseDown also fires for right and middle clicks, and DragMove throws
            // InvalidOperationException unless the left button is down.
            try
            {
                DragMove();
            }
            catch (InvalidOperationException)
            { }
        }

        // Exit button
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion

        #region Popup Animation
        private void TogglePopup(Popup popup, bool toggle)
        {
            // Animation is switched off before closing so the popup vanishes at once. The open
            // branch only sets Fade and leaves IsOpen to the caller.
            if (!toggle)
            {
                popup.PopupAnimation = PopupAnimation.None;
                popup.IsOpen = false;
            }
            else
            {
                popup.PopupAnimation = PopupAnimation.Fade;
            }
        }
        #endregion

        #region MapConversion

        private void IsTileableCheckBox_Click(object sender, RoutedEventArgs e)
        {
            // If the IsTileable is checked, check it also in the edge bevel settings
            // i.e. No sense bevel edges of a tileable map.

            if (Properties.Settings.Default.NoEdgeBevel)
                Properties.Settings.Default.NoEdgeBevel = !Properties.Settings.Default.IsTileable;
        }

        private void ConvertFile(object sender, RoutedEventArgs e)
        {
            // OpenFileDialog may change the process working directory, so it is restored whatever
            // the result.
            var workingDir = System.Environment.CurrentDirectory;

            OpenFileDialog dialog = new OpenFileDialog
            {
                Title = "Select one or more maps!",
                FileName = "Map",
                DefaultExt = ".psd",
                Filter = "All files (*.*)|*.*",
                Multiselect = true // selecting more than one file will load them as individual Photoshop documents.
            };

            var result = dialog.ShowDialog();
            System.Environment.CurrentDirectory = workingDir;

            if (result == true)
            {
                keepOpenAfterConvert = true;
                foreach (var filename in dialog.FileNames)
                {
                    // Files that fail to open are skipped.
                    if (PhotoshopCustomFunctions.OpenFile(filename))
                    {
                        // A file that already has a NORMAL layer is not converted to NDO a second
                        // time.
                        if (ConvertFromNormalButton.IsChecked.Value && !PhotoshopCustomFunctions.LayerExists("NORMAL"))
                        {
                            PhotoshopCustomFunctions.NormalToNDO();
                            CWindowFunctions.SetNormalChannels(false);
                        }
                        Convert();
                    }
                }
                keepOpenAfterConvert = false;
                if (!this.IsVisible) this.Close();
                // Runs once after every file, and only when the dialog was confirmed.
                CWindowFunctions.ReloadUI(); // Because we changed the documents
            }
        }

        private void ConvertActiveDoc(object sender, RoutedEventArgs e)
        {
            Convert();
            CWindowFunctions.ReloadUI(); // Because we changed the documents
        }

        private void Convert()
        {
            // Each run ends by closing this window, unless more files are still to convert.
            this.Hide(); // Don't want the window captured in the overview layer.
            String documentType = String.Empty;
            if (ConvertFromNormalButton.IsChecked.Value)
            {
                documentType = "Normal";
            }
            else if (ConvertFromCavityButton.IsChecked.Value)
            {
                documentType = "Cavity";
            }
            else if (ConvertFromHeightButton.IsChecked.Value)
            {
                documentType = "Height";
            }

            ArrayList convertTo = new ArrayList();
            // Get the buttons that have been pressed and make a list.
            foreach (ListBoxItem lbi in ConvertListBox.SelectedItems)
            {
                // The x:Name of each item is the key handed to ConvertInput, so renaming an item
                // in the XAML changes what is produced. SelectedItems keeps the order in which
                // items were clicked.
                convertTo.Add(lbi.Name);
            }
            // We want to ensure that if the user selected ConvertToN, then it should be processed first if any other maps need NORMAL (ex. HAR)
            String normalCheck = "ConvertToN";
            if (convertTo.Contains(normalCheck))
            {
                convertTo.Remove(normalCheck);
                convertTo.Insert(0, normalCheck);
            }

            PhotoshopCustomFunctions.ConvertInput(documentType, convertTo);
            if (!keepOpenAfterConvert) Close();
        }

        private void ConvertClipBoard(object sender, RoutedEventArgs e)
        {
            String documentType = String.Empty;
            if (ConvertFromNormalButton.IsChecked.Value)
            {
                documentType = "Normal";
            }
            else if (ConvertFromCavityButton.IsChecked.Value)
            {
                documentType = "Cavity";
            }
            else if (ConvertFromHeightButton.IsChecked.Value)
            {
                documentType = "Height";
            }

            if (PasteClipBoardToNewDocument(documentType))
            {
                if (documentType == "Normal" && !PhotoshopCustomFunctions.LayerExists("NORMAL"))
                {
                    PhotoshopCustomFunctions.NormalToNDO();
                    CWindowFunctions.SetNormalChannels(false);
                }
                Convert();
                CWindowFunctions.ReloadUI(); // Because we changed the documents
            }
        }

        private bool PasteClipBoardToNewDocument(String documentName)
        {
            // Open a new document and paste whatever is in the clipboard
            if (System.Windows.Clipboard.GetDataObject().GetDataPresent(System.Windows.DataFormats.Bitmap))
            {
                BitmapSource clipboardImage = System.Windows.Clipboard.GetImage();
                // The new document takes the clipboard image's pixel size and is named after the
                // source type, for example "Height".
                EvvezoPSWrapper.App.Documents.Add((double)clipboardImage.PixelWidth, (double)clipboardImage.PixelHeight, null, documentName, PsNewRGB, PsTransparent, null, null, null);
                if (PhotoshopCustomFunctions.Paste())
                    return true;
            }

            // Shown both when no bitmap is on the clipboard and when the paste fails.
            new CEHModalDialog("No image was found in clipboard!", "Oops!", false).ShowDialog();
            return false;
        }

        #endregion

        private void ConvertListBoxItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ListBoxItem lbi = sender as ListBoxItem;
            // If item was hidden, make sure it's not selected.
            if (lbi.Visibility != Visibility.Visible)
                lbi.IsSelected = false;
        }
    }
}
