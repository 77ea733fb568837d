/*
 * Builds an ambient-occlusion layer group in Photoshop from the active document's active layer,
 * read as a normal map. A channel mixer turns that layer's red or green channel into a monochrome
 * ramp for each of four directions. Each ramp becomes the mask of a white fill layer inside a new
 * group, and the source layer and the mixer are then deleted. Generate does this by sending one
 * ExtendScript program, wrapped in suspendHistory so it forms a single history step. Generate2
 * makes the same sequence of calls one by one from C# through helper classes, and both reach the
 * host through the lazily cached App.
 */
using System.Text.RegularExpressions;
using System;
using UILibrary;

namespace NDO.AmbientOcclusion
{
    class CAmbientOcclusionGroup
    {
        /// <summary>
        /// Host application object. It is filled on first use of App and then reused for as long as
        /// the process runs.
        /// </summary>
        private static dynamic m_App;

        /// <summary>
        /// Returns the cached host object, fetching it from EvvezoPSWrapper.App only while the
        /// field is null, so a null from the wrapper is fetched again on the next access.
        /// </summary>
        private static dynamic App
        {
            get
            {
                if (m_App == null)
                    m_App = EvvezoPSWrapper.App;
                return m_App;
            }
        }

        private static string EscapeForScript(string _value)
        {
            if (_value == null) return string.Empty;
            return _value.Replace("\\", "\\\\\\\\").Replace("'", "\\\\u0027").Replace("\"", "\\\\u0022");
        }

        /// <summary>
        /// Runs the whole effect as one script in the host, so the caller must already have made
        /// the normal map the active layer. At the end, the script's CloseGroup records the group's
        /// name, opacity and blend mode, with unknown modes mapped to 'normal'. It loads any group
        /// mask as a selection, ungroups, regroups the freed layers with the recorded values and
        /// rebuilds the mask from the selection. The mask must become a selection before
        /// ungrouping, because ungrouping removes the group and its mask.
        /// </summary>
        public static dynamic Generate(ShortGuid _GUID, string _name)
        {
            // GenerateAOGroup adds a channel mixer above the normal map and an empty layer above
            // that, then groups the empty layer at opacity 0. Passes 0 to 3 set the mixer to
            // monochrome with (red, green, constant) of (0, 200, -100), (0, -200, 100), (-200, 0,
            // 100) and (200, 0, -100). Each pass adds a white fill layer named 'ao' + pass + GUID,
            // swaps its mask for a hide-all one and applies the merged image into it.
            // SetChannelMixer finds the mixer by name, so both names must match.
            string js = @"
                function AddChannelMixerLayer(name, red, green, blue) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putString( stringIDToTypeID( 'name' ), name );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), red );
	                dsc3.putObject( stringIDToTypeID( 'red' ), stringIDToTypeID( 'channelMatrix' ), dsc4 );
	                var dsc5 = new ActionDescriptor();
	                dsc5.putUnitDouble( charIDToTypeID( 'Grn ' ), charIDToTypeID( '#Prc' ), green );
	                dsc3.putObject( stringIDToTypeID( 'green' ), stringIDToTypeID( 'channelMatrix' ), dsc5 );
	                var dsc6 = new ActionDescriptor();
	                dsc6.putUnitDouble( charIDToTypeID( 'Bl  ' ), charIDToTypeID( '#Prc' ), blue );
	                dsc3.putObject( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'channelMatrix' ), dsc6 );
	                dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'channelMixer' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) { }

                    return activeDocument.activeLayer;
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
	                }
	                catch (Exception)
	                {
	                }

                    return activeDocument.activeLayer;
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

                function SetChannelMixer(name, monochromatic, red, green, blue, constant) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putName(stringIDToTypeID('adjustmentLayer'), name);
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );
	                dsc2.putBoolean( stringIDToTypeID( 'monochromatic' ), monochromatic );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), red );
	                dsc3.putUnitDouble( stringIDToTypeID( 'green' ), stringIDToTypeID( 'percentUnit' ), green );
	                dsc3.putUnitDouble( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'percentUnit' ), blue );
	                dsc3.putUnitDouble( stringIDToTypeID( 'constant' ), stringIDToTypeID( 'percentUnit' ), constant );
	                dsc2.putObject( stringIDToTypeID( 'gray' ), stringIDToTypeID( 'channelMatrix' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'channelMixer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function AddSolidColorLayer(name, r, g, b)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'contentLayer' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
                    dsc2.putString( stringIDToTypeID( 'name' ), name );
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
	                } catch(e) {
	                }

                    return activeDocument.activeLayer;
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

                function ApplyMerged() {
	                var dsc1 = new ActionDescriptor();
	                var dsc2 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'RGB' ) );
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'merged' ) );
	                dsc2.putReference( stringIDToTypeID( 'to' ), ref1 );
	                dsc1.putObject( stringIDToTypeID( 'with' ), stringIDToTypeID( 'calculation' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'applyImageEvent' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function AddInverseLayerMask() {
	                var dsc1 = new ActionDescriptor();
	                dsc1.putClass( stringIDToTypeID( 'new' ), stringIDToTypeID( 'channel' ) );
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'mask' ) );
	                dsc1.putReference( stringIDToTypeID( 'at' ), ref1 );
	                dsc1.putEnumerated( stringIDToTypeID( 'using' ), stringIDToTypeID( 'userMaskEnabled' ), stringIDToTypeID( 'hideAll' ) );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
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

                function GenerateAOGroup(_GUID, _name)
                {
                    var normalMap = activeDocument.activeLayer;

                    var channelMixerName = 'ChannelMixer';
                    var channelMixer = AddChannelMixerLayer(channelMixerName, 100, 100, 100);

                    var emptyLayer = AddLayer();
                    var aoGroup = GroupSelected(_name, 0, 'normal');

                    activeDocument.activeLayer = emptyLayer;

                    for(var i = 0; i < 4; i++)
                    {
                        if(i == 3)
                            SetChannelMixer(channelMixerName, true, 200, 0, 0, -100);
                        else if(i == 2)
                            SetChannelMixer(channelMixerName, true, -200, 0, 0, 100);
                        else if(i == 1)
                            SetChannelMixer(channelMixerName, true, 0, -200, 0, 100);
                        else if(i == 0)
                            SetChannelMixer(channelMixerName, true, 0, 200, 0, -100);

                        var aoElementName = 'ao' + i + _GUID;

                        AddSolidColorLayer(aoElementName, 255, 255, 255);
                        DeleteLayerMask(false);
                        AddInverseLayerMask();
                        ApplyMerged();
                    }

                    aoGroup = CloseGroup(aoGroup);
                    normalMap.remove();
                    channelMixer.remove();
                }
                ";
            // Appends the only top-level call, so every function above is defined before it runs.
            // The name goes through EscapeForScript because it lands inside a single-quoted
            // argument; the GUID's string form is inserted without escaping.
            js += "GenerateAOGroup('" + (string)_GUID + "', '" + EscapeForScript(_name) + "');";

            // Newlines, carriage returns and tabs become spaces so the whole program fits in one
            // double-quoted literal, which suspendHistory runs as code under a single history
            // entry. For this reason the script must contain no double quotes and no // comments:
            // a double quote would end the literal early, and a line comment would now swallow
            // everything after it.
            string s = "activeDocument.suspendHistory(\"Generate AO base\",\"" + Regex.Replace(js, @"[" + "\n\r\t" + "]", " ") + "\");";
            // Inside the script, most helpers catch their own errors and only return false or the
            // active layer, so a failed step does not stop the steps after it.
            CommonFunctions.RunInvisibleJSXInstruction("", s, true, true, true, "Preparing...", 30);
            // The result is read back through App after the script finishes, because
            // GenerateAOGroup returns nothing. It is whatever layer is active once the two remove
            // calls have run.
            return App.ActiveDocument.ActiveLayer; 
        }

        /// <summary>
        /// Performs the same sequence as the script in Generate, but each step is a separate call
        /// from C#. It returns the group that CloseGroup yields instead of reading the active
        /// layer.
        /// </summary>
        public static dynamic Generate2(ShortGuid _GUID, string _name, dynamic _document)
        {
            double width = App.ActiveDocument.Width;
            double height = App.ActiveDocument.Height;
            // The layer active on entry is taken as the normal map and deleted at the end, so the
            // caller must select it first.
            dynamic normalMap = App.ActiveDocument.ActiveLayer;

            string channelMixerName = "ChannelMixer";
            // At 100% on each channel the mixer leaves the image unchanged until the loop sets it
            // for the first direction. The name given here is how SetChannelMixer finds this layer
            // again.
            dynamic channelMixer = AdjustmentLayers.MakeChannelMixer(channelMixerName, 100, 100, 100);

            dynamic emptyLayer = PhotoshopCustomFunctions.AddLayer();
            // Grouping the new empty layer at opacity 0 keeps the white layers added inside the
            // group out of the merged composite that ApplyMerged samples. Each pass therefore sees
            // only the normal map through the mixer.
            dynamic aoGroup = PhotoshopCustomFunctions.GroupSelected(_name, 0, "normal");

            // Reselecting the empty layer means each fill layer made in the loop is created beside
            // it, inside the group.
            App.ActiveDocument.ActiveLayer = emptyLayer;

            // The pass counter names the layers, so the names follow the declaration order of
            // EShadowDirection.
            int dirIndex = 0;
            foreach(EShadowDirection eDir in Enum.GetValues(typeof(EShadowDirection)))
            {
                // Each case makes the mixer output a gray ramp from one input channel, with every
                // value, the constant included, in percent and results clamped to 0 to 100%. For
                // Right, gray = 2 × red − 100: a red of 75% gives 150 − 100 = 50%, and a red of
                // 50% or less gives 0. Left uses −2 × red + 100, so a red of 25% gives 50%. Up and
                // Down use the green channel the same way.
                switch (eDir)
                {
                    case EShadowDirection.Left: AdjustmentLayers.SetChannelMixer(channelMixerName, true, -200, 0, 0, 100); break;
                    case EShadowDirection.Right: AdjustmentLayers.SetChannelMixer(channelMixerName, true, 200, 0, 0, -100); break;
                    case EShadowDirection.Down: AdjustmentLayers.SetChannelMixer(channelMixerName, true, 0, -200, 0, 100); break;
                    case EShadowDirection.Up: AdjustmentLayers.SetChannelMixer(channelMixerName, true, 0, 200, 0, -100); break;
                    // Any other enum value leaves the mixer as the previous pass set it, but the
                    // pass still adds its own white layer below.
                    default:
                        break;
                }

                // White fill layer for this pass, named 'ao' + pass number + GUID. Its visible
                // shape comes only from the mask built by the next three calls.
                PhotoshopCustomFunctions.AddSolidColorLayer("ao" + dirIndex + (string)_GUID, 255, 255, 255);
                // These calls follow the script's DeleteLayerMask, AddInverseLayerMask and
                // ApplyMerged steps. Those steps drop the fill layer's mask without applying it,
                // add a hide-all mask, and apply the merged RGB composite into that mask, so white
                // shows only where this pass's ramp is light.
                PhotoshopCustomFunctions.DeleteLayerMask();
                PhotoshopCustomFunctions.AddInverseLayerMask();
                PhotoshopCustomFunctions.ApplyMerged();
                ++dirIndex;
            }

            // The layer set returned here is kept and returned, rather than the group made before
            // the loop.
            aoGroup = PhotoshopCustomFunctions.CloseGroup(aoGroup);
            // The normal map and the mixer are deleted only after every pass has filled its mask
            // from the merged image they produced.
            normalMap.Delete();
            channelMixer.Delete();

            return aoGroup;
        }
    }
}
