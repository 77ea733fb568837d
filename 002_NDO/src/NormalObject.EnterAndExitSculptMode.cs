/*
 * Switches a normal object between sculpt mode and normal mode by changing its layer group in the
 * host document and by keeping the m_EditMode field and the root layer's "editMode" text in step.
 * EnterSculptMode2 leaves ZIP mode first if needed, removes the four helper layers, records Sculpt
 * in both places and activates a child of the group. ExitSculptMode records Normal, hands
 * multi-normal objects to ApplyMultiNormalProperties, and otherwise builds a script. That script
 * recreates the helper layers, rebuilds the group and ends with the text from
 * ApplyNormalPropertiesJS. Both methods read m_RootLayer, m_Normal and m_GUID, so those must
 * already point at this object's group.
 */
using System;

using System.Linq;
using System.Reflection.Emit;

using Normal = NDO.Normal;
using UILibrary;
using System.Xml.Serialization;

namespace NDO
{
    public partial class NormalObject
    {

        /// <summary>
        /// Puts the object into sculpt mode. It reads the mode from the root layer's name rather
        /// than from m_EditMode, so a group saved in ZIP mode is handled even when the field
        /// disagrees.
        /// </summary>
        public void EnterSculptMode2()
        {
            //If the object is in ZIP mode, enter in to normal mode before starting editing the mode
            if (Normal.CNormalRoot.GetRootProperty(m_RootLayer, "editMode") == "Zip")
            {
                // ZIP mode has to be left before the helper layers are deleted and the mode text
                // is rewritten, so that both steps work on the normal layout.
                ExitZipMode();
                // m_Normal is re-read from the active layer after ExitZipMode. The Layers[1]
                // lookup below then uses whatever layer that call leaves active, not the reference
                // held before it.
                m_Normal = App.ActiveDocument.ActiveLayer;
            }
            // Each name is an int joined to the GUID string, so a GUID "abc" gives "0abc", "1abc",
            // "2abc" and "3abc". These are the same names the exit script builds with i + GUID for
            // i from 3 down to 0, so entering removes exactly what exiting creates.
            PhotoshopCustomFunctions.DeleteLayersByName(new string[] { 0 + (string)m_GUID, 1 + (string)m_GUID, 2 + (string)m_GUID, 3 + (string)m_GUID });

            // The field and the root property are set together so that later GetRootProperty
            // checks and in-memory checks agree.
            m_EditMode = EEditMode.Sculpt;
            // EEditMode.ToString() gives "Sculpt". This is the text that ChangeRootProperty in the
            // exit script later finds and replaces with "Normal".
            Normal.CNormalRoot.SetRootProperty(m_RootLayer, "editMode", m_EditMode.ToString());
            // Index 1 is the group's second child, so the group must hold at least two layers. The
            // bevel call below runs with this layer active.
            App.ActiveDocument.ActiveLayer = m_Normal.Layers[1];

            // Runs after the active layer is chosen, so the front bevel is set up against that
            // layer.
            SetDirectionalBevel(ENormalDirection.Front);
        }

 

         /// <summary>
         /// Returns the object to normal mode. It does this either through the multi-normal path or
         /// by running one generated script in the host.
         /// </summary>
         public void ExitSculptMode()
        {
            // The field is reset before the branch, so both paths end with m_EditMode set to
            // Normal.
            m_EditMode = EEditMode.Normal;

            // Multi-normal objects skip the script below. This method does not rewrite their root
            // layer name or recreate their helper layers.
            if (m_IsMultiNormal)
            {
                // The early return after this call means that SetDirectionalBevelJS and
                // ApplyNormalPropertiesJS are not run for multi-normal objects.
                ApplyMultiNormalProperties();
                return;
            }

            // The script finds the group and its root layer, which is the group's last child. If a
            // child is active instead of the group, it climbs to the parent. It then sets editMode
            // back to Normal, duplicates the active layer four times as the helper layers, and
            // rebuilds the group. CloseGroup ungroups and regroups the group with the same name,
            // opacity and blend mode, and it carries any layer mask over through a selection.
            // ChangeRootProperty replaces a "param=[value];" segment, so "a editMode=[Sculpt]; b"
            // becomes "a editMode=[Normal]; b". The C# bool is lowered into the text as true or
            // false, so versions from CS6 (13) rename the layer directly and older ones rename it
            // through an action.
            string js = SetDirectionalBevelJS() +
                @"
                function ChangeRootProperty(_layerName, _param, _property)
                {
                    var equal = '=[';
                    var end = '];';
                    var replacee = _layerName.substring(_layerName.indexOf(_param + equal));
                    replacee = replacee.substring(0, replacee.indexOf(end)) + end;
                    var replacer = _param + equal + _property + end;

                    return _layerName.replace(replacee, replacer);
                }

                function SetLayerName(fromName, toName) 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putName( stringIDToTypeID( 'layer' ), fromName );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putString( stringIDToTypeID( 'name' ), toName );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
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
                
                var aD = activeDocument;
                var normal = aD.activeLayer;
                var rootLayer;

                if(normal.typename == 'LayerSet')
                {
                    rootLayer = normal.layers[normal.layers.length - 1];
                    aD.activeLayer = normal.layers[0];
                }
                else
                {
                    normal = normal.parent;
                    rootLayer = normal.layers[normal.layers.length - 1];
                }                
                
                var rootLayerName = rootLayer.name;
                if(" + (UILibrary.EvvezoPSWrapper.Version >= 13).ToString().ToLower() + @")
                {
                    rootLayer.name = ChangeRootProperty(rootLayerName, 'editMode', 'Normal');
                }
                else
                {
                    SetLayerName(rootLayerName, ChangeRootProperty(rootLayerName, 'editMode', 'Normal'));
                }

                for (var i = 3; i >= 0; i--) Duplicate(i + '" + (string)m_GUID + @"', 2);

                CloseGroup(normal);
            " + ApplyNormalPropertiesJS();

            // The whole script is passed as a double-quoted string literal to suspendHistory, so
            // every newline, carriage return and tab is turned into a space. A raw line break
            // inside that literal would stop the JavaScript from parsing. suspendHistory records
            // all the script's changes as one history state named "Exit Sculpt Mode", which can
            // then be undone in a single step.
            string rjs = @"activeDocument.suspendHistory(""Exit Sculpt Mode"",""" + System.Text.RegularExpressions.Regex.Replace(js, @"[\n\r\t]", " ") + @""");";
            // When the version number's text starts with "9", the plain script runs without the
            // history wrapper. Every other version runs the wrapped rjs. The version is the same
            // UILibrary.EvvezoPSWrapper.Version value that the script uses when it chooses how to
            // rename the root layer.
            App.DoJavaScript(UILibrary.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? js : rjs, null, null);
        }

    }


}
