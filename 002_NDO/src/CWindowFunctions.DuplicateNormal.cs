/*
 * Duplicates the Photoshop layer group behind the window's normal view and then refreshes the UI.
 * DuplicateNormal reads the view's NormalObject and builds a JSX script from a template. Three
 * values are spliced into that template: the object's GUID, a freshly generated short GUID, and a
 * flag for Photoshop version 13 or later. In Photoshop, the script duplicates the active group, or
 * the group that holds the active normal layer. It renames each copied child so the old GUID text
 * becomes the new one. It then runs as one suspended-history step before ReloadUI is called.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Text.RegularExpressions;
using UILibrary;

namespace NDO
{
    partial class CWindowFunctions
    {
        /// <summary>
        /// Needs a window holding an element named "NormalView" of type NormalView whose
        /// DataContext is a NormalObject; the chained casts and member access throw otherwise.
        /// </summary>
        public static void DuplicateNormal(Window _window)
        {
            NormalObject no = ((_window.FindName("NormalView") as NormalView).DataContext as NormalObject);
            // With no LayerSet, the method does nothing at all, not even the UI reload.
            if (no.LayerSet != null)
            {
                // This text is what the script searches for in each original child layer name;
                // JavaScript's string replace swaps only its first occurrence per name.
                string guid_original = no.GUID.ToString();
                // Both GUID strings are pasted inside single-quoted JavaScript literals, so they
                // must contain no single quote or backslash.
                string guid_new = (string)ShortGuid.NewGuid();
                // Becomes the literal "true" or "false" pasted into the script's if conditions.
                // For example, Version 13 gives True, lowered to "true", so each child is selected
                // before renaming and the copy is then rebuilt by CloseGroup.
                string is_ps_2015 = (EvvezoPSWrapper.Version >= 13).ToString().ToLower();

                // The script uses only single quotes and ends statements with semicolons or braces
                // because it is later flattened to one line inside a double-quoted string. In
                // main, a non-group active layer must be of kind NORMAL, and its parent group is
                // used instead. A group named exactly 'NORMAL' is left alone. Renaming pairs copy
                // and original children by index, so both must list their layers in the same
                // order. CloseGroup records the group's name, opacity and blend mode, ungroups,
                // and regroups with the same settings. A layer mask is carried across by loading
                // it as a selection first and rebuilding it afterwards. BlendModeEnumToStringID
                // maps only six blend modes, and any other becomes 'normal'. If ungrouping fails,
                // CloseGroup drops the pending mask selection and returns the group unchanged.
                string sUJSX = @"
                    function Duplicate() 
                    {
	                    var dsc1 = new ActionDescriptor();
	                    var ref1 = new ActionReference();
	                    ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                    dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                    dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	                    try {
		                    executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
	                    } catch(e) {}

                        return activeDocument.activeLayer;
	                }

                    function RenameLayer(originalName, newName) {
	                    var dsc1 = new ActionDescriptor();
	                    var ref1 = new ActionReference();
	                    ref1.putName( stringIDToTypeID( 'layer' ), originalName );
	                    dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                    var dsc2 = new ActionDescriptor();
	                    dsc2.putString( stringIDToTypeID( 'name' ), newName );
	                    dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                    try {
		                    executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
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

                    function main()
                    {
                        var originalLayerSet = activeDocument.activeLayer;
                        var isLayer = false;

                        if(originalLayerSet.typename != 'LayerSet')
                        {
                            if(originalLayerSet.kind != LayerKind.NORMAL) return;
                            isLayer = true;
                            originalLayerSet = originalLayerSet.parent;
                            activeDocument.activeLayer = originalLayerSet;
                        }

                        if(originalLayerSet.name == 'NORMAL') return;

                        var newLayerSet = Duplicate();
                        for (var i = 0; i < newLayerSet.layers.length; i++)
                        {
                            if(" + is_ps_2015 + @")
                            {
                                activeDocument.activeLayer = newLayerSet.layers[i];
                            }

                            RenameLayer(newLayerSet.layers[i].name, originalLayerSet.layers[i].name.replace('" + guid_original + @"', '" + guid_new + @"'));
                        }

                        if(isLayer) activeDocument.activeLayer = newLayerSet.layers[0];

                        if(" + is_ps_2015 + @") 
                        {
                            activeDocument.activeLayer = newLayerSet;
                            CloseGroup(newLayerSet);
                        }
                    }

                    main();
                "; ;

                // Replaces every newline, carriage return and tab with a space so the script fits
                // in one double-quoted argument. For example, "a\n\tb" becomes "a  b", which is
                // why the template can hold no // comments or double quotes. suspendHistory then
                // records all the script's steps as a single undoable "Duplicate normal" entry.
                string sJSX = "activeDocument.suspendHistory(\"Duplicate normal\",\"" + Regex.Replace(sUJSX, @"[\n\r\t]", " ") + "\");";
                // Sends the wrapped script to Photoshop through the shared helper, passing
                // "Duplicating..." as a progress message along with the numeric argument 30.
                CommonFunctions.RunInvisibleJSXInstruction("", sJSX, true, false, false, "Duplicating...", 30);
                // Reloads the UI only after the script call has returned, so the new group and its
                // renamed layers can show up in the view.
                ReloadUI();
            }
        }
    }
}
