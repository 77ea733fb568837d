/*
 * Builds scripting-language programs as C# strings and runs them in Photoshop to give the active
 * layer or group, or a normal-map file, the NDO treatment by stacking solid-fill layer effects or
 * solid-color fill layers, alongside two small helpers for listing layer names and trimming curve
 * strings. Each script is one verbatim string, with CreateScalerJS and SetNormalChannelsJS spliced
 * in as text. Its whitespace is flattened and it is wrapped in activeDocument.suspendHistory so it
 * runs as a single named history step. The methods share no C# state, so each call stands alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

using System.Xml.XPath;
using System.Windows.Threading;
using System.Windows.Forms;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Walks layer item indices in order and collects names of group starts, plus ordinary
        /// layer content when _includeLayers is true; any other section type reported for an index
        /// is skipped.
        /// </summary>
        public static List<string> GetLayerNames(bool _searchEntireDocument, bool _includeLayers)
        {
            // The upper bound is either the document-wide layer count or only the number of
            // children of the active layer, but the loop below still walks indices from the start
            // regardless of which bound was chosen.
            int layerCount = _searchEntireDocument ? UILibrary.PhotoshopCustomFunctions.GetDocumentLayerCount() : App.ActiveDocument.ActiveLayer.Layers.Count;
            // The loop starts at 0 when a background exists and at 1 otherwise, so with a count of
            // 5 it visits indices 0 to 5 (six items) or 1 to 5 (five items).
            int startIndex = UILibrary.PhotoshopCustomFunctions.DocumentHasBackground() ? 0 : 1;

            List<string> layerNames = new List<string>();

            // Resolved once and passed to every GetLayerType call instead of being looked up again
            // per index.
            int layerSectionId = (int)App.StringIDToTypeID("layerSection");

            // The bound is inclusive, so index layerCount itself is visited.
            for (int i = startIndex; i <= layerCount; i++)
            {
                string layerType = UILibrary.PhotoshopCustomFunctions.GetLayerType(i, layerSectionId);

                // Example: section types start, content, content give one name with _includeLayers
                // false and three names with it true.
                if (layerType == "layerSectionStart")
                {
                    layerNames.Add(GetNameByItemIndex(i));
                }
                else if (_includeLayers && layerType == "layerSectionContent")
                {
                    layerNames.Add(GetNameByItemIndex(i));
                }
            }

            // Names are in index order; an empty list comes back when nothing matches.
            return layerNames;
        }

        /// <summary>
        /// Returns only the text after the last '=', so "a=b=linear" gives "linear", "x=" gives an
        /// empty string, and text without '=' is returned unchanged; a null argument throws on
        /// Contains.
        /// </summary>
        public static string ConvertToSafeCurve(string curveType)
        {
            if(curveType.Contains("="))
            {
                int lastEquals = curveType.LastIndexOf("=");

                return curveType.Substring(lastEquals + 1);
            }

            return curveType;
        }

        /*
         * NDO Tools
         */

        public static void NormalToNDO()
        {
            // The script prepends CreateScalerJS and calls CreateScaler before defining the
            // helpers. Each helper builds an action descriptor and runs it with dialogs
            // suppressed, returning false instead of throwing on failure, so main carries on after
            // a failed step. For a group, main selects its first child, adds a linear-burn fill
            // layer and then a normal fill layer, deletes the target channel after each, moves the
            // active layer to the group's end, and reselects the group. Any other layer only gets
            // the solid-fill effect.
            string js = CreateScalerJS() + @"CreateScaler();
            function NormalToNDO(blendInterior, scale, enabled, mode, opacity, red, green, blue) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putBoolean( stringIDToTypeID( 'blendInterior' ), blendInterior );
	            var dsc3 = new ActionDescriptor();
	            dsc3.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	            var dsc4 = new ActionDescriptor();
	            dsc4.putBoolean( charIDToTypeID( 'enab' ), blendInterior );
	            dsc4.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            dsc4.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), scale );
	            var dsc5 = new ActionDescriptor();
	            dsc5.putDouble( stringIDToTypeID( 'red' ), red );
	            dsc5.putDouble( charIDToTypeID( 'Grn ' ), green );
	            dsc5.putDouble( stringIDToTypeID( 'blue' ), blue );
	            dsc4.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc5 );
	            dsc3.putObject( stringIDToTypeID( 'solidFill' ), stringIDToTypeID( 'solidFill' ), dsc4 );
	            dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc3 );
	            dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function AddSolidColor(name, mode, red, green, blue) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putClass( stringIDToTypeID( 'contentLayer' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putString( stringIDToTypeID( 'name' ), name );
	            dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            var dsc3 = new ActionDescriptor();
	            var dsc4 = new ActionDescriptor();
	            dsc4.putDouble( stringIDToTypeID( 'red' ), red );
	            dsc4.putDouble( charIDToTypeID( 'Grn ' ), green );
	            dsc4.putDouble( stringIDToTypeID( 'blue' ), blue );
	            dsc3.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc4 );
	            dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'solidColorLayer' ), dsc3 );
	            dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'contentLayer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function DeleteMask() {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	            try {
		            executeAction( stringIDToTypeID( 'delete' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function main()
            {
                if(documents.length == 0) return;

                var aD = activeDocument;
                var aL = aD.activeLayer;

                if(aL.typename == 'LayerSet')
                {
                    aD.activeLayer = aL.layers[0];
                    AddSolidColor(' ', 'linearBurn', 255, 255, 128);
                    DeleteMask();
                    AddSolidColor(' ', 'normal', 128, 128, 255);
                    DeleteMask();
                    aD.activeLayer.move(aL, ElementPlacement.PLACEATEND);
                    aD.activeLayer = aL;
                }
                else
                {
                    NormalToNDO(true, 100, true, 'linearBurn', 100, 255, 255, 128);
                }
            }

            main();
            ";

            // Tabs and newlines become spaces so the script fits in one double-quoted literal for
            // suspendHistory. This is why the embedded code uses only single quotes and must not
            // contain // comments, which would swallow the rest of the flattened line. Nothing
            // runs unless a document is open.
            string executedJS = @"if(documents.length != 0) activeDocument.suspendHistory(""Normal to NDO Normal"",""" + Regex.Replace(js, @"[\n\r\t]", " ") + @""");";

            // Hands the wrapped script to the shared runner, using the same arguments as the
            // file-based overload.
            UILibrary.CommonFunctions.RunInvisibleJSXInstruction(
                "",
                executedJS,
                true,
                false,
                false,
                "Generating NDO Normal...",
                30);
        }

        /// <summary>
        /// File-based variant: opens normalPath, applies the same effect to the flattened image,
        /// applies the injected channel script, and saves a Photoshop-format file to outputPath.
        /// </summary>
        public static void NormalToNDO(string normalPath, string outputPath)
        {
            // Paths get forward slashes, and each quote becomes three backslashes plus a quote.
            // The outer double-quoted literal reduces this to backslash-quote, which the inner
            // single-quoted string reads as a plain quote. Example: C:\a\b's.png becomes
            // C:/a/b\\\'s.png, then C:/a/b\'s.png, then C:/a/b's.png. Flattening leaves one layer,
            // and it is converted from background to a normal layer because a background layer
            // cannot carry layer effects. CreateScaler and the channel script run only after main,
            // and the save uses lowercase extensions.
            string js = CreateScalerJS() + @"
            function NormalToNDO(blendInterior, scale, enabled, mode, opacity, red, green, blue) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putBoolean( stringIDToTypeID( 'blendInterior' ), blendInterior );
	            var dsc3 = new ActionDescriptor();
	            dsc3.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	            var dsc4 = new ActionDescriptor();
	            dsc4.putBoolean( charIDToTypeID( 'enab' ), blendInterior );
	            dsc4.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            dsc4.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), scale );
	            var dsc5 = new ActionDescriptor();
	            dsc5.putDouble( stringIDToTypeID( 'red' ), red );
	            dsc5.putDouble( charIDToTypeID( 'Grn ' ), green );
	            dsc5.putDouble( stringIDToTypeID( 'blue' ), blue );
	            dsc4.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc5 );
	            dsc3.putObject( stringIDToTypeID( 'solidFill' ), stringIDToTypeID( 'solidFill' ), dsc4 );
	            dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc3 );
	            dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function AddSolidColor(name, mode, red, green, blue) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putClass( stringIDToTypeID( 'contentLayer' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putString( stringIDToTypeID( 'name' ), name );
	            dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            var dsc3 = new ActionDescriptor();
	            var dsc4 = new ActionDescriptor();
	            dsc4.putDouble( stringIDToTypeID( 'red' ), red );
	            dsc4.putDouble( charIDToTypeID( 'Grn ' ), green );
	            dsc4.putDouble( stringIDToTypeID( 'blue' ), blue );
	            dsc3.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc4 );
	            dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'solidColorLayer' ), dsc3 );
	            dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'contentLayer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function DeleteMask() {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	            try {
		            executeAction( stringIDToTypeID( 'delete' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }
            
            function main()
            {
                open(new File('" + normalPath.Replace("\\", "/").Replace("'", "\\\\\\'") + @"'));

                var aD = activeDocument;
                aD.flatten();
                aD.activeLayer.isBackgroundLayer = false;

                NormalToNDO(true, 100, true, 'linearBurn', 100, 255, 255, 128);

                
            }

            main();

            CreateScaler(); " + CWindowFunctions.SetNormalChannelsJS(false) + @"
            var aD = activeDocument;

            var saveFile = new File('" + outputPath.Replace("\\", "/").Replace("'", "\\\\\\'") + @"');
            var saveOptions = new PhotoshopSaveOptions();
            aD.saveAs(saveFile, saveOptions, false, Extension.LOWERCASE);

            ";

            // The same guard applies here, so the whole script, including the open call, runs only
            // when some document is already open.
            string executedJS = @"if(documents.length != 0) activeDocument.suspendHistory(""Normal to NDO Normal"",""" + Regex.Replace(js, @"[\n\r\t]", " ") + @""");";

            // Uses the same runner and arguments as the parameterless overload, with only the
            // script differing.
            UILibrary.CommonFunctions.RunInvisibleJSXInstruction(
                "",
                executedJS,
                true,
                false,
                false,
                "Generating NDO Normal...",
                30);
        }

        /// <summary>
        /// Sets the target layer to linear light at 50 percent fill and adds the same linear-burn
        /// solid-fill effect as the NDO conversion; CreateScalerJS is not included.
        /// </summary>
        public static void OverlayNormal()
        {
            // A single set action carries both the layer's own blend mode and fill opacity and the
            // effect's blend mode and colour, so one step changes all of them.
            string js = @"
                function OverlayNormal(mode, fillOpacity, blendInterior, scale, enabled, mode1, opacity, red, green, blue) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	                dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
	                dsc2.putBoolean( stringIDToTypeID( 'blendInterior' ), blendInterior );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putBoolean( charIDToTypeID( 'enab' ), blendInterior );
	                dsc4.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode1 ) );
	                dsc4.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), scale );
	                var dsc5 = new ActionDescriptor();
	                dsc5.putDouble( stringIDToTypeID( 'red' ), red );
	                dsc5.putDouble( charIDToTypeID( 'Grn ' ), green );
	                dsc5.putDouble( stringIDToTypeID( 'blue' ), blue );
	                dsc4.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc5 );
	                dsc3.putObject( stringIDToTypeID( 'solidFill' ), stringIDToTypeID( 'solidFill' ), dsc4 );
	                dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                OverlayNormal('linearLight', 50, true, 100, true, 'linearBurn', 100, 255, 255, 128);
            ";

            // Wrapped like the other scripts, under the history name "Overlay Normal".
            string executedJS = @"if(documents.length != 0) activeDocument.suspendHistory(""Overlay Normal"",""" + Regex.Replace(js, @"[\n\r\t]", " ") + @""");";

            // When the wrapper's version string starts with "9", the raw script runs without the
            // suspendHistory wrapper or its open-document guard; any other version gets the
            // wrapped form. Unlike the other methods, this calls App.DoJavaScript directly instead
            // of the shared runner.
            App.DoJavaScript(
                    UILibrary.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? js : executedJS, null, null);
        }
    }
}
