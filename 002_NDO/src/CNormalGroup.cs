/*
 * Builds and runs the Photoshop steps that wrap the active layer in a new named group and make a
 * working copy of it, shaped by the kind of source layer. GenerateJS writes those steps as one
 * ExtendScript program and splices in the caller's values. Generate escapes that program into a
 * single suspendHistory call, so it runs as one history step, then reads the active layer back
 * through App. Generate2 performs the same sequence from C#, through dynamic calls on the
 * Photoshop object model and PhotoshopCustomFunctions helpers, and returns the group itself. Both
 * reach Photoshop through the application object cached in m_App.
 */
using System;
using System.Management.Instrumentation;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows;
using UILibrary;
using System.Windows.Forms;

namespace NDO
{
    namespace Normal
    {
        /// <summary>
        /// Has only static members; the cached application object is the only state kept between
        /// calls.
        /// </summary>
        class CNormalGroup
        {
            /// <summary>
            /// Stays null until App is first read; after that, every call reuses it.
            /// </summary>
            private static dynamic m_App = null;

            /// <summary>
            /// Makes a value fit inside a single-quoted JavaScript literal in the generated script:
            /// backslashes are doubled first, then each ' becomes \'. The order matters, because
            /// escaping quotes first would make the added backslash get doubled, which would end
            /// the literal early. Example: it's\x becomes it\'s\\x.
            /// </summary>
            private static string EscapeJSString(string _value)
            {
                // Null passes through. Concatenating null in C# yields an empty string, so
                // GenerateJS then emits the literal as ''.
                if (_value == null) return _value;
                return _value.Replace("\\", "\\\\").Replace("'", "\\'");
            }

            /// <summary>
            /// Returns the script text only and runs nothing. Caller values enter only where the
            /// verbatim literal is broken open. _name and _blendMode go inside quotes after
            /// escaping. _GUID, _rootType and _editMode go in through their string forms, so the
            /// script's case labels must equal the enum member names: ERootType.PathOpen prints as
            /// 'PathOpen'. The booleans are lowercased into the JavaScript literals true or false.
            /// _opacity uses the invariant culture, so 50.5 prints as 50.5 and not 50,5, which the
            /// call would read as two arguments.
            /// </summary>
            public static string GenerateJS(ERootType _rootType, EEditMode _editMode, double _opacity, string _blendMode, ShortGuid _GUID, string _name, bool _bDuplicateAndClose)
            {
                // Most helpers build an action descriptor and run it with DialogModes.NO, so no
                // dialog appears. Several catch errors and return false; GroupSelected and
                // Duplicate return whatever layer is active afterwards. Generate is called by the
                // final line. CloseGroup keeps the group's name, opacity, blend mode and mask. It
                // turns the mask into a selection, ungroups, regroups through GroupSelected, then
                // rebuilds the mask from the selection. If ungrouping fails, it deselects and
                // returns the original group.
                string m_JSCode = @"
                function GroupSelected(name, opacity, blendmode)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'layerSection' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'from' ), ref2 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putString( stringIDToTypeID( 'name' ), name );
	                dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	                dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( blendmode ) );
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) {}

                    return activeDocument.activeLayer;
                }

                function ConvertVectorToPath(name)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'path' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'path' ), stringIDToTypeID( 'path' ), stringIDToTypeID( 'vectorMask' ) );
	                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'from' ), ref2 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) { }

                    return activeDocument.pathItems.getByName(name);
                }

                function LastPathIndexOf(pathKind)
                {
                    var pathItems = activeDocument.pathItems;

                    for (var i = 0; i < pathItems.length; i++)
                    {
                        if (pathItems[i].kind != pathKind) return i;
                    }

                    return -1;
                }

                function DeleteLayerMask(apply)
                {
                    var dsc1 = new ActionDescriptor();
                    var ref1 = new ActionReference();
                    ref1.putEnumerated(stringIDToTypeID('channel'), stringIDToTypeID('channel'), stringIDToTypeID('mask'));
                    dsc1.putReference(stringIDToTypeID('null'), ref1);
                    dsc1.putBoolean(stringIDToTypeID('apply'), apply);

                    try
                    {
                        executeAction(stringIDToTypeID('delete'), dsc1, DialogModes.NO);
                        return true;
                    }
                    catch ( e )
                    {
                        return false;
                    }
                }

                function ClearAll()
                {
                    activeDocument.selection.selectAll();
                    activeDocument.selection.clear();
                    activeDocument.selection.deselect();
                }

                function BlendIf(channel, srcBlackMin, srcBlackMax, srcWhiteMin, srcWhiteMax, destBlackMin, destBlackMax, destWhiteMin, desaturate, scale) 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                var lst1 = new ActionList();
	                var dsc3 = new ActionDescriptor();
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( channel ) );
	                dsc3.putReference( stringIDToTypeID( 'channel' ), ref2 );
	                dsc3.putInteger( stringIDToTypeID( 'srcBlackMin' ), srcBlackMin );
	                dsc3.putInteger( stringIDToTypeID( 'srcBlackMax' ), srcBlackMax );
	                dsc3.putInteger( charIDToTypeID( 'SrcW' ), srcBlackMax );
	                dsc3.putInteger( charIDToTypeID( 'Srcm' ), srcBlackMax );
	                dsc3.putInteger( stringIDToTypeID( 'destBlackMin' ), destBlackMin );
	                dsc3.putInteger( charIDToTypeID( 'Dstl' ), destBlackMin );
	                dsc3.putInteger( charIDToTypeID( 'DstW' ), srcBlackMax );
	                dsc3.putInteger( charIDToTypeID( 'Dstt' ), srcBlackMax );
	                lst1.putObject( stringIDToTypeID( 'blendRange' ), dsc3 );
	                dsc2.putList( stringIDToTypeID( 'blendRange' ), lst1 );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	                dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc4 );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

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

                function Duplicate(name) 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	                dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
	                } catch(e) {}

                    return activeDocument.activeLayer;
	            }

                function DuplicateNormalElements(_guid)
                {
                    for (var i = 3; i >= 0; i--) Duplicate(i + _guid, 2);
                }

                function BlendModeEnumToStringID(blendMode)
                {
                    try
                    {
                        if (blendMode == BlendMode.NORMAL) return 'normal';
                        else if (blendMode == BlendMode.OVERLAY) return 'overlay';
                        else if (blendMode == BlendMode.SOFTLIGHT) return 'softLight';
                        else if (blendMode == BlendMode.HARDLIGHT) return 'hardLight';
                        else if (blendMode == BlendMode.VIVIDLIGHT) return 'vividLight';
                        else if (blendMode == BlendMode.LINEARLIGHT) return 'linearLight';
                        else return 'normal';
                    }
                    catch (e) { return blendMode.toString(); }
                }

                function UngroupLayers() 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	                try {
		                executeAction( stringIDToTypeID( 'ungroupLayersEvent' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function hasLayerMask() 
                    { 
                        var hasLayerMask = false; 
                        try 
                        { 
                            var ref = new ActionReference(); 
                            var keyUserMaskEnabled = charIDToTypeID( 'UsrM' ); 
                            ref.putProperty( charIDToTypeID( 'Prpr' ), keyUserMaskEnabled ); 
                            ref.putEnumerated( charIDToTypeID( 'Lyr ' ), charIDToTypeID( 'Ordn' ), charIDToTypeID( 'Trgt' ) ); 
                            var desc = executeActionGet( ref ); 
        
                            if ( desc.hasKey( keyUserMaskEnabled ) ) 
                            { 
                                hasLayerMask = true; 
                            } 
                        }
                        catch(e) 
                        { 
                            hasLayerMask = false; 
                        } 

                        return hasLayerMask; 
                    } 

                    function selectionFromMask()
                    {
                        var idsetd = charIDToTypeID( 'setd' );
                        var desc48 = new ActionDescriptor();
                        var idnull = charIDToTypeID( 'null' );
                        var ref1 = new ActionReference();
                        var idChnl = charIDToTypeID( 'Chnl' );
                        var idfsel = charIDToTypeID( 'fsel' );
                        ref1.putProperty( idChnl, idfsel );
                        desc48.putReference( idnull, ref1 );
                        var idT = charIDToTypeID( 'T   ' );
                        var ref2 = new ActionReference();
                        var idChnl = charIDToTypeID( 'Chnl' );
                        var idChnl = charIDToTypeID( 'Chnl' );
                        var idMsk = charIDToTypeID( 'Msk ' );
                        ref2.putEnumerated( idChnl, idChnl, idMsk );
                        var id16 = charIDToTypeID( 'Lyr ' );
                        var id17 = charIDToTypeID( 'Ordn' );
                        var id18 = charIDToTypeID( 'Trgt' );
                        ref2.putEnumerated( id16, id17, id18 );
                        desc48.putReference( idT, ref2 );

                        try {
		                     executeAction( idsetd, desc48, DialogModes.NO );
		                    return true;
	                    } catch(e) {
		                    return false;
	                    }
                    }

                    function maskFromSelection() {
	                    var m_Dsc1 = new ActionDescriptor();
	                    m_Dsc1.putClass( stringIDToTypeID( 'new' ), stringIDToTypeID( 'channel' ) );
	                    var m_Ref1 = new ActionReference();
	                    m_Ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'mask' ) );
	                    m_Dsc1.putReference( stringIDToTypeID( 'at' ), m_Ref1 );
	                    m_Dsc1.putEnumerated( stringIDToTypeID( 'using' ), stringIDToTypeID( 'userMaskEnabled' ), stringIDToTypeID( 'revealSelection' ) );
	
	                    try {
		                    executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
		                    return true;
	                    } catch(e) {
		                    return false;
	                    }
                    }

                    function CloseGroup(_layerSet)
                    {
                        activeDocument.activeLayer = _layerSet;
                        var name = _layerSet.name;
                        var opacity = _layerSet.opacity;
                        var blendMode = BlendModeEnumToStringID(_layerSet.blendMode);

                        var hasMask = hasLayerMask();
                        if(hasMask) selectionFromMask();

                        if(!UngroupLayers()) { if(hasMask) activeDocument.selection.deselect(); return _layerSet; }
                        var layerSet = GroupSelected(name, opacity, blendMode);

                        if(hasMask) maskFromSelection();

                        return layerSet;
                    }

                function Generate()
                {
                    var rootLayer = activeDocument.activeLayer;
                    rootLayer.opacity = 0;
                
                    var layerSet = GroupSelected('" + EscapeJSString(_name) + "', " + _opacity.ToString(System.Globalization.CultureInfo.InvariantCulture) + ", '" + EscapeJSString(_blendMode) + @"');
                
                    activeDocument.activeLayer = rootLayer;
                    var frontLayer = Duplicate(4 + '" + _GUID + @"', 2);

                    switch ('" + _rootType + @"')
                    {
                        case 'PathOpen':
                            var pathItem = ConvertVectorToPath('Temporary Path');
                            pathItem.deselect();
                            frontLayer.rasterize(RasterizeType.ENTIRELAYER);
                            ClearAll();
                            pathItem.strokePath(ToolType.BRUSH, false);
                            pathItem.remove();
                            break;
                        case 'Selection':
                        case 'PathClosed':
                        case 'Text':
                        case 'Shape':
                        case 'Solid':
                            activeDocument.activeLayer = rootLayer;
                            rootLayer.rasterize(RasterizeType.ENTIRELAYER);
                            DeleteLayerMask(false);
                            ClearAll();
                            activeDocument.activeLayer = frontLayer;
                            break;
                        case 'Brush':
                        case 'EdgeBrush':
                        case 'Photograph':
                        case 'Heightmap':
                            if (" + (!Properties.Settings.Default.SaveOriginalLayer).ToString().ToLower() + @")
                            {
                                activeDocument.activeLayer = rootLayer;
                                DeleteLayerMask(false);
                                ClearAll();
                                activeDocument.activeLayer = frontLayer;
                            }

                            frontLayer.opacity = 100;
                            BlendIf('gray', 0, 255, 255, 255, 0, 0, 255, 255, 100);
                            AddLayer();
                            frontLayer = activeDocument.activeLayer.merge();
                            break;
                    }

                    if ('" + _editMode + @"' == 'Normal' && " + _bDuplicateAndClose.ToString().ToLower() + @")
                    {
                        DuplicateNormalElements('" + _GUID + @"');
                        layerSet = CloseGroup(layerSet);
                    }

                    activeDocument.activeLayer = layerSet;
                }

                Generate();";

                // The text is returned as is; Generate wraps it for suspendHistory before running
                // it.
                return m_JSCode;
            }

            /// <summary>
            /// Runs the generated script inside Photoshop and returns the layer that is active
            /// afterwards. The script ends by making the group active, so after a full run this is
            /// the new group, or the regrouped one when CloseGroup ran.
            /// </summary>
            public static object Generate(ERootType _rootType, EEditMode _editMode, double _opacity, string _blendMode, ShortGuid _GUID, string _name, bool _bDuplicateAndClose)
            {
                string m_JSCode = GenerateJS(_rootType, _editMode, _opacity, _blendMode, _GUID, _name, _bDuplicateAndClose);

                // suspendHistory takes the code as a string, so the script is flattened and
                // escaped to sit inside a double-quoted literal. Newlines, carriage returns and
                // tabs become spaces, then backslashes are doubled and double quotes escaped, in
                // that order for the same reason as in EscapeJSString. Traced: a name a\b is
                // 'a\\b' in the script and 'a\\\\b' here. Parsing both string levels turns it back
                // into a\b. The history entry reads, for example, New normal (from Brush).
                string script = "activeDocument.suspendHistory(\"New normal (from " + _rootType + ")\",\"" + Regex.Replace(m_JSCode, @"[\n\r\t]", " ").Replace("\\", "\\\\").Replace("\"", "\\\"") + "\");";
                // Passes the wrapped script, with the progress label Finalizing..., to the shared
                // runner.
                CommonFunctions.RunInvisibleJSXInstruction("", script, true, false, false, "Finalizing...", 30);
                // Read through App, the same cached application object that Generate2 uses.
                return App.ActiveDocument.ActiveLayer;
            }

            /// <summary>
            /// Performs the script's sequence directly from C#, one dynamic call per step. It
            /// returns the group variable instead of reading the active layer back. Here _blendMode
            /// is a blend mode value, not a string ID, and is converted before grouping.
            /// </summary>
            public static object Generate2(ERootType _rootType, EEditMode _editMode, double _opacity, dynamic _blendMode, ShortGuid _GUID, string _name, bool _bDuplicateAndClose)
            {
                // The source layer is captured before grouping changes which layer is active.
                dynamic rootLayer = App.ActiveDocument.ActiveLayer;
                // Opacity 0 hides the source; the group carries the caller's opacity instead.
                rootLayer.Opacity = 0;

                // Converts the blend mode value into the string ID that GroupSelected expects,
                // like the script function of the same name.
                string blendModeButHackyCSharpAlternative = PhotoshopCustomFunctions.BlendModeEnumToStringID(_blendMode);
                // Groups the target layer into a new section named _name, with _opacity and that
                // blend mode. In the script the same step returns the layer that is active after
                // the group is made.
                dynamic layerSet = PhotoshopCustomFunctions.GroupSelected(_name, _opacity, blendModeButHackyCSharpAlternative);

                // Reselects the source so that the duplicate is made from it and not from the
                // group.
                App.ActiveDocument.ActiveLayer = rootLayer;
                // The copy's name is built from 4 and _GUID, matching the script, where
                // DuplicateNormalElements later adds copies numbered 3 down to 0 with the same
                // GUID.
                dynamic frontLayer = PhotoshopCustomFunctions.Duplicate(4 + _GUID, 2);
                // Each root type prepares frontLayer differently, and some types also empty the
                // source layer.
                switch (_rootType)
                {
                    case ERootType.PathOpen:

                        // For an open path, the copy's vector mask is turned into a path named
                        // Temporary Path. The stroke drawn from it later becomes the copy's only
                        // content.
                        dynamic pathItem = PhotoshopCustomFunctions.ConvertVectorToPath("Temporary Path");
                        pathItem.Deselect();
                        // Rasterizing first lets the copy hold plain pixels that can be cleared
                        // and stroked.
                        frontLayer.Rasterize(EPsRasterizeType.psEntireLayer);
                        // In the script, ClearAll selects everything, clears it and deselects, so
                        // the copy is empty before the stroke.
                        PhotoshopCustomFunctions.ClearAll();
                        // The second argument is StrokePath's simulate-pressure flag, so the brush
                        // draws at full pressure along the whole path.
                        pathItem.StrokePath(EPsToolType.psBrush, false);
                        // The temporary path is removed once the stroke is drawn.
                        pathItem.Delete();

                        break;

                    // For these sources the content stays on frontLayer. The source is rasterized,
                    // its layer mask is deleted without being applied, and its pixels are cleared,
                    // leaving an empty source layer inside the group.
                    case ERootType.Selection:
                    case ERootType.PathClosed:
                    case ERootType.Text:
                    case ERootType.Shape:
                    case ERootType.Solid:

                        // The source must be active, because DeleteLayerMask and ClearAll act on
                        // the active layer.
                        App.ActiveDocument.ActiveLayer = rootLayer;
                        rootLayer.Rasterize(EPsRasterizeType.psEntireLayer);
                        // false discards the mask instead of applying it to the pixels, which are
                        // cleared on the next line anyway.
                        PhotoshopCustomFunctions.DeleteLayerMask(false);
                        PhotoshopCustomFunctions.ClearAll();
                        // frontLayer is made active again so that the steps after the switch act
                        // on the copy.
                        App.ActiveDocument.ActiveLayer = frontLayer;

                        break;

                    // Pixel-based sources.
                    case ERootType.Brush:
                    case ERootType.EdgeBrush:
                    case ERootType.Photograph:

                        // The source is emptied only when the SaveOriginalLayer setting is off.
                        // Otherwise its pixels stay in the group at opacity 0.
                        if (!Properties.Settings.Default.SaveOriginalLayer)
                        {
                            App.ActiveDocument.ActiveLayer = rootLayer;
                            PhotoshopCustomFunctions.DeleteLayerMask(false);
                            PhotoshopCustomFunctions.ClearAll();
                            App.ActiveDocument.ActiveLayer = frontLayer;
                        }

                        // The copy was duplicated after the source's opacity was set to 0, so it
                        // is raised back to full opacity here.
                        frontLayer.Opacity = 100;
                        // Traced against the script's parameter order: srcBlackMin 0, srcBlackMax
                        // 255, srcWhiteMin 255, srcWhiteMax 255, destBlackMin 0, destBlackMax 0,
                        // destWhiteMin 255, desaturate 255, scale 100.0. In the script's body,
                        // SrcW, Srcm, DstW and Dstt take the srcBlackMax value 255, Dstl takes
                        // destBlackMin 0, and scale is sent as 100 percent.
                        PhotoshopCustomFunctions.BlendIf("gray", 0, 255, 255, 255, 0, 0, 255, 255, 100.0);
                        // A new empty layer is created and becomes the active layer.
                        PhotoshopCustomFunctions.AddLayer();
                        // Merging from the new layer combines it with the copy below. frontLayer
                        // then refers to the merged result that replaces the old copy.
                        frontLayer = App.ActiveDocument.ActiveLayer.Merge();
                        break;
                }

                // Only Normal edit mode with _bDuplicateAndClose set makes the numbered copies and
                // rebuilds the group; every other combination returns the group as grouped above.
                if (_editMode == EEditMode.Normal & _bDuplicateAndClose)
                {
                    // In the script, this step duplicates the active layer four times, naming the
                    // copies 3, 2, 1 and 0 followed by the GUID. Each duplicate starts from the
                    // copy made just before it.
                    CNormalCommon.DuplicateNormalElements(_GUID);
                    // layerSet takes whatever CloseGroup returns, so the caller receives the group
                    // that exists afterwards. In the script, that is a newly made group unless
                    // ungrouping failed.
                    layerSet = PhotoshopCustomFunctions.CloseGroup(layerSet);
                }

                // Unlike Generate, this returns the group object held in C#, not whatever layer
                // ends up active.
                return layerSet;
            }

            /// <summary>
            /// Gives Generate and Generate2 their shared Photoshop application object. It is
            /// fetched from EvvezoPSWrapper on first use and cached in m_App.
            /// </summary>
            private static dynamic App
            {
                get
                {
                    // If the wrapper returns null, the fetch is retried on the next read instead
                    // of caching the null.
                    if (m_App == null)
                    {
                        m_App = EvvezoPSWrapper.App;
                    }
                    return m_App;
                }
            }
        }
    }
}
