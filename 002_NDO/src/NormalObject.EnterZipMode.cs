/*
 * Switches a NormalObject into zip mode by building an ExtendScript program as a C# string and
 * wrapping it in activeDocument.suspendHistory, so Photoshop records the whole run as one "Enter
 * Zip Mode" history step. The wrapped command is then run through
 * CommonFunctions.RunInvisibleJSXInstruction. There are two paths. When m_IsMultiNormal is set,
 * the script flattens a nested stack of groups into a single "Zipped" layer. Otherwise it rewrites
 * the root layer's editMode tag to Zip and builds a merged, restyled copy of the normal's layers.
 * Both paths prefix their script with SetDirectionalBevelJS(), set m_EditMode to Zip before the
 * script runs, and finish by storing the document's resulting active layer in m_Normal.
 */
using System.Text.RegularExpressions;
using NDO.Normal;
using UILibrary;

namespace NDO
{
    public partial class NormalObject
    {
        /// <summary>
        /// Reads m_IsMultiNormal, m_GUID and m_RootLayer, and writes m_EditMode and m_Normal. The
        /// layers it looks up are named by putting a digit in front of m_GUID, so the document must
        /// already hold layers named that way for the selections and lookups to find anything. Only
        /// one of the two scripts runs per call, because the first branch ends with a return.
        /// </summary>
        public void EnterZipMode()
        {
            // Multi-normal path. It ends with an explicit return, so the editMode check against
            // m_RootLayer further down is never reached here. This branch instead probes the
            // layer's effects to decide whether to leave sculpt mode.
            if (m_IsMultiNormal)
            {
                // The reference comes back as dynamic, so calls such as PutName and the later
                // ExecuteActionGet result are bound only at run time. A mistyped member here fails
                // only when this line executes.
                dynamic reference = EvvezoPSWrapper.GetActionReference();
                // Targets the layer named "0" followed by the GUID. In C#, 0 + string
                // concatenates, so a GUID string "abc" gives "0abc". The script below builds the
                // same name with 0 + guid in JavaScript, where a number plus a string also
                // concatenates.
                reference.PutName((int)App.StringIDToTypeID("layer"), 0 + (string)m_GUID);

                // Only the probe read sits inside the try, so a failure of that read is the one
                // case that leads to ExitSculptMode in this branch.
                try
                {
                    // Reads the layerEffects property of that layer. The returned value is
                    // discarded; the call matters only for whether it throws. Any exception,
                    // whether from the lookup or from reading the property, sends control to the
                    // catch. The method then continues into zip mode either way.
                    App.ExecuteActionGet(reference).GetObjectValue((int)App.StringIDToTypeID("layerEffects"));
                }
                catch
                {
                    // Runs only on the failure path. An exception thrown by ExitSculptMode itself
                    // is not caught here, so it would leave the method before m_EditMode is
                    // changed and before any script runs.
                    ExitSculptMode();
                }

                // Set before the script runs. Most script helpers catch their own errors and
                // return false, so m_EditMode reads Zip even when individual actions inside the
                // script fail.
                m_EditMode = EEditMode.Zip;

                // After the helper definitions, the script clears quick mask, selects the "4"+GUID
                // layer and tries to step into its first child. It then moves the "0"+GUID layer
                // to its own index and takes the active layer as grp0, following the first nested
                // group four levels down. Groups are merged innermost first, grp4 up to grp0,
                // because merging an outer group first would fold in inner groups whose references
                // are still needed. The final merge result is renamed "Zipped (GUID)", the
                // "0"+GUID layer is hidden, and the merged layer's parent is rebuilt by
                // CloseGroup.
                string groupScript = SetDirectionalBevelJS() + @"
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

                    function move(groupName, index)
                    {
                        var id61 = charIDToTypeID( 'move' );
                        var desc10 = new ActionDescriptor();
                        var id62 = charIDToTypeID( 'null' );
                        var ref13 = new ActionReference();
                        var id63 = charIDToTypeID( 'Lyr ' );
                        ref13.putName( id63, groupName );
                        desc10.putReference( id62, ref13 );
                        var id64 = charIDToTypeID( 'T   ' );
                        var ref14 = new ActionReference();
                        var id65 = charIDToTypeID( 'Lyr ' );
                        ref14.putIndex( id65, index );
                        desc10.putReference( id64, ref14 );
                        var id66 = charIDToTypeID( 'Dplc' );
                        desc10.putBoolean( id66, true );
                        var id67 = charIDToTypeID( 'Adjs' );
                        desc10.putBoolean( id67, false );
                        executeAction( id61, desc10, DialogModes.NO );
                    }

                    function getLayerIndexByName(name) {
                       var ref = new ActionReference();
                       ref.putProperty(charIDToTypeID('Prpr'), charIDToTypeID('ItmI'));
                       ref.putName(stringIDToTypeID( 'layer' ), name);
                       return executeActionGet(ref).getInteger(charIDToTypeID('ItmI'));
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

                    function disableQuickMask()
                    {
                        var idCler = charIDToTypeID( 'Cler' );
                        var desc139 = new ActionDescriptor();
                        var idnull = charIDToTypeID( 'null' );
                        var ref58 = new ActionReference();
                        var idPrpr = charIDToTypeID( 'Prpr' );
                        var idQucM = charIDToTypeID( 'QucM' );
                        ref58.putProperty( idPrpr, idQucM );
                        var idDcmn = charIDToTypeID( 'Dcmn' );
                        var idOrdn = charIDToTypeID( 'Ordn' );
                        var idTrgt = charIDToTypeID( 'Trgt' );
                        ref58.putEnumerated( idDcmn, idOrdn, idTrgt );
                        desc139.putReference( idnull, ref58 );

                        try {
                            executeAction( idCler, desc139, DialogModes.NO );
                            return true;
                        } catch(e) {
                            return false;
                        }
                    }

                    disableQuickMask();

                    var aD = activeDocument;

                    var guid = '" + (string)m_GUID + @"';
                    var lrn = 0 + guid;
                    selectByName(4 + guid, true);
                    try { aD.activeLayer = aD.activeLayer.layers[0]; } catch(e) { }
                    var lri = getLayerIndexByName(lrn);
                    move(lrn, lri);
                    var grp0 = aD.activeLayer;
                    var grp1 = grp0.layerSets[0];
                    var grp2 = grp1.layerSets[0];
                    var grp3 = grp2.layerSets[0];
                    var grp4 = grp3.layerSets[0];

                    aD.activeLayer = grp4;
                    aD.activeLayer.merge();
                    aD.activeLayer = grp3;
                    aD.activeLayer.merge();
                    aD.activeLayer = grp2;
                    aD.activeLayer.merge();
                    aD.activeLayer = grp1;
                    aD.activeLayer.merge();
                    aD.activeLayer = grp0;
                    grp0 = aD.activeLayer.merge();

                    grp0.name = 'Zipped (' + guid +')';
                    toggleVisibilityByName(lrn, false);

                    CloseGroup(grp0.parent);
                    ";

                // Tabs, carriage returns and newlines become spaces, so the script fits on one
                // line inside the double-quoted second argument of suspendHistory. The script's
                // own strings use single quotes so they do not close that argument. Because line
                // breaks vanish, no statement may rely on a newline to end it, and a // comment
                // added to the script would swallow everything after it. suspendHistory records
                // the run as one "Enter Zip Mode" history state, so a single undo reverts the
                // whole zip.
                string groupCommand = "activeDocument.suspendHistory(\"Enter Zip Mode\",\"" + Regex.Replace(groupScript, "[\n\r\t]", " ") + "\");";
                // Passes the wrapped command with the label "Zipping...". The next line reads the
                // active layer at once, so it relies on the script having run by the time this
                // call returns.
                CommonFunctions.RunInvisibleJSXInstruction("", groupCommand, true, false, false, "Zipping...", 30);

                // CloseGroup selects the group and records its name, opacity and blend mode. It
                // turns any layer mask into a selection, ungroups, regroups the layers left
                // selected with the same settings, and rebuilds the mask from the selection. Its
                // blend-mode helper maps only six modes and returns 'normal' for any other, so a
                // group set to multiply is regrouped as normal. The layer it leaves active becomes
                // m_Normal: the new group, or the original parent when ungrouping fails, since
                // CloseGroup selects that parent first.
                m_Normal = App.ActiveDocument.ActiveLayer;
                // Ends the multi-normal path, so the single-normal script below never runs for a
                // multi-normal object.
                return;
            }

            // Single-normal path. It reads the editMode property of the root layer through
            // CNormalRoot. Only the exact string "Sculpt" triggers leaving sculpt mode first; any
            // other value goes straight on to zipping.
            if (CNormalRoot.GetRootProperty(m_RootLayer, "editMode") == "Sculpt")
            {
                // This path uses ExitSculptModeSimple, while the multi-normal branch calls
                // ExitSculptMode, and only when its probe read fails.
                ExitSculptModeSimple();
            }

            // As in the other branch, this is set before the script runs, so m_EditMode reads Zip
            // whatever the script's actions do.
            m_EditMode = EEditMode.Zip;

            // main starts from the active layer. A group is taken as the normal itself, and a
            // group named 'NORMAL' makes main return with nothing changed. Any other layer means
            // its parent is the normal. The bottom child is the root layer, whose name carries
            // tags. ChangeRootProperty replaces the text from 'editMode=[' through the next '];',
            // so 'x;editMode=[Paint];' becomes 'x;editMode=[Zip];'. The second-to-last child takes
            // that new name and the old root is removed. A rasterized duplicate is then merged
            // down through the "0"+GUID layer and given the copied style.
            string layerScript = SetDirectionalBevelJS() + @"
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

                    function CopyLayerStyle()
                    {
                        try
                        {
                            executeAction(stringIDToTypeID('copyEffects'), new ActionDescriptor(), DialogModes.NO);
                            return true;
                        }
                        catch (e)
                        {
                            return false;
                        }
                    }

                    function PasteLayerStyle()
                    {
                        try
                        {
                            executeAction(stringIDToTypeID('pasteEffects'), new ActionDescriptor(), DialogModes.NO);
                            return true;
                        }
                        catch (e)
                        {
                            return false;
                        }
                    }

                    function HideLayerStyle()
                    {
                        var m_Dsc1 = new ActionDescriptor();
                        var m_Lst1 = new ActionList();
                        var m_Ref1 = new ActionReference();
                        m_Ref1.putClass(stringIDToTypeID('layerEffects'));
                        m_Ref1.putEnumerated(stringIDToTypeID('layer'), stringIDToTypeID('ordinal'), stringIDToTypeID('targetEnum'));
                        m_Lst1.putReference(m_Ref1);
                        m_Dsc1.putList(stringIDToTypeID('null'), m_Lst1);

                        try
                        {
                            executeAction(stringIDToTypeID('hide'), m_Dsc1, DialogModes.NO);
                            return true;
                        }
                        catch (e)
                        {
                            return false;
                        }
                    }

                    function ClearLayerStyle()
                    {
                        var m_Dsc1 = new ActionDescriptor();
                        var m_Ref1 = new ActionReference();
                        m_Ref1.putEnumerated(stringIDToTypeID('layer'), stringIDToTypeID('ordinal'), stringIDToTypeID('targetEnum'));
                        m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);

                        try
                        {
                            executeAction(stringIDToTypeID('disableLayerStyle'), m_Dsc1, DialogModes.NO);
                            return true;
                        }
                        catch ( e )
                        {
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

                    function SelectContinuous(name)
                    {
                        var dsc1 = new ActionDescriptor();
                        var ref1 = new ActionReference();
                        ref1.putName( stringIDToTypeID( 'layer' ), name );
                        dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
                        dsc1.putEnumerated( stringIDToTypeID( 'selectionModifier' ), stringIDToTypeID( 'selectionModifierType' ), stringIDToTypeID( 'addToSelectionContinuous' ) );
                        dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );

                        try {
                            executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
                            return true;
                        } catch(e) {
                            return false;
                        }
                    }

                    function BlendIf2(channel, srcBlackMin, srcBlackMax, srcWhiteMin, srcWhiteMax, destBlackMin, destBlackMax, destWhiteMin, desaturate)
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
                        dsc3.putInteger( charIDToTypeID( 'Srcl' ), srcBlackMin );
                        dsc3.putInteger( stringIDToTypeID( 'srcWhiteMin' ), srcWhiteMin );
                        dsc3.putInteger( charIDToTypeID( 'Srcm' ), srcWhiteMin );
                        dsc3.putInteger( charIDToTypeID( 'DstB' ), srcBlackMin );
                        dsc3.putInteger( charIDToTypeID( 'Dstl' ), srcBlackMin );
                        dsc3.putInteger( charIDToTypeID( 'DstW' ), srcWhiteMin );
                        dsc3.putInteger( charIDToTypeID( 'Dstt' ), srcWhiteMin );
                        lst1.putObject( stringIDToTypeID( 'blendRange' ), dsc3 );
                        dsc2.putList( stringIDToTypeID( 'blendRange' ), lst1 );
                        dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );

                        try {
                            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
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

                        if(!UngroupLayers()) { if(hasMask) activeDocument.selection.deselect(); return _layerSet; }
                        var layerSet = GroupSelected(name, opacity, blendMode);

                        if(hasMask) maskFromSelection();

                        return layerSet;
                    }

                    function main()
                    {
                        var aD = activeDocument;

                        var normal = aD.activeLayer;
                        var rootLayer;

                        if(normal.typename == 'LayerSet')
                        {
                            if(normal.name == 'NORMAL') return;

                            rootLayer = normal.layers[normal.layers.length - 1];
                            aD.activeLayer = normal.layers[0];
                        }
                        else
                        {
                            normal = normal.parent;
                            rootLayer = normal.layers[normal.layers.length - 1];
                        }

                        if(" + (EvvezoPSWrapper.Version >= 13).ToString().ToLower() + @")
                        {
                            aD.activeLayer = rootLayer;
                        }

                        var rootLayerName = rootLayer.name;
                        var newRootLayerName = ChangeRootProperty(rootLayerName, 'editMode', 'Zip');
                        SetLayerName(rootLayerName, newRootLayerName);

                        var lastNormalElement = normal.layers[normal.layers.length - 2];
                        aD.activeLayer = lastNormalElement;
                        lastNormalElement.name = newRootLayerName;
                        rootLayer.remove();
                        rootLayer = lastNormalElement;
                        CopyLayerStyle();

                        Duplicate('Optimizing normal...');
                        aD.activeLayer.rasterize(RasterizeType.ENTIRELAYER);
                        SelectContinuous(0 + '" + (string)m_GUID + @"');
                        activeDocument.activeLayer.merge();
                        var optimizedNormal = activeDocument.activeLayer;
                        PasteLayerStyle();
                        BlendIf2('gray', 0, 0, 255, 255, 0, 0, 255, 255);

                        optimizedNormal.fillOpacity = 100;
                        HideLayerStyle();
                        optimizedNormal.name = 4 + optimizedNormal.name.substring(1);

                        activeDocument.activeLayer = rootLayer;
                        ClearLayerStyle();
                        rootLayer.opacity = 0;
                        CloseGroup(normal);
                    }

                    main();
                ";

            // Same wrapping as the multi-normal command. Values from C# were already fixed into
            // the text: the version test becomes a literal, so a Version of 14 yields if(true),
            // which selects the root layer before it is renamed. m_GUID sits in single quotes for
            // SelectContinuous. The merged copy keeps its style hidden, has fill opacity 100, and
            // is renamed by swapping its first character for 4, so a name 'Xabc' becomes '4abc'.
            // The renamed root loses its style and drops to opacity 0.
            string layerCommand = "activeDocument.suspendHistory(\"Enter Zip Mode\",\"" + Regex.Replace(layerScript, "[\n\r\t]", " ") + "\");";
            // Runs the command with the same label and arguments as the multi-normal branch.
            CommonFunctions.RunInvisibleJSXInstruction("", layerCommand, true, false, false, "Zipping...", 30);

            // When main completes, CloseGroup(normal) leaves the rebuilt normal group active, so
            // that group is stored. If main returned early for a group named 'NORMAL', the layer
            // that was active before the call is stored instead.
            m_Normal = App.ActiveDocument.ActiveLayer;
        }
    }
}
