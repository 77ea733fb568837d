/*
 * Puts a normal object into sculpt editing by building a Photoshop JavaScript string and running
 * it through App.DoJavaScript. A multi-normal object takes its own early-return path, which turns
 * off the layer styles of the four layers named 0 to 3 followed by m_GUID and leaves those layers
 * in place. Any other object is first taken out of zip mode if its root layer says so. Its four
 * GUID layers are then deleted and the root layer's name is rewritten to record the new mode. Both
 * paths set m_EditMode to Sculpt before the script runs, and both finish with a front directional
 * bevel of 4.
 */
using System;

namespace NDO 
{
    public partial class NormalObject
    {
        public void EnterSculptMode()
        {
            // The multi-normal path never reads the root layer's editMode property. It decides
            // whether to leave zip mode only from the visibility of LayerSets[1].
            if(m_IsMultiNormal) {
                var smallPreview = m_Normal.LayerSets[1];
                // ExitZipMode runs before m_EditMode is overwritten, so it still sees the previous
                // mode.
                if(!smallPreview.Visible) ExitZipMode();

                m_EditMode = EEditMode.Sculpt;

                // The script is built as one string: the bevel helper functions first, then local
                // helpers, then top-level statements. The GUID is spliced in as a single-quoted JS
                // literal. The loop selects each layer named i + guid without making it visible,
                // then disables the style of the targeted layer. The try block moves the active
                // layer down two nesting levels and silently ignores a failure.
                string js =
                    SetDirectionalBevelJS() +
                    @"
                    function hideLayerEffects(layerName)
                    {
                        var idHd = charIDToTypeID( 'Hd  ' );
                        var desc24 = new ActionDescriptor();
                        var idnull = charIDToTypeID( 'null' );
                        var list4 = new ActionList();
                        var ref7 = new ActionReference();
                        var idLefx = charIDToTypeID( 'Lefx' );
                        ref7.putClass( idLefx );
                        var idLyr = charIDToTypeID( 'Lyr ' );
                        ref7.putName( idLyr, layerName );
                        list4.putReference( ref7 );
                        desc24.putList( idnull, list4 );
                        executeAction( idHd, desc24, DialogModes.NO );
                    }

                    function deleteLayerEffects(layerName)
                    {
                        var iddlfx = charIDToTypeID( 'dlfx' );
                        var desc97 = new ActionDescriptor();
                        var idnull = charIDToTypeID( 'null' );
                        var ref50 = new ActionReference();
                        var idLyr = charIDToTypeID( 'Lyr ' );
                        ref50.putName( idLyr, layerName );
                        desc97.putReference( idnull, ref50 );
                        executeAction( iddlfx, desc97, DialogModes.NO );
                    }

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

                    var guid = '" + (string)m_GUID + @"';
                    for(var i = 0; i < 4; i++)
                    {
                        var n = i + guid;
                        selectByName(n,false);
                        var id63 = stringIDToTypeID( 'disableLayerStyle' );
                        var desc8 = new ActionDescriptor();
                        var id64 = charIDToTypeID( 'null' );
                        var ref2 = new ActionReference();
                        var id65 = charIDToTypeID( 'Lyr ' );
                        var id66 = charIDToTypeID( 'Ordn' );
                        var id67 = charIDToTypeID( 'Trgt' );
                        ref2.putEnumerated( id65, id66, id67 );
                        desc8.putReference( id64, ref2 );
                        executeAction( id63, desc8, DialogModes.NO );
                    }

try{
                    activeDocument.activeLayer = activeDocument.activeLayer.layers[0].layers[0];
}catch(e){}

                    SetDirectionalBevel('Front', 4, true);
                    ";

                // When the version string starts with "9", the script runs as is. Otherwise it is
                // wrapped in activeDocument.suspendHistory, so the whole change becomes one
                // history step named Enter Sculpt Mode. For that wrapping, newlines, carriage
                // returns and tabs are replaced by spaces, because the script is placed inside a
                // double-quoted JS string and the script itself uses only single quotes.
                App.DoJavaScript(UILibrary.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? js : "activeDocument.suspendHistory(\"Enter Sculpt Mode\",\"" + System.Text.RegularExpressions.Regex.Replace(js, @"[\n\r\t]", " ") + "\");", null, null);
                // Returning here keeps the multi-normal object out of the single-normal path
                // below.
                return;
            }
            else if(NDO.Normal.CNormalRoot.GetRootProperty(m_RootLayer, "editMode") == "Zip") {
                ExitZipMode();
                // After ExitZipMode, m_Normal is re-read from the active layer, so the rest of the
                // code works on the layer that is now current.
                m_Normal = App.ActiveDocument.ActiveLayer;
            }

            // The single-normal path sets this only after any zip exit has finished.
            m_EditMode = EEditMode.Sculpt;

            // After deleting the GUID layers, the script takes the active layer, or its parent if
            // that layer is not a LayerSet, as the normal group. Its last child is the root layer.
            // ChangeRootProperty replaces the text from "editMode=[" up to the next "];". For
            // example, "a;editMode=[Zip];b" becomes "a;editMode=[Sculpt];b". The C# version test
            // is written into the script as a JS true or false literal. The root layer is made
            // active before renaming only on version 13 or later.
            string js1 =
                SetDirectionalBevelJS() +
                @"
                    function DeleteLayersByName(nameArray)
                    {
                        var dsc = new ActionDescriptor();
                        var ref = new ActionReference();

                        for (var i = 0; i < layerNames.length; i++)
                        {
                            ref.putName(charIDToTypeID('Lyr '), nameArray[i]);
                        }

                        dsc.putReference(charIDToTypeID('null'), ref);
                        dsc.putBoolean(charIDToTypeID('MkVs'), false);

                        try
                        {
                            executeAction(stringIDToTypeID('delete'), dsc, DialogModes.NO);
                            return true;
                        }
                        catch (e)
                        {
                            return false;
                        }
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

                    var guid = '" + (string)m_GUID + @"';
                    var layerNames = [
                        0 + guid,
                        1 + guid,
                        2 + guid,
                        3 + guid
                    ];

                    DeleteLayersByName(layerNames);

                    var aD = activeDocument;
                    var normal = aD.activeLayer;
                    if(normal.typename != 'LayerSet') normal = normal.parent;
                    var rootLayer = normal.layers[normal.layers.length - 1];
                    var rootLayerName = rootLayer.name;
                    if(" + (UILibrary.EvvezoPSWrapper.Version >= 13).ToString().ToLower() + @")
                    {
                        aD.activeLayer = rootLayer;
                    }
                    SetLayerName(rootLayerName, ChangeRootProperty(rootLayerName, 'editMode', 'Sculpt'));
                    activeDocument.activeLayer = normal.layers[0];
                    SetDirectionalBevel('Front', 4);
                ";

            // This uses the same version choice and whitespace flattening as the multi-normal
            // call. The script finishes by activating the first child of the group and applying
            // the bevel.
            App.DoJavaScript(UILibrary.EvvezoPSWrapper.Version.ToString().StartsWith("9") ? js1 : "activeDocument.suspendHistory(\"Enter Sculpt Mode\",\"" + System.Text.RegularExpressions.Regex.Replace(js1, @"[\n\r\t]", " ") + "\");", null, null);
        }
    }
}
