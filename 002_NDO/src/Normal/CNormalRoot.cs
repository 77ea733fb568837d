/*
 * Builds and runs Photoshop scripting code that turns the active layer into a root layer for a
 * given root type, then tags the layer by naming it rootType=[...]; gUID=[...]; editMode=[...]; .
 * GenerateRootLayerJS produces the whole script as text, with the root type and several user
 * settings spliced in, and GenerateRootLayer wraps that script in suspendHistory and runs it.
 * GenerateRootLayer2 does part of the same work through dynamic COM calls, using a smaller script
 * only for photographs. The tagged name is the state the remaining methods share: GetRootProperty
 * parses one field out of it, and SetRootProperty and ChangeRootProperty rewrite one field in
 * place. Application access goes through the lazily cached App property.
 */
using UILibrary;
using System;

namespace NDO.Normal
{
    /// <summary>
    /// Holds only static members, and the cached application object is its only state.
    /// </summary>
    class CNormalRoot
    {
        #region Methods

        /// <summary>
        /// Cached application object used by every member here. It is filled on the first read of
        /// App and kept afterwards, since nothing in this class resets it.
        /// </summary>
        static dynamic m_App = null;

        /// <summary>
        /// Returns a complete script made of helper functions, a GenerateRootLayer function and a
        /// call to it. The NoEdgeBevel, ShowBWDialog, IsTileable and Dilation settings are read now
        /// and written in as literals; booleans go through ToString().ToLower(), so the script gets
        /// true or false. Selection and EdgeSelection add a layer above a group or replace a
        /// background layer, fill it with 100% gray and deselect. Path types add a gray solid color
        /// layer and delete the work path. Text, Shape, Solid, Brush and Heightmap change nothing.
        /// Edge types and Photograph may dilate or tile. Afterwards the active layer is renamed.
        /// </summary>
        public static string GenerateRootLayerJS(UILibrary.ERootType _rootType, EEditMode _editMode, ShortGuid _gUID)
        {
            // Strings in the script use single quotes only, which lets the caller embed it in a
            // double-quoted argument. Each descriptor helper wraps one executeAction call and
            // returns false instead of throwing. blackAndWhite uses DialogModes.ALL, so its dialog
            // is shown. tileLayer does nothing unless IsSizeOfDocument finds the active layer
            // bounds exactly 0,0,width,height. Example for 1000x800 with radius 10: the canvas
            // grows to 2000x1600, two wrap-around offset copies are merged in, the crop box is
            // 490,390 to 1510,1210, and the canvas is resized back to 1000x800. dilateLayer
            // removes its four copies and returns if the first offset fails.
            return @"
                function AddLayer()
                {
                    var m_Dsc1 = new ActionDescriptor();
	                var m_Ref1 = new ActionReference();
	                m_Ref1.putClass( stringIDToTypeID( 'layer' ) );
	                m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	
	                try
	                {
		                executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
		                return true;
	                }
	                catch (Exception)
	                {
		                return false;
	                }
                }

                function Fill(colorStringID, opacity, blendStringID)
                {
                    var dsc1 = new ActionDescriptor();
	                dsc1.putEnumerated( stringIDToTypeID( 'using' ), stringIDToTypeID( 'fillContents' ), stringIDToTypeID( colorStringID ) );
	                dsc1.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	                dsc1.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( blendStringID ) );
	
	                try {
		                executeAction( stringIDToTypeID( 'fill' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function AddSolidColorLayer(r, g, b)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'contentLayer' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                var dsc3 = new ActionDescriptor();
	                var dsc4 = new ActionDescriptor();
	                dsc4.putDouble( stringIDToTypeID( 'red' ), r );
	                dsc4.putDouble( stringIDToTypeID( 'green' ), g );
	                dsc4.putDouble( charIDToTypeID( 'Bl  ' ), b );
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

                function DeleteWorkPath()
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putProperty( stringIDToTypeID( 'path' ), stringIDToTypeID( 'workPath' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	                try {
		                executeAction( stringIDToTypeID( 'delete' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function DuplicateLayerToNewDocument() {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'document' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'using' ), ref2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function dilateLayer(radius) 
                {
                    var m_Offset_01 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    var m_Offset_02 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    var m_Offset_03 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    var m_Offset_04= (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    
                    try
                    {
	                    m_Offset_04.applyOffset(radius, 0, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                    }
                    catch(e) {
                        m_Offset_01.remove();
                        m_Offset_02.remove();
                        m_Offset_03.remove();
                        m_Offset_04.remove();
                        return;
                    }

                    try
                    {
                        m_Offset_04.translate(radius*-1, 0);
                    }
                    catch(e) {}

	                activeDocument.activeLayer = m_Offset_03;
	                m_Offset_03.applyOffset(radius, radius, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_03.translate(radius*-1, radius*-1);
                    }
                    catch(e) {}

	                m_Offset_04 = m_Offset_04.merge();
	
	                activeDocument.activeLayer = m_Offset_02;
	                m_Offset_02.applyOffset(radius*-1, 0, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_02.translate(radius, 0);
                    }
                    catch(e) {}

	                activeDocument.activeLayer = m_Offset_01;
	                m_Offset_01.applyOffset(radius*-1, radius, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_01.translate(radius, radius*-1);
                    }
                    catch(e) {}

	                m_Offset_02.merge();
	
	                m_Offset_04.merge();
   
                    activeDocument.selection.selectAll();
                    activeDocument.selection.clear();
                    activeDocument.selection.deselect();
                    activeDocument.activeLayer.merge();
	
	                var m_Offset_05 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                    var m_Offset_06= (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
	
	                m_Offset_06.applyOffset(radius*-1, radius*-1, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_06.translate(radius, radius);
                    }
                    catch(e) {}

	                activeDocument.activeLayer = m_Offset_05;
	                m_Offset_05.applyOffset(radius, radius*-1, OffsetUndefinedAreas.REPEATEDGEPIXELS);

                    try
                    {
                        m_Offset_05.translate(radius*-1, radius);
                    }
                    catch(e) {}

	                m_Offset_06.merge();
	
	                var residue = activeDocument.activeLayer.merge();
	                activeDocument.selection.select ([[radius*-1,radius*-1],[activeDocument.width+radius,radius*-1],[activeDocument.width+radius,activeDocument.height+radius],[radius*-1,activeDocument.height+radius]]);
	                executeAction( charIDToTypeID( 'CtTL' ), undefined, DialogModes.NO );
	                residue.remove();	
                }

                function IsSizeOfDocument()
                {
	                try
	                {
		                var aD = activeDocument;
		                var bounds = aD.activeLayer.bounds;
		                var width = aD.width;
		                var height = aD.height;

		                if (bounds[0] != 0 || bounds[1] != 0 || bounds[2] != width || bounds[3] != height)
		                {
			                return false;
		                }
		                else return true;
	                }
	                catch (e)
	                {
		                return false;
	                }
                }

                function tileLayer(radius) 
                {
                    if(!IsSizeOfDocument()) return;
                    
                    var aD = activeDocument;
					var layer = aD.activeLayer;
					var width = aD.width;
					var height = aD.height;
					
					layer.isBackgroundLayer = false;
					aD.resizeCanvas(width*2, height*2);
					
					var tiler = layer.duplicate(layer, ElementPlacement.PLACEBEFORE);
					tiler.applyOffset(width,  0, OffsetUndefinedAreas.WRAPAROUND);
					
					layer = tiler.merge();
					tiler = layer.duplicate(layer, ElementPlacement.PLACEBEFORE);
					tiler.applyOffset(width,  height, OffsetUndefinedAreas.WRAPAROUND);
					layer = tiler.merge();
					
					activeDocument.crop ([(width/2)-radius,(height/2)-radius,(width*1.5)+radius,(height*1.5)+radius]);
					aD.resizeCanvas(width, height);
                }

                function blackAndWhite(presetKind, red, yellow, green, cyan, blue, magenta) {
	                var dsc1 = new ActionDescriptor();
	                dsc1.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( presetKind ) );
	                dsc1.putInteger( stringIDToTypeID( 'red' ), red );
	                dsc1.putInteger( charIDToTypeID( 'Yllw' ), yellow );
	                dsc1.putInteger( stringIDToTypeID( 'green' ), green );
	                dsc1.putInteger( charIDToTypeID( 'Cyn ' ), cyan );
	                dsc1.putInteger( charIDToTypeID( 'Bl  ' ), blue );
	                dsc1.putInteger( charIDToTypeID( 'Mgnt' ), magenta );
	                dsc1.putBoolean( stringIDToTypeID( 'useTint' ), false );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putDouble( stringIDToTypeID( 'red' ), 0 );
	                dsc2.putDouble( stringIDToTypeID( 'green' ), 0 );
	                dsc2.putDouble( stringIDToTypeID( 'blue' ), 0 );
	                dsc1.putObject( stringIDToTypeID( 'tintColor' ), stringIDToTypeID( 'RGBColor' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'blackAndWhite' ), dsc1, DialogModes.ALL );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function GenerateRootLayer()
                {
                    var activeLayer = activeDocument.activeLayer;

                    switch ('" + _rootType.ToString() + @"')
                    {
                        case 'Selection':
                            if (activeLayer.typename == 'LayerSet') AddLayer();
                            else if (activeLayer.isBackgroundLayer)
                            {
                                AddLayer();
                                activeLayer.remove();
                            }

                            Fill('gray', 100, 'normal');
                            activeDocument.selection.deselect();
                            break;
                        case 'PathOpen':
                        case 'PathClosed':
                            AddSolidColorLayer(128, 128, 128);
                            DeleteWorkPath();
                            if (activeLayer.isBackgroundLayer) activeLayer.remove();
                            break;
                        case 'Text':
                        case 'Shape':
                        case 'Solid':
                            break;
                        case 'Brush':
                        case 'Heightmap':
                            break;
                        case 'EdgeBrush':                            
                            if (" + NDO.Properties.Settings.Default.NoEdgeBevel.ToString().ToLower() + @")
                            {
                                activeLayer.isBackgroundLayer = false;
                                var radius = " + NDO.Properties.Settings.Default.Dilation + @";
                                dilateLayer(radius);
                            }
                            
                            break;
                        case 'EdgeSelection':
                            if (activeLayer.typename == 'LayerSet') AddLayer();
                            else if (activeLayer.isBackgroundLayer)
                            {
                                AddLayer();
                                activeLayer.remove();
                            }

                            Fill('gray', 100, 'normal');
                            activeDocument.selection.deselect();

                            if (" + NDO.Properties.Settings.Default.NoEdgeBevel.ToString().ToLower() + @")
                            {
                                activeLayer.isBackgroundLayer = false;
                                var radius = " + NDO.Properties.Settings.Default.Dilation + @";
                                dilateLayer(radius);
                            }

                            break;
                        case 'Photograph':

                            if (" + NDO.Properties.Settings.Default.ShowBWDialog.ToString().ToLower() + @")
                            {
                                blackAndWhite('presetKindCustom', 128, 128, 100, 100, 128, 100);
                            }

                            var radius = " + NDO.Properties.Settings.Default.Dilation + @";

                            if (" + NDO.Properties.Settings.Default.NoEdgeBevel.ToString().ToLower() + @")
                            {
                                activeLayer.isBackgroundLayer = false;
                                dilateLayer(radius);
                            }
                            else if (" + NDO.Properties.Settings.Default.IsTileable.ToString().ToLower() + @")
                            {
                                activeLayer.isBackgroundLayer = false;
                                tileLayer(radius);
                            }

                            break;
                    }

                    activeDocument.activeLayer.name = 'rootType=[" + _rootType.ToString() + "]; gUID=[" + (string)_gUID + "]; editMode=[" + _editMode.ToString() + @"]; '
                }

                GenerateRootLayer();";
        }

        /// <summary>
        /// Generates the script and runs it wrapped as activeDocument.suspendHistory("Convert
        /// &lt;type&gt;", "&lt;script&gt;"), so the whole conversion becomes one history step named
        /// after the root type. Returns the layer that is active once the script has run, which is
        /// the layer the script renamed.
        /// </summary>
        public static object GenerateRootLayer(UILibrary.ERootType _rootType, EEditMode _editMode, ShortGuid _gUID)
        {
            string js1 = GenerateRootLayerJS(_rootType, _editMode, _gUID);
            // Newlines, carriage returns and tabs become spaces because the script sits inside a
            // double-quoted string literal, where raw line breaks are not allowed. The script has
            // no line comments, so joining its lines does not change its meaning.
            string js = "activeDocument.suspendHistory(\"Convert " + _rootType.ToString() + "\",\"" + System.Text.RegularExpressions.Regex.Replace(js1, @"[\n\r\t]", " ") + "\");";

            UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", js, true, false, false, "Preparing...", 30);
            // Read through the cached App after the script, so it reflects the layer the script
            // left active.
            return App.ActiveDocument.ActiveLayer;
        }

        /// <summary>
        /// Performs the conversion for the Selection, path and Photograph types by calling the
        /// application object directly and using the PhotoshopCustomFunctions helpers; only the
        /// Photograph case runs a script. Every other type, including EdgeSelection, goes straight
        /// to the renaming after the switch. ShowBWDialog is not consulted here.
        /// </summary>
        public static object GenerateRootLayer2(UILibrary.ERootType _rootType, EEditMode _editMode, ShortGuid _gUID)
        {
            // Captured once before the switch. activeLayer may be deleted below, so it is not
            // touched again after the switch.
            dynamic aD = App.ActiveDocument;
            dynamic activeLayer = aD.ActiveLayer;

            switch (_rootType)
            {
                case UILibrary.ERootType.Selection:

                    // A group gets a new layer to fill. A background layer is handled by adding
                    // the new layer first and only then deleting the background, so another layer
                    // already exists when the background is removed.
                    if (activeLayer.LayerType == (int)EPsLayerType.psLayerSet) PhotoshopCustomFunctions.AddLayer();
                    else if (activeLayer.IsBackgroundLayer)
                    {
                        PhotoshopCustomFunctions.AddLayer();
                        activeLayer.Delete();
                    }

                    // The fill is gray at 100% opacity in normal mode, after which the selection
                    // is dropped so it does not stay active on the new root layer.
                    PhotoshopCustomFunctions.Fill("gray", 100, "normal");
                    aD.Selection.Deselect();

                    break;
                case UILibrary.ERootType.PathOpen:
                case UILibrary.ERootType.PathClosed:

                    // 128 per channel is mid gray on the 0 to 255 scale. The work path is deleted
                    // once the solid color layer exists, and a background layer is removed only
                    // after that.
                    PhotoshopCustomFunctions.AddSolidColorLayer(128, 128, 128);
                    PhotoshopCustomFunctions.DeleteWorkPath();
                    if (activeLayer.IsBackgroundLayer) activeLayer.Delete();
                    break;

                case UILibrary.ERootType.Photograph:

                    // Script for this case only. dilateLayer makes six copies of the active layer,
                    // each shifted horizontally or diagonally by radius. applyOffset moves a
                    // copy's pixels and fills the uncovered strip with repeated edge pixels, then
                    // translate moves the copy back by the opposite amount. Its content lines up
                    // again while the repeated strip lands just outside the original edge. After
                    // the merges, a rectangle reaching radius beyond every canvas edge is
                    // selected; with radius 5 on a 1000x800 canvas it runs from -5,-5 to 1005,805.
                    string js23423 = @"
                            function dilateLayer(radius) {
                                var m_Offset_01 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                                var m_Offset_02 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                                var m_Offset_03 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                                var m_Offset_04= (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
   
	                            m_Offset_04.applyOffset(radius, 0, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_04.translate(radius*-1, 0);
	                            activeDocument.activeLayer = m_Offset_03;
	                            m_Offset_03.applyOffset(radius, radius, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_03.translate(radius*-1, radius*-1);
	                            m_Offset_04 = m_Offset_04.merge();
	
	                            activeDocument.activeLayer = m_Offset_02;
	                            m_Offset_02.applyOffset(radius*-1, 0, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_02.translate(radius, 0);
	                            activeDocument.activeLayer = m_Offset_01;
	                            m_Offset_01.applyOffset(radius*-1, radius, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_01.translate(radius, radius*-1);
	                            m_Offset_02.merge();
	
	                            m_Offset_04.merge();
   
                                activeDocument.selection.selectAll();
                                activeDocument.selection.clear();
                                activeDocument.selection.deselect();
                                activeDocument.activeLayer.merge();
	
	                            var m_Offset_05 = (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
                                var m_Offset_06= (activeDocument.activeLayer = activeDocument.activeLayer.duplicate(activeDocument.activeLayer, ElementPlacement.PLACEBEFORE));
	
	                            m_Offset_06.applyOffset(radius*-1, radius*-1, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_06.translate(radius, radius);
	                            activeDocument.activeLayer = m_Offset_05;
	                            m_Offset_05.applyOffset(radius, radius*-1, OffsetUndefinedAreas.REPEATEDGEPIXELS);
                                m_Offset_05.translate(radius*-1, radius);
	                            m_Offset_06.merge();
	
	                            var residue = activeDocument.activeLayer.merge();
	                            activeDocument.selection.select ([[radius*-1,radius*-1],[activeDocument.width+radius,radius*-1],[activeDocument.width+radius,activeDocument.height+radius],[radius*-1,activeDocument.height+radius]]);
	                            executeAction( charIDToTypeID( 'CtTL' ), undefined, DialogModes.NO );
	                            residue.remove();	
                            }

                            function duplicateLayerToNewDocument() {
                                var dsc1 = new ActionDescriptor();
                                var ref1 = new ActionReference();
                                ref1.putClass( stringIDToTypeID( 'document' ) );
                                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
                                var ref2 = new ActionReference();
                                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
                                dsc1.putReference( stringIDToTypeID( 'using' ), ref2 );
                                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
                            }

                            function tileLayer(radius) {
                                duplicateLayerToNewDocument();
                                var aD = activeDocument;
					            var layer = aD.activeLayer;
					            var width = aD.width;
					            var height = aD.height;
					
					            layer.isBackgroundLayer = false;
					            aD.resizeCanvas(width*2, height*2);
					
					            var tiler = layer.duplicate(aD, ElementPlacement.PLACEATBEGINNING);
					            tiler.applyOffset(width,  0, OffsetUndefinedAreas.WRAPAROUND);
					
					            layer = tiler.merge();
					            tiler = layer.duplicate(aD, ElementPlacement.PLACEATBEGINNING);
					            tiler.applyOffset(width,  height, OffsetUndefinedAreas.WRAPAROUND);
					            layer = tiler.merge();
					
					            activeDocument.crop ([(width/2)-radius,(height/2)-radius,(width*1.5)+radius,(height*1.5)+radius]);
					            aD.resizeCanvas(width, height);
                            }
                        ";

                    // Read from the same Dilation setting as in the script path, and used as the
                    // margin for both dilating and tiling.
                    int radius = NDO.Properties.Settings.Default.Dilation;

                    // NoEdgeBevel takes priority over IsTileable. When both are false, the script
                    // only defines its functions and changes nothing.
                    if (NDO.Properties.Settings.Default.NoEdgeBevel)
                    {
                        // Appends the call with the radius written as a bare number, for example
                        // dilateLayer(5);
                        js23423 += "dilateLayer(" + radius + ");";
                    }
                    else if (NDO.Properties.Settings.Default.IsTileable)
                    {
                        // This tileLayer first copies the active layer into a new document, which
                        // becomes active, and tiles there. Its copies go to the top of that
                        // document. With 1000x800 and radius 10, the crop box is 490,390 to
                        // 1510,1210 before the canvas is cut back to 1000x800.
                        js23423 += "tileLayer(" + radius + ");";
                    }

                    // Wrapped the same way as in GenerateRootLayer, as one history step. The step
                    // is named Dilate layer even when tileLayer runs, and line breaks and tabs are
                    // flattened for the double-quoted argument.
                    string js2 = "activeDocument.suspendHistory(\"Dilate layer\",\"" + System.Text.RegularExpressions.Regex.Replace(js23423, @"[\n\r\t]", " ") + "\");";

                    UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", js2, true, false, false, "Dilating...", 30);

                    break;
                case UILibrary.ERootType.EdgeSelection:
                    break;
                default:
                    break;
            }

            // The active document is read again because tiling may have opened a new document. The
            // name then goes on whichever layer is active there.
            aD = App.ActiveDocument;
            dynamic dcrt = aD.ActiveLayer;
            // For a defined value, Enum.GetName gives the same text as ToString. For an undefined
            // value it gives null, which concatenates as an empty field. The name format matches
            // what GetRootProperty and ChangeRootProperty parse.
            dcrt.Name = "rootType=[" + Enum.GetName(typeof(UILibrary.ERootType), _rootType) + "]; gUID=[" + (string)_gUID + "]; editMode=[" + _editMode.ToString() + "]; ";
            return dcrt;
        }

        /// <summary>
        /// Returns the text between param=[ and the next ] in the layer's name. Example: for the
        /// name rootType=[Text]; gUID=[a1]; editMode=[E]; and the param gUID, the result is a1. A
        /// COMException while reading the name yields an empty string. If no ] follows the field,
        /// Substring throws an ArgumentOutOfRangeException, which is not caught here.
        /// </summary>
        public static string GetRootProperty(object _rootLayer, string _param)
        {
            try
            {
                dynamic rootLayer = _rootLayer;
                string output = (string)rootLayer.Name;
                // The opening bracket is part of the search key, so the field name is matched
                // together with its [.
                string _param2 = _param + "=[";

                output = output.Substring(output.IndexOf(_param2) + _param2.Length);
                output = output.Substring(0, output.IndexOf("]"));

                return output;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return ("");
            }
        }

        /// <summary>
        /// Overload for a name that has already been read. It parses the same way but has no
        /// exception handling at all.
        /// </summary>
        public static string GetRootProperty(string _rootLayerName, string _param)
        {
            string output = _rootLayerName;
            string _param2 = _param + "=[";

            output = output.Substring(output.IndexOf(_param2) + _param2.Length);
            output = output.Substring(0, output.IndexOf("]"));

            return output;
        }

        /// <summary>
        /// Reads the name, rewrites one field through ChangeRootProperty and writes the whole name
        /// back, so the other fields keep their values.
        /// </summary>
        public static void SetRootProperty(object _rootLayer, string _param, string _property)
        {
            dynamic rootLayer = _rootLayer;
            string _oldLayerName = rootLayer.Name;
            rootLayer.Name = ChangeRootProperty(_oldLayerName, _param, _property);
        }

        /// <summary>
        /// Cuts from param=[ up to and including the first ]; after it, then swaps that text for
        /// param=[value];. Example: rootType=[Text]; gUID=[a1]; editMode=[E]; with editMode and F
        /// becomes rootType=[Text]; gUID=[a1]; editMode=[F]; . The field must end in ]; rather than
        /// just ], and a missing param=[ makes Substring throw an ArgumentOutOfRangeException.
        /// </summary>
        public static string ChangeRootProperty(string _layerName, string _param, string _property)
        {
            string _param2 = _param + "=[";
            string _param3 = "];";

            string _cP = _layerName.Substring(_layerName.IndexOf(_param2));
            _cP = _cP.Substring(0, _cP.IndexOf(_param3)) + _param3;

            string _nP = _param + "=[" + _property + "];";

            // string.Replace changes every occurrence of the old field text, not only the first
            // one.
            return _layerName.Replace(_cP, _nP);
        }

        #endregion
        #region Properties

        /// <summary>
        /// Fetches the wrapper's application object on first use and reuses it afterwards; this is
        /// the only place m_App is assigned.
        /// </summary>
        static dynamic App
        {
            get
            {
                if (m_App == null)
                {
                    m_App = UILibrary.EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }

        #endregion
    }
}
