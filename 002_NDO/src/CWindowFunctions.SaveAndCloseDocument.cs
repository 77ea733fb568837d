/*
 * Saves or closes the active document through the COM wrapper and hands focus back to the given
 * WPF window. COM failures are swallowed and never reach the caller.
 */
using System.Windows;
using Microsoft.Win32;

namespace NDO
{
    partial class CWindowFunctions
    {
        static public void SaveDocument(Window _window)
        {
            try
            {
                UILibrary.EvvezoPSWrapper.App.ActiveDocument.Save();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Reached when a plain Save throws a COMException. It falls back to SaveAs with an
                // empty path and the wrapper's save options, and a second failure is ignored.
                try
                {
                    UILibrary.EvvezoPSWrapper.App.ActiveDocument.SaveAs("",
                                                          UILibrary.EvvezoPSWrapper.GetPhotoshopSaveOptions(), false,
                                                          2);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                }
            }
            // Runs whether or not either save succeeded.
            _window.Activate();
        }

        static public void CloseDocument(Window _window)
        {
            try
            {
                UILibrary.EvvezoPSWrapper.App.ActiveDocument.Close();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Focus returns here only when Close fails; after a successful close the window is
                // not activated.
                _window.Activate();
            }
        }

        static public SaveFileDialog SaveDialog(string _title, string _initialDirectory, string _fileName, string _defaultExt, string _filter)
        {
            // The dialog is returned without being shown, so the caller must call ShowDialog.
            return new SaveFileDialog()
            {
                Title = _title,
                InitialDirectory = _initialDirectory,
                FileName = _fileName,
                DefaultExt = _defaultExt,
                Filter = _filter,
            };
        }
    }
}
