/*
 * Builds a normal map from a height source in a new document, then copies that document's
 * instructions text back into the starting document. When a "HEIGHT" layer can be duplicated into
 * a new "Normal" document, it is merged over a gray fill and auto-levelled. Otherwise the first
 * layer is duplicated instead. After conversion, the starting document is briefly reactivated to
 * receive the text and refresh the "Height" previewer, and the generated document ends up active.
 */
using System;
using Microsoft.Win32;
using System.IO;
using UILibrary;
using NDO.Normal;
using NDO.Properties;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static void HeightToNormal()
        {
            // Kept so the starting document can be reactivated at the end to receive the
            // instructions text.
            var originalDoc = App.ActiveDocument;

            if (DuplicateLayerToNewDocument("HEIGHT", "Normal"))
            {
                App.ActiveDocument.ActiveLayer.Merge();
                // Filling gray behind the merged pixels gives transparent areas a neutral value
                // before AutoLevels stretches the tonal range.
                Fill("gray", 100, "behind");
                App.ActiveDocument.ActiveLayer.AutoLevels();
            }
            else
            {
                var heightLayerObj = DuplicateToNewDocument("first", "Normal", true);
                heightLayerObj.ArtLayers.Add().Delete();
            }

            // Because index is fixed at 2, only the case 2 branch runs, and cases 0 and 1 are
            // skipped.
            var index = 2;

            switch (index)
            {
                case 0:

                    var origVal = Settings.Default.AutoCreateNormal;
                    Settings.Default.AutoCreateNormal = true;
                    var normalObject = new NormalObject(UILibrary.ERootType.HEIGHT);
                    Settings.Default.AutoCreateNormal = false;

                    normalObject.Size = 16;
                    normalObject.Curve = "Half Round";

                    CNormalScaler.CreateScaler();

                    normalObject.Render();

                    break;

                case 1:

                    var filePath = System.IO.Path.GetFullPath(UILibrary.EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets\\General\\Standard\\Height to Normal.xml");
                    var normalObj = new NormalObject(UILibrary.ERootType.UVNORMAL);

                    normalObj.ApplyPreset(filePath);
                    CWindowFunctions.ReloadUI();

                    break;

                case 2:

                    HeightToRegularNormal();
                    NormalToNDO();
                    CWindowFunctions.SetNormalChannels(false);
                    break;

                default:
                    break;
            }

            var previousDoc = App.ActiveDocument;

            // Read while the generated document is still active, because the next line switches
            // App.ActiveDocument.
            string instructions = App.ActiveDocument.Info.Instructions;

            App.ActiveDocument = originalDoc;

            App.ActiveDocument.Info.Instructions = instructions;
            UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Height", true);

            // Reactivates the generated document so it stays in front after the copy.
            App.ActiveDocument = previousDoc;
        }
    }
}
