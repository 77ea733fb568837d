/*
 * Classifies a Photoshop document by its selection bounds and paths into an ERootType, and
 * rebuilds the normal view by hiding all views, binding a NormalObject for the active layer or a
 * given layer set, and marking the view visible in settings. The static mainWindow must be
 * assigned before either reload runs.
 */
using Microsoft.Win32;
using System;
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.CSharp.RuntimeBinder;
using NDO.Properties;
using UILibrary;

namespace NDO
{
    partial class CWindowFunctions
    {
        public static MainWindow mainWindow;

        public static ERootType GetAbstractRootType(dynamic _document)
        {
            try
            {
                //For mattes
                if (PhotoshopCustomFunctions.GetBoundsStringID(_document.Selection.Bounds as Array) == "matches") return ERootType.ART_MATTE;
                // Any result of the bounds check that doesn't throw returns here, so the path
                // checks below run only after a COMException.
                return default(ERootType);
            }
            catch (COMException comException) { }
            try
            {
                int textureChecker = PhotoshopCustomFunctions.FirstPathIndexOf(3, _document);
                // A result of -1 means no matching path, so the surface fallback applies.
                if (textureChecker != -1)
                {
                    if (_document.PathItems[textureChecker].SubPathItems[1].Closed) return ERootType.ART_PACKED;
                    return ERootType.ART_CURVED;
                }
            }
            catch (COMException comException) { }
            return ERootType.ART_SURFACE_GENERIC;
        }

        public static void ReloadMultiNormalUI()
        {
            HideAllViews();

            // The "as" cast gives null if no such element exists or it has another type, and the
            // DataContext assignment would then throw.
            NormalView nView = mainWindow.FindName("NormalView") as NormalView;
            var temp = new NormalObject(EvvezoPSWrapper.App.ActiveDocument.ActiveLayer, true);
            nView.DataContext = temp;

            Settings.Default.NormalViewVisibility = true;
        }

        public static void ReloadMultiNormalUI(dynamic layerSet)
        {
            HideAllViews();

            mainWindow.DataContext = new Layer(ERootType.ART_NORMAL_GROUP, "Multi-normal");

            NormalView nView = mainWindow.FindName("NormalView") as NormalView;
            var temp = new NormalObject(layerSet, true);
            nView.DataContext = temp;

            Settings.Default.NormalViewVisibility = true;
        }
    }
}
