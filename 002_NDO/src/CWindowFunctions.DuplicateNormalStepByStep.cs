/*
 * Duplicates the layer group behind the window's NormalView in the Photoshop document and gives
 * the copy its own identity: each copied child layer is renamed by swapping the source object's
 * GUID text for a new short GUID, then the group is closed and the UI reloaded.
 */
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using System.Runtime.CompilerServices;
using Color = System.Windows.Media.Color;
using Point = System.Windows.Point;
using UILibrary;
using System.Windows.Shell;

namespace NDO
{
    partial class CWindowFunctions
    {
        public static void DuplicateNormal2(Window _window)
        {
            
            NormalObject _data = (_window.FindName("NormalView") as NormalView).DataContext as NormalObject;
            if(_data.LayerSet != null)
            {
                // The scaler is hidden while layers are duplicated and renamed, and shown again
                // once the copy is finished.
                Normal.CNormalScaler.Hide();

                var Settings = _data.LayerSet;
                (EvvezoPSWrapper.App).ActiveDocument.ActiveLayer = Settings;

                string originalname = _data.GUID.ToString();

                //layersettings before
                dynamic LayerSetBefore;
                string newname;
                newname = (string)ShortGuid.NewGuid();
                LayerSetBefore = PhotoshopCustomFunctions.Duplicate(_data.LayerSet.Name, 2);

                int layerSetCount = 1;
                // Photoshop layer collections are indexed from 1, so the loop runs from 1 to Count
                // inclusive.
                while (layerSetCount <= LayerSetBefore.Layers.Count)
                {
                    (EvvezoPSWrapper.App).ActiveDocument.ActiveLayer = LayerSetBefore.Layers[layerSetCount];
                    // The new name comes from the source layer at the same index, so a source
                    // layer "Mask_abc" with originalname "abc" becomes "Mask_" followed by
                    // newname.
                    LayerSetBefore.Layers[layerSetCount].Name = Settings.Layers[layerSetCount].Name.Replace(originalname, newname); 

                    layerSetCount += 1;
                }

                (EvvezoPSWrapper.App).ActiveDocument.ActiveLayer = LayerSetBefore;
                PhotoshopCustomFunctions.CloseGroup(LayerSetBefore);
                Normal.CNormalScaler.Show();
                _data = new NormalObject(true);
                ReloadUI();

            }

        }


    }
}
