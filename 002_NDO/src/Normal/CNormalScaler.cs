/*
 * Builds a Photoshop layer group named by m_Name from the selected layers, adding a mid-grey solid
 * colour fill and a channel mixer adjustment. CreateScaler does this in one JavaScript run.
 * CreateScaler2 does it through separate COM calls, keeping the group at zero opacity until it is
 * built. Both go through the lazily cached App.
 */
using System;
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO.Normal
{
    class CNormalScaler
    {
        static string m_Name = "NORMAL";
        static object m_App = null;

        public static void CreateScaler()
        {
            string js = PhotoshopCustomFunctions.CreateScalerJS() + $@"
                CreateScaler();" +
                CWindowFunctions.SetNormalChannelsJS(false);

            // Tabs and line breaks become spaces so the script fits inside one quoted argument,
            // letting suspendHistory record it as a single history step.
            string jsMod = $@"activeDocument.suspendHistory(""Create normal group"",""" + System.Text.RegularExpressions.Regex.Replace(js, @"[\n\r\t]", " ") + @""");";

            // Versions starting with "9" get the unwrapped script; all others get the
            // history-wrapped one.
            App.DoJavaScript(EvvezoPSWrapper.Version.ToString().StartsWith("9") ? js : jsMod, null, null);
        }

        public static void CreateScaler2()
        {
            string mixerName = " ";
            string colourName = "  ";


            // The build is skipped if a layer with the mixer's name already exists, so repeat
            // calls add nothing.
            if (!PhotoshopCustomFunctions.LayerExists(mixerName))
            {
                // Group selected layers
                dynamic layer = App.ActiveDocument.ActiveLayer;
                // A background layer is turned into an ordinary layer before grouping.
                if ((int)layer.LayerType == (int)EPsLayerType.psArtLayer && layer.IsBackgroundLayer == true)
                    layer.IsBackgroundLayer = false;
                PhotoshopCustomFunctions.GroupSelected(m_Name);
                Hide();

                // Add grey layer
                object colour = PhotoshopCustomFunctions.AddSolidColorLayer(colourName, 128, 128, 128);
                PhotoshopCustomFunctions.DeleteLayerMask(false);

                // Add channel mixer
                PhotoshopCustomFunctions.AddChannelMixerLayer(mixerName, 100, 100, 100, 50);
                PhotoshopCustomFunctions.DeleteLayerMask(false);
                App.ActiveDocument.ActiveLayer = layer; //After ungrouping, the group dissappears
                // The original layer is stacked above the grey fill layer.
                layer.MoveBefore(colour);

                // Ungroup
                if (layer.Name == "Creating normal")
                    PhotoshopCustomFunctions.UngroupLayers();

                Show();
            }
        }

        public static void Hide()
        {
            try
            {
                PhotoshopCustomFunctions.SetOpacityOfLayer(0, m_Name);
            }
            catch (COMException)
            {
                // Layer did not exist
            }
        }

        public static void Show()
        {
            try
            {
                PhotoshopCustomFunctions.SetOpacityOfLayer(100, m_Name);
            }
            catch (COMException)
            {
                // Layer did not exist
            }
        }

        static dynamic App
        {
            get
            {
                // The application object is fetched once on first use and reused afterwards.
                if (m_App == null)
                {
                    m_App = EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }
    }
}
