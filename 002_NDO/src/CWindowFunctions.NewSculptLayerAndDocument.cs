/*
 * Creates new sculpt layers, new normal-map documents and temporary save paths, and flips a
 * normal's slant, by building JavaScript text and sending it to the host image editor through
 * CommonFunctions. NewSculptLayer either runs a long action script or adds a plain layer, then
 * builds a sculpt NormalObject while two settings are briefly forced on. The NewDocument overloads
 * share one order of steps: pick a path (falling back to a timestamped folder under
 * ApplicationData from GetTempNormalPath), create the document with the size/name overload, reload
 * the UI, save as PSD, then point the previewer at a "previewer" folder beside the file.
 * EscapeJSQuotes guards every name and path placed inside a single-quoted script literal.
 */
using NDO.Normal;
using UILibrary;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace NDO
{
    partial class CWindowFunctions
    {
        /// <summary>
        /// Adds a sculpt layer, registers it as a sculpt NormalObject, selects the brush tool and
        /// starts the host executable; if any step throws, the empty catch ends the method and the
        /// later steps are skipped.
        /// </summary>
        public static void NewSculptLayer(bool edgeLess)
        {
            try
            {
                // The edgeless script deselects, makes a layer named 'New sculpt layer', fills it,
                // sets its fill opacity to 0 with an RGB 255, 0, 0 colour in its layer style,
                // scales it past the canvas, adds an empty layer, selects the named layer into the
                // selection, merges the pair and renames the result.
                if (edgeLess)
                {
                    // SculptRadius is spliced into the script as text, so its string form becomes
                    // JavaScript source; the scale step then uses (width + radius) / width * 100,
                    // e.g. width 1000 and radius 20 give 102 percent, so the layer overhangs each
                    // edge by about 10 px.
                    string s = @"
var layerName = 'New sculpt layer';
var aD = activeDocument;
aD.selection.deselect();
var radius = " + NDO.Properties.Settings.Default.SculptRadius + @";

var id360 = charIDToTypeID( 'Mk  ' );
var desc60 = new ActionDescriptor();
var id361 = charIDToTypeID( 'null' );
var ref33 = new ActionReference();
var id362 = charIDToTypeID( 'Lyr ' );
ref33.putClass( id362 );
desc60.putReference( id361, ref33 );
var id363 = charIDToTypeID( 'Usng' );
var desc61 = new ActionDescriptor();
var id364 = charIDToTypeID( 'Nm  ' );
desc61.putString( id364, layerName );
var id365 = charIDToTypeID( 'Lyr ' );
desc60.putObject( id363, id365, desc61 );
executeAction( id360, desc60, DialogModes.NO );

var id242 = charIDToTypeID( 'Fl  ' );
var desc44 = new ActionDescriptor();
var id243 = charIDToTypeID( 'Usng' );
var id244 = charIDToTypeID( 'FlCn' );
var id245 = charIDToTypeID( 'Blck' );
desc44.putEnumerated( id243, id244, id245 );
var id246 = charIDToTypeID( 'Opct' );
var id247 = charIDToTypeID( '#Prc' );
desc44.putUnitDouble( id246, id247, 100.000000 );
var id248 = charIDToTypeID( 'Md  ' );
var id249 = charIDToTypeID( 'BlnM' );
var id250 = charIDToTypeID( 'Nrml' );
desc44.putEnumerated( id248, id249, id250 );
executeAction( id242, desc44, DialogModes.NO );

var id306 = charIDToTypeID( 'setd' );
var desc52 = new ActionDescriptor();
var id307 = charIDToTypeID( 'null' );
var ref28 = new ActionReference();
var id308 = charIDToTypeID( 'Lyr ' );
var id309 = charIDToTypeID( 'Ordn' );
var id310 = charIDToTypeID( 'Trgt' );
ref28.putEnumerated( id308, id309, id310 );
desc52.putReference( id307, ref28 );
var id311 = charIDToTypeID( 'T   ' );
var desc53 = new ActionDescriptor();
var id312 = stringIDToTypeID( 'fillOpacity' );
var id313 = charIDToTypeID( '#Prc' );
desc53.putUnitDouble( id312, id313, 0.000000 );
var id314 = charIDToTypeID( 'Lefx' );
var desc54 = new ActionDescriptor();
var id315 = charIDToTypeID( 'Scl ' );
var id316 = charIDToTypeID( '#Prc' );
desc54.putUnitDouble( id315, id316, 100.000000 );
var id317 = charIDToTypeID( 'FrFX' );
var desc55 = new ActionDescriptor();
var id318 = charIDToTypeID( 'enab' );
desc55.putBoolean( id318, true );
var id319 = charIDToTypeID( 'Styl' );
var id320 = charIDToTypeID( 'FStl' );
var id321 = charIDToTypeID( 'OutF' );
desc55.putEnumerated( id319, id320, id321 );
var id322 = charIDToTypeID( 'PntT' );
var id323 = charIDToTypeID( 'FrFl' );
var id324 = charIDToTypeID( 'SClr' );
desc55.putEnumerated( id322, id323, id324 );
var id325 = charIDToTypeID( 'Md  ' );
var id326 = charIDToTypeID( 'BlnM' );
var id327 = charIDToTypeID( 'Nrml' );
desc55.putEnumerated( id325, id326, id327 );
var id328 = charIDToTypeID( 'Opct' );
var id329 = charIDToTypeID( '#Prc' );
desc55.putUnitDouble( id328, id329, 100.000000 );
var id330 = charIDToTypeID( 'Sz  ' );
var id331 = charIDToTypeID( '#Pxl' );
desc55.putUnitDouble( id330, id331, 1.000000 );
var id332 = charIDToTypeID( 'Clr ' );
var desc56 = new ActionDescriptor();
var id333 = charIDToTypeID( 'Rd  ' );
desc56.putDouble( id333, 255.000000 );
var id334 = charIDToTypeID( 'Grn ' );
desc56.putDouble( id334, 0.000000 );
var id335 = charIDToTypeID( 'Bl  ' );
desc56.putDouble( id335, 0.000000 );
var id336 = charIDToTypeID( 'RGBC' );
desc55.putObject( id332, id336, desc56 );
var id337 = charIDToTypeID( 'FrFX' );
desc54.putObject( id317, id337, desc55 );
var id338 = charIDToTypeID( 'Lefx' );
desc53.putObject( id314, id338, desc54 );
var id339 = charIDToTypeID( 'Lyr ' );
desc52.putObject( id311, id339, desc53 );
executeAction( id306, desc52, DialogModes.NO );

var id283 = charIDToTypeID( 'Trnf' );
var desc49 = new ActionDescriptor();
var id284 = charIDToTypeID( 'null' );
var ref26 = new ActionReference();
var id285 = charIDToTypeID( 'Lyr ' );
var id286 = charIDToTypeID( 'Ordn' );
var id287 = charIDToTypeID( 'Trgt' );
ref26.putEnumerated( id285, id286, id287 );
desc49.putReference( id284, ref26 );
var id288 = charIDToTypeID( 'FTcs' );
var id289 = charIDToTypeID( 'QCSt' );
var id290 = charIDToTypeID( 'Qcsa' );
desc49.putEnumerated( id288, id289, id290 );
var id291 = charIDToTypeID( 'Ofst' );
var desc50 = new ActionDescriptor();
var id292 = charIDToTypeID( 'Hrzn' );
var id293 = charIDToTypeID( '#Pxl' );
desc50.putUnitDouble( id292, id293, 0.000000 );
var id294 = charIDToTypeID( 'Vrtc' );
var id295 = charIDToTypeID( '#Pxl' );
desc50.putUnitDouble( id294, id295, 0.000000 );
var id296 = charIDToTypeID( 'Ofst' );
desc49.putObject( id291, id296, desc50 );
var id297 = charIDToTypeID( 'Wdth' );
var id298 = charIDToTypeID(  '#Prc'  );
desc49.putUnitDouble( id297, id298, ((aD.width + radius)/aD.width)*100 );
var id299 = charIDToTypeID( 'Hght' );
var id300 = charIDToTypeID( '#Prc'  );
desc49.putUnitDouble( id299, id300, ((aD.height + radius)/aD.height)*100);
executeAction( id283, desc49, DialogModes.NO );

var id349 = charIDToTypeID( 'Mk  ' );
var desc58 = new ActionDescriptor();
var id350 = charIDToTypeID( 'null' );
var ref31 = new ActionReference();
var id351 = charIDToTypeID( 'Lyr ' );
ref31.putClass( id351 );
desc58.putReference( id350, ref31 );
executeAction( id349, desc58, DialogModes.NO );

var id352 = charIDToTypeID( 'slct' );
var desc59 = new ActionDescriptor();
var id353 = charIDToTypeID( 'null' );
var ref32 = new ActionReference();
var id354 = charIDToTypeID( 'Lyr ' );
ref32.putName( id354, layerName );
desc59.putReference( id353, ref32 );
var id355 = stringIDToTypeID( 'selectionModifier' );
var id356 = stringIDToTypeID( 'selectionModifierType' );
var id357 = stringIDToTypeID( 'addToSelectionContinuous' );
desc59.putEnumerated( id355, id356, id357 );
var id358 = charIDToTypeID( 'MkVs' );
desc59.putBoolean( id358, false );
executeAction( id352, desc59, DialogModes.NO );

var id359 = charIDToTypeID( 'Mrg2' );
executeAction( id359, undefined, DialogModes.NO );

aD.activeLayer.name = 'Sculpt Layer (Edgeless)';
";

                    // The script is embedded inside a double-quoted JavaScript literal, so it must
                    // keep using only single quotes; newlines, returns and tabs become spaces so
                    // the literal stays on one line. suspendHistory groups every step into one
                    // history entry.
                    string jsx = "activeDocument.suspendHistory(\"New Edgeless Sculpt Layer\",\"" + System.Text.RegularExpressions.Regex.Replace(s, @"[\n\r\t]", " ") + "\");";
                    CommonFunctions.RunInvisibleJSXInstruction(string.Empty, jsx, true, false, false, "New Sculpt Layer...", 30);
                }
                else
                {
                    // Without edgeless mode only a plain layer is added, with no fill, style or
                    // scaling.
                    PhotoshopCustomFunctions.AddLayer();
                }

                // These settings are forced on only while the NormalObject below is built, so it
                // is created as a sculpt normal. Both are put back afterwards.
                bool prevautoset = Properties.Settings.Default.AutoCreateNormal;
                bool prevsetting = Properties.Settings.Default.CreateInSculptMode;
                Properties.Settings.Default.AutoCreateNormal = true;
                Properties.Settings.Default.CreateInSculptMode = true;
                // The finally block restores both settings even if building the NormalObject or
                // changing the active layer throws.
                try
                {
                    new NormalObject(UILibrary.ERootType.Sculpt);
                    // After the NormalObject is built, the layer at index 1 of the document's
                    // collection is made active again.
                    EvvezoPSWrapper.App.ActiveDocument.ActiveLayer = EvvezoPSWrapper.App.ActiveDocument.Layers[1];
                }
                finally
                {
                    Properties.Settings.Default.AutoCreateNormal = prevautoset;
                    Properties.Settings.Default.CreateInSculptMode = prevsetting;
                }

                PhotoshopCustomFunctions.SelectTool("paintbrushTool");
                // Runs the executable found under the host application's install path; this is the
                // last step of the method.
                System.Diagnostics.Process.Start(EvvezoPSWrapper.App.Path + "/Photoshop.exe");
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Toggles the normal shown in the window's NormalView between Down and Up slant; any slant
        /// other than Down becomes Down.
        /// </summary>
        public static void InvertNormal(Window _window)
        {
            var normalView = _window.FindName("NormalView") as NormalView;
            var normalObj = normalView.DataContext as NormalObject;
            // Nothing changes when the normal has no layer set.
            if (normalObj.LayerSet != null)
            {
                bool prevRT = Properties.Settings.Default.RedrawTweaks;
                // RedrawTweaks is switched off only for the slant change and put back to its
                // earlier value afterwards.
                Properties.Settings.Default.RedrawTweaks = false;
                if (normalObj.Slant == ESlant.Down)
                { normalObj.Slant = ESlant.Up; }
                else
                { normalObj.Slant = ESlant.Down; }
                normalView.DataContext = normalObj;
                Properties.Settings.Default.RedrawTweaks = prevRT;
            }
        }

        /// <summary>
        /// Prefixes each single quote with a backslash so the value can sit inside a single-quoted
        /// script literal, e.g. rock's becomes rock\'s; null is returned as null.
        /// </summary>
        private static string EscapeJSQuotes(string value)
        {
            return value == null ? null : value.Replace("'", "\\'");
        }

        /// <summary>
        /// Creates a transparent RGB document at 72 ppi with pixel aspect 1.0 and the sRGB profile,
        /// then, in the same script, runs the CreateScalerJS text followed by its CreateScaler()
        /// call, the normal-channel setup, and a select-all, clear and deselect.
        /// </summary>
        public static void NewDocument(int _width, int _height, string _name) {
            // The SixteenBit setting picks the channel depth; any other value gives eight bits.
            string bitsPerChan = Properties.Settings.Default.SixteenBit ? "BitsPerChannelType.SIXTEEN" : "BitsPerChannelType.EIGHT";
            string fullPSJS = "documents.add("
                + _width + ", "
                + _height
                + ", 72, '"
                + EscapeJSQuotes(_name)
                + "', NewDocumentMode.RGB, DocumentFill.TRANSPARENT, 1.0, "
                + bitsPerChan
                + ", 'sRGB IEC61966-2.1');"
                + PhotoshopCustomFunctions.CreateScalerJS()
                + "CreateScaler();"
                + SetNormalChannelsJS(false) +
            @"
                activeDocument.selection.selectAll();
                activeDocument.selection.clear();
                activeDocument.selection.deselect();";

            // The whole document setup is sent as one script, so each step runs in the order it
            // was appended.
            CommonFunctions.RunInvisibleJSXInstruction(string.Empty, fullPSJS, true, false, false, "New Normal Document...", 30);
        }
        /// <summary>
        /// Returns &lt;ApplicationData&gt;\&lt;timestamp&gt;\&lt;normalName&gt;.psd, creating the
        /// timestamp folder if it is absent; a call that yields an existing folder name reuses that
        /// folder.
        /// </summary>
        public static string GetTempNormalPath(string normalName)
        {
            // The stamp has no separators and uses unpadded month and day with a 12-hour clock, so
            // only the current time decides the folder name.
            string temp = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + DateTime.Now.ToString("yyMdhmmss");
            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }
            temp = temp + "\\" + normalName + ".psd";
            return temp;
        }

        /// <summary>
        /// Same as the named overload but the file is always normal.psd.
        /// </summary>
        public static string GetTempNormalPath()
        {
            string temp = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + DateTime.Now.ToString("yyMdhmmss");

            if (!Directory.Exists(temp))
            {
                Directory.CreateDirectory(temp);
            }

            temp = temp + "\\normal.psd";
            return temp;
        }

        /// <summary>
        /// Builds a document from the saved default width and height, saves it as PSD and sets up a
        /// previewer folder beside it.
        /// </summary>
        public static void NewDocument(string path) {
            
            // A path that is not an existing directory is replaced by a fresh temp file path
            // ending in normal.psd, so the document is named normal.psd.
            if (!Directory.Exists(path))
            {
                path = GetTempNormalPath();
            }
            else
            {
                path = Path.GetFullPath(path);
            }
            //Create new doc
            string directory = Path.GetDirectoryName(path);
            // For an existing directory such as C:\work\proj, name becomes proj and directory
            // becomes C:\work, so the document takes the folder's name and the previewer folder
            // goes in C:\work.
            string name = Path.GetFileName(path);
            NewDocument(Properties.Settings.Default.DocumentWidth, Properties.Settings.Default.DocumentHeight, name);

            ReloadUI();

            path = CommonFunctions.FixPath(path);

            //Now save the file.
            string saveAs = "var saveFile = new File('" + EscapeJSQuotes(path) + "');" +
                "var saveOptions = new PhotoshopSaveOptions();" +
                "activeDocument.saveAs(saveFile, saveOptions, false, Extension.LOWERCASE);";
             // The save runs only after the document has been created and the UI reloaded, since
             // it acts on the active document.
             CommonFunctions.RunJSXInstruction(string.Empty, saveAs, true, false);

            // The previewer folder is made next to the saved file when missing; CreateDirectory is
            // skipped if it already exists.
            string previewerpath = Path.GetFullPath(directory + "/" + "previewer");
            if (!Directory.Exists(previewerpath))
            {
                Directory.CreateDirectory(previewerpath);
            }

            CommonFunctions.SetPreviewerProjectPath(previewerpath);
            // The previewer is refreshed last, after its project path has been set to the new
            // folder.
            CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", false, false);
        }
        /// <summary>
        /// Same sequence as the path-only overload but with the given size and with the file name
        /// taken from _path.
        /// </summary>
        public static void NewDocument(string _path, int _width, int _height)
        {
            string path = _path;
            string name = Path.GetFileName(path);

            // Only the folder is checked: if it is missing, the file name is kept and placed in a
            // new temp folder, e.g. D:\missing\rock.psd becomes
            // <ApplicationData>\<timestamp>\rock.psd; GetTempNormalPath creates that folder as it
            // runs.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
            { path = Path.GetDirectoryName(GetTempNormalPath()) + "\\" + name; }
            else
            {
                path = Path.GetFullPath(_path);
            }

            //Create new doc
            NewDocument(_width, _height, name);

            ReloadUI();

            path = CommonFunctions.FixPath(path);

            //Now save the file.
            string saveAs = "var saveFile = new File('" + EscapeJSQuotes(path) + "');" +
                "var saveOptions = new PhotoshopSaveOptions();" +
                "activeDocument.saveAs(saveFile, saveOptions, false, Extension.LOWERCASE);";
            CommonFunctions.RunJSXInstruction(string.Empty, saveAs, true, false);



            // The previewer folder is derived from the final path, so with the temp fallback it
            // sits inside the timestamp folder.
            string previewerpath = Path.GetFullPath(Path.GetDirectoryName(path) + "/" + "previewer");

            if (!Directory.Exists(previewerpath))
            {
                Directory.CreateDirectory(previewerpath);
            }

            CommonFunctions.SetPreviewerProjectPath(previewerpath);
            CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", false, false);

        }
    }
}
