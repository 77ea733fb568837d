using UILibrary;
using System;
using System.Windows;

using Microsoft.Win32;

// To edit the Photoshop dll, right click reference, select properties and set 'Embed Interop Types' to false

#pragma warning disable CS0618 // Type or member is obsolete

namespace NDO.AmbientOcclusion
{
    public partial class AmbientOcclusionObject
    {
        #region External functions
        private bool SetScale(double _scale)
        {
            dynamic actionDescriptor = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            // Built once and reused, so all four layers get the same percentage.
            actionDescriptor.PutUnitDouble((int)App.StringIDToTypeID("scale"), (int)App.StringIDToTypeID("percentUnit"), _scale);

            try
            {

                //For each layer
                for (int i = 1; i <= 4; i++)
                {
                    //Set active layer.
                    App.ActiveDocument.ActiveLayer = m_AOLayerSet.Layers[i];

                    //Change scale. For some reason Adobe have hidden this function, but it still works.
                    App.ExecuteAction((int)App.StringIDToTypeID("scaleEffectsEvent"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                }

                App.ActiveDocument.ActiveLayer = m_AOLayerSet;

                //Group all layers into the AO layer set.
                m_AOLayerSet = PhotoshopCustomFunctions.CloseGroup(m_AOLayerSet);

                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Layers scaled before the failure keep their new scale.
                return false;
            }
        }
        private string ApplyAOPropertiesJS()
        {
            return "SetLayerFX('Up', 0); SetLayerFX('Down', 1); SetLayerFX('Right', 2); SetLayerFX('Left', 3); " + SetLayerFXJS();
        }
        private void ApplyAOProperties()
        {
            string js = ApplyAOPropertiesJS();
            // The script goes inside a double-quoted suspendHistory argument, so newlines and tabs
            // become spaces to keep it one line; the whole run is then a single "AO tweak" undo
            // step.
            string js2 = "activeDocument.suspendHistory(\"AO tweak\",\"" + System.Text.RegularExpressions.Regex.Replace(js , @"[\n\r\t]"," ") + "\");";
            // A version starting with "9" runs the plain script without the single-step history
            // wrapper.
            App.DoJavaScript(UILibrary.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? js : js2, null, null);
        }
        #endregion
    }
}

#pragma warning restore CS0618 // Type or member is obsolete
