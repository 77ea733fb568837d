/*
 * Leaves zip editing mode, duplicates normal layer groups and deletes layers in the open Photoshop
 * document. It builds ExtendScript source as C# strings and runs it through
 * CommonFunctions.RunInvisibleJSXInstruction. Each script is flattened to one line and wrapped in
 * activeDocument.suspendHistory, so each edit shows as one named history step. The scripts find
 * layers through the active layer or through names built from m_GUID, so m_GUID and m_Normal must
 * match the document's current group before ExitZipMode runs. Duplicate chains
 * DuplicateApplyNoProperties, which replaces m_RootLayer, m_GUID and m_Normal, with
 * ApplyNormalProperties.
 */
using System;
using System.Linq;
using NDO.Normal;
using UILibrary;

namespace NDO
{
    public partial class NormalObject
    {
        #region Methods
        /// <summary>
        /// Sets the edit mode back to Normal, with one script for multi-normal objects and another
        /// for single ones. Only the multi-normal path re-reads m_Normal from the document
        /// afterwards.
        /// </summary>
        public void ExitZipMode()
        {
            // Multi-normal case: the script starts with the SetDirectionalBevelJS output. It
            // deletes the layer named 'Zipped (<guid>)', shows the layer '0<guid>' and selects
            // '4<guid>', making it visible. In JavaScript 0 + guid concatenates, so a guid of abc
            // gives '0abc'. The helpers catch errors and return false, so a missing layer does not
            // stop the later steps. The final try makes the first child of the now-active layer
            // active, and ignores the error when it has no children.
            if (m_IsMultiNormal) { m_EditMode = EEditMode.Normal; string JS = SetDirectionalBevelJS() + @"
                    function selectByName(layer, makeVisible) {
	                    var m_Dsc1 = new ActionDescriptor();
	                    var m_Ref1 = new ActionReference();
	                    m_Ref1.putName( stringIDToTypeID( 'layer' ), layer );
	                    m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	                    m_Dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), makeVisible );
	
	                    try {
		                    executeAction( stringIDToTypeID( 'select' ), m_Dsc1, DialogModes.NO );
		                    return true;
	                    } catch(e) {
		                    return false;
	                    }
                    }

                    function toggleVisibilityByName(layerName, show)
                    {
	                    var m_Dsc1 = new ActionDescriptor();
	                    var m_Lst1 = new ActionList();
	                    var m_Ref1 = new ActionReference();

		                m_Ref1.putName( stringIDToTypeID( 'layer' ), layerName );
	                    m_Lst1.putReference( m_Ref1 );
	                    m_Dsc1.putList( stringIDToTypeID( 'null' ), m_Lst1 );
	
	                    try {
		                    executeAction( stringIDToTypeID( show ? 'show' : 'hide' ), m_Dsc1, DialogModes.NO );
		                    return true;
	                    } catch(e) {
		                    return false;
	                    }
                    }

                    function getLayerIndexByName(name) {
                       var ref = new ActionReference();
                       ref.putProperty(charIDToTypeID('Prpr'), charIDToTypeID('ItmI'));
                       ref.putName(stringIDToTypeID( 'layer' ), name);
                       return executeActionGet(ref).getInteger(charIDToTypeID('ItmI'));
                    }

function deleteLayerByName(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putName( stringIDToTypeID( 'layer' ), name );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	
	try {
		executeAction( stringIDToTypeID( 'delete' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

                    var guid = '" + m_GUID + @"';
                    deleteLayerByName('Zipped (' + guid +')');
                    toggleVisibilityByName(0 + guid, true);
                    selectByName(4 + guid, true);
try{
                    activeDocument.activeLayer = activeDocument.activeLayer.layers[0];
}catch(e){}
                    ";
                // The script is passed inside a double-quoted string argument of suspendHistory.
                // Newlines, carriage returns and tabs therefore become spaces to keep it on one
                // line, and the embedded code uses only single quotes. Once flattened, a //
                // comment added to the script would swallow everything after it.
                string JSXcode = "activeDocument.suspendHistory(\"Exit Zip Mode\",\"" + System.Text.RegularExpressions.Regex.Replace(JS, @"[\n\r\t]", " ") + "\");";
                // Runs the wrapped script with the 'Unzipping...' status text; the history step is
                // named 'Exit Zip Mode'.
                UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", JSXcode, true, false, false, "Unzipping...", 30);
                // Whatever layer the script left active becomes m_Normal, so the selection at the
                // end of the script decides which layer this object tracks from now on.
                m_Normal = App.ActiveDocument.ActiveLayer;
                // Returns early so the single-normal script below never runs for a multi-normal
                // object.
                return; }
            // Single-normal case: the field is set before the script runs, whether or not the
            // script succeeds. Further down, C# turns !SaveOriginalLayer into 'true' or 'false' in
            // lower case, because bool.ToString gives 'True' and JavaScript needs the lower-case
            // literal.
            m_EditMode = EEditMode.Normal;
            // The script works on the group that holds the active layer, or on the active layer
            // itself when it is a group. It saves the name of the group's first child and removes
            // that child, so the old second child, the root, moves to index 0. It then duplicates
            // the root under the saved name and rewrites the root's editMode entry to Normal. Next
            // it calls Duplicate with the names '3<guid>' down to '0<guid>', then inserts
            // ApplyNormalPropertiesJS. The function declarations after the main code still work
            // because JavaScript hoists them.
            string mm = @"
                var aD = activeDocument;
                var normal = aD.activeLayer;
                if(normal.typename != 'LayerSet') normal = normal.parent;
                var firstLayer = normal.layers[0];
                var layerName = firstLayer.name;
                firstLayer.remove();
                var rootLayer = normal.layers[0];
                aD.activeLayer = rootLayer;
                Duplicate(layerName);

                rootLayer.name = ChangeRootProperty(rootLayer.name, 'editMode', 'Normal');
                DuplicateNormalElements('" + m_GUID.ToString() + @"'); " + ApplyNormalPropertiesJS() + @"
                aD.activeLayer = rootLayer;
                if(" + (!Properties.Settings.Default.SaveOriginalLayer).ToString().ToLower() + @")
                {
                    rootLayer.rasterize(RasterizeType.ENTIRELAYER);
                    DeleteLayerMask(false);
                    ClearAll();
                }
                CloseGroup(normal);

                function ClearAll()
                {
                    activeDocument.selection.selectAll();
                    activeDocument.selection.clear();
                    activeDocument.selection.deselect();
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
                
                function DuplicateNormalElements(_guid)
                {
                    for (var i = 3; i >= 0; i--) Duplicate(i + _guid, 2);
                }

                function ChangeRootProperty(_layerName, _param, _property)
                {
                    var equal = '=[';
                    var end = '];';
                    var replacee = _layerName.substring(_layerName.indexOf(_param + equal));
                    replacee = replacee.substring(0, replacee.indexOf(end)) + end;
                    var replacer = _param + equal + _property + end;

                    return _layerName.replace(replacee, replacer);
                }

                function Duplicate(name) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	                dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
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

                        UngroupLayers();
                        var layerSet = GroupSelected(name, opacity, blendMode);

                        if(hasMask) maskFromSelection();

                        return layerSet;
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
            ";
            // ChangeRootProperty example: for a name 'type=[A];editMode=[Zip];gUID=[x];', it cuts
            // from 'editMode=[' to the first '];', giving 'editMode=[Zip];'. It then replaces that
            // with 'editMode=[Normal];', and String.replace with a string swaps only the first
            // match. When the setting asks not to keep the original, the root is rasterized, its
            // mask is deleted without being applied, and all its pixels are cleared.
            string s1 = "activeDocument.suspendHistory(\"Exit Zip Mode\",\"" + System.Text.RegularExpressions.Regex.Replace(mm, @"[\n\r\t]", " ") + "\");";
            // Before this runs, CloseGroup rebuilds the group. It records the name, opacity and
            // blend mode, and turns an existing mask (found by the presence of the UsrM key) into
            // a selection. It ungroups, groups the selected layers again with the recorded values,
            // and makes a mask from the selection. BlendModeEnumToStringID knows six modes and
            // returns 'normal' for any other.
            CommonFunctions.RunInvisibleJSXInstruction("", s1, true, false, false, "Unzipping...", 30);
        }

        /// <summary>
        /// Builds a copy of the current group first and applies the stored normal properties only
        /// after the copy exists.
        /// </summary>
        public void Duplicate()
        {
            DuplicateApplyNoProperties();
            ApplyNormalProperties();            
        }

        /// <summary>
        /// Removes the active layer, then activates the layer at index 1 among its parent's
        /// remaining children. For example, with children [A, B, C] and A deleted, [B, C] remain
        /// and C becomes active. If anything throws, the try block ends silently; a removal that
        /// already happened stays in place.
        /// </summary>
        public void Delete() { string JS = @"
try{
                    var aD = activeDocument;
                    var aL = aD.activeLayer;
                    var parent = aL.parent;
                    aL.remove();
                    aD.activeLayer = parent.layers[1];
}catch(e){}
                    ";
            // Flattened to one line for the same double-quoted suspendHistory argument, under the
            // history name 'Delete layer'.
            string JSXcode = "activeDocument.suspendHistory(\"Delete layer\",\"" + System.Text.RegularExpressions.Regex.Replace(JS, @"[\n\r\t]", " ") + "\");";
            // Runs the script with the 'Cleaning...' status text.
            UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", JSXcode, true, false, false, "Cleaning...", 30);
        }
              
        /// <summary>
        /// Copies a layer of the current group, gives it a new GUID and builds a new group around
        /// it. The copy ends up in m_RootLayer, m_GUID and m_Normal. No normal properties are
        /// applied here; Duplicate adds those.
        /// </summary>
        public void DuplicateApplyNoProperties()
        {
            // Duplicates, by name, the layer at index 1 of m_Normal. The result replaces
            // m_RootLayer, so every later step acts on the copy.
            m_RootLayer = PhotoshopCustomFunctions.DuplicateByName(m_Normal.Layers[1].Name, m_RootLayer.Name, 2);
            
            // Places the copy directly before the current group.
            m_RootLayer.MoveBefore(m_Normal);
            // A fresh GUID is needed because the scripts find a group's layers by names that end
            // in the GUID. Reusing the old one would give the copy and the original the same
            // names, such as '0<guid>'.
            m_GUID = ShortGuid.NewGuid();
            // Writes the new GUID into the copy's name as its gUID property, so the name-based
            // lookups find the copy.
            CNormalRoot.SetRootProperty(m_RootLayer, "gUID", m_GUID);
            PhotoshopCustomFunctions.ClearLayerStyle();
            // Builds the new group from the root type, edit mode, opacity, blend mode string, GUID
            // and name held in fields, and stores it as m_Normal. Only m_GUID changed in this
            // method, so apart from the GUID the copy takes the source's settings.
            m_Normal = CNormalGroup.Generate(m_RootType, m_EditMode, m_Opacity, PhotoshopCustomFunctions.BlendModeEnumToStringID(m_Blend), m_GUID, m_Name, true);
        }
        #endregion Methods
    }
}
