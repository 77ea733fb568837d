/*
 * Static editor commands that act on the active document of the application behind
 * EvvezoPSWrapper.App. Most of them either forward a short code string to PhotoshopCustomFunctions
 * or read and set layer properties directly. The layer selection commands swallow COM and binder
 * errors, so a failed lookup or assignment just leaves the selection as it was.
 */
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using UILibrary;

namespace NDO
{
    partial class CWindowFunctions
    {
        public static void HideAllViews()
        {
            // A chained assignment sets all ten view flags to false in the settings object.
            // Nothing here calls Save, so the change is only in memory.
            Properties.Settings.Default.NormalViewVisibility = Properties.Settings.Default.AmbientOcclusionViewVisibility = Properties.Settings.Default.ManualNormalCreationViewVisibility = Properties.Settings.Default.UncontainedViewVisibility = Properties.Settings.Default.LayerSetViewVisibility = Properties.Settings.Default.CreateDocumentViewVisibility = Properties.Settings.Default.PhotographOptionsViewVisibility = Properties.Settings.Default.NoBevelOptionsViewVisibility = Properties.Settings.Default.DiffuseViewVisibility = Properties.Settings.Default.DisplacementViewVisibility = false;
        }

        public static void SelectLayerParent()
        {
            // Any COMException raised by the host while reading the parent or assigning it is
            // ignored, which makes the command a no-op.
            try
            {
                EvvezoPSWrapper.App.ActiveDocument.ActiveLayer = EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Parent;
            }
            catch (COMException)
            {

            }
        }

        public static void SelectLayerChild()
        {
            // Indices are 1-based: this picks the first child of the active group, if any.
            try
            {
                // The layer is held as dynamic so that Layers can be looked up at run time. If the
                // lookup fails, the binder or COM exception is caught below.
                dynamic _active = EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
                if (_active.Layers.Count > 0)
                {
                    EvvezoPSWrapper.App.ActiveDocument.ActiveLayer = _active.Layers[1];
                }
            }
            catch (RuntimeBinderException)
            {

            }
            catch (COMException)
            {

            }
        }

        public static void SelectPreviousLayer()
        {
            PhotoshopCustomFunctions.SelectNextLayer("Frwr");
        }

        public static void SelectNextLayer()
        {
            PhotoshopCustomFunctions.SelectNextLayer("Bckw");
        }

        public static void ZoomIn()
        {
            PhotoshopCustomFunctions.SetZoom("ZmIn");
        }

        public static void ZoomOut()
        {
            PhotoshopCustomFunctions.SetZoom("ZmOt");
        }

        public static void ZoomNormal()
        {
            PhotoshopCustomFunctions.SetZoom("ActP");
        }

        public static void ToggleVisibility()
        {
            // There is no try/catch here, so this count check is all that keeps the code from
            // reaching ActiveDocument when no document is open.
            if (EvvezoPSWrapper.App.Documents.Count != 0)
            {
                EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Visible = !EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Visible;
            }
        }

        public static void Paste()
        {
            PhotoshopCustomFunctions.Paste();
        }

        public static void FreeTransform(Window _window)
        {
            PhotoshopCustomFunctions.FreeTransform();
            // Brings the given window back to the foreground once the transform call returns.
            _window.Activate();
        }

        public static void CopyToClipboard()
        {
            // The script selects the whole canvas, calls copy(true), then deselects.
            string _statement1 = @"
                var aDSel = activeDocument.selection;
                aDSel.selectAll();
                aDSel.copy(true);
                aDSel.deselect();
            ";

            // Line breaks and tabs become spaces because the script is placed inside a
            // double-quoted JavaScript string literal. suspendHistory then runs it as one named
            // history step.
            string _statement2 = "activeDocument.suspendHistory(\"Copy to Clipboard\",\"" + Regex.Replace(_statement1, "[\n\r\t]", " ") + "\");";

            // A version string that starts with "9", such as "9.0", runs the plain script. A
            // version such as "10.0" gets the history-wrapped form.
            EvvezoPSWrapper.App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? _statement1 : _statement2, null, null);
        }
    }
}
