/*
 * Turns the open image into a grayscale height map by building ExtendScript source in C# strings
 * and passing it to UILibrary.CommonFunctions.RunInvisibleJSXInstruction. Each constructor runs
 * one of three routes right away. CalculateHeight stacks blurred, contrast-stretched copies of a
 * cavity image. PhotoNormalToHeight inverts red, runs a filter plug-in and can blend in a tiled
 * pass. NormalToHeight reads layer-style settings under a layer named NORMAL and rebuilds them as
 * gray fills and bevels in a new document. The class keeps no fields, so all state lives in the
 * editor's open documents between calls.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace NDO.Height
{
    /// <summary>
    /// Each public method builds one script from its arguments and runs it against the editor's
    /// currently open documents, mostly through activeDocument. Callers must make the intended
    /// document active before constructing or calling.
    /// </summary>
    class HeightObject
    {
        /// <summary>
        /// Creating the object is the action itself: the constructor runs NormalToHeight, and the
        /// instance has nothing left to do once the script returns.
        /// </summary>
        public HeightObject()
        {
            // The script fills a new 8-bit document with the scaled height under the first element
            // and copies every collected element layer into it. It then replaces each copy's layer
            // style with one at zero fill whose solid-fill, bevel, glow and shadow colors are
            // scaled heights. Non-normal blend modes are wrapped in a linearBurn group for one
            // slant value and in a linearDodge group otherwise. The document name is 'Height map '
            // plus one more than the number after the last space of the last matching open
            // document: with 'Height map 2' open it becomes 'Height map 3', and with none it
            // becomes 'Height map 1'.
            NormalToHeight();
        }

        /// <summary>
        /// inputType picks the cavity step by exact, case-sensitive match on 'Normal', 'Diffuse',
        /// 'AO' or 'Cavity'; any other value skips it. curve picks the overlay opacity table, and
        /// only 'Gaussian' and 'Slope' set one. When the layer covers the whole canvas, tile makes
        /// tileLayer build a 2x2 wraparound copy and crop it to the image plus radius on every
        /// side. At 1024x512 the radius is 256, so the crop runs from 256,0 to 1792,1024 before the
        /// canvas is reset to 1024x512. Without tile, the layer is padded with gray instead.
        /// </summary>
        public HeightObject(string inputType, bool tile, bool sixteenBit, bool crop, string curve)
        {
            // When the call returns, the new 'Displacement map' document holds a group named
            // HEIGHT with up to nine overlay layers starting at 'Very Fine Height'. It also holds
            // an auto-levels layer 'Overall Contrast' with its mask deleted and a solid gray-128
            // layer 'Base' moved to the bottom. The group is left as the active layer.
            CalculateHeight(inputType, tile, sixteenBit, crop, curve);
        }

        //--------------------------------------------------------- Try again AutoHeight ---------------------------------------------------------//

        public void CalculateHeight(string inputType, bool tile, bool sixteenBit, bool crop, string curve)
        {
            // Each bool becomes a JavaScript literal through ToString().ToLower(), and both
            // strings sit inside single quotes. calculateHeight duplicates a merged copy into a
            // new document at 16 bits, derives the cavity image, then tiles or pads it. Each loop
            // pass duplicates 'Very Fine Height' to the top and blurs it by 2^i. It then sets
            // levels with black at heightElementLevel[i+1] and white at 255 minus that value (i =
            // 2 stretches 100..155 to 0..255) and applies overlay at the curve's opacity. The loop
            // stops once the blur reaches radius/2: at 1024x512, blurs 1 to 64 run and 128 breaks.
            string extraCode = @"
            calculateHeight('" + inputType + "', " + tile.ToString().ToLower() + ", " + sixteenBit.ToString().ToLower() + ", " + crop.ToString().ToLower() + ", '" + curve + @"');

            function calculateHeight(inputType, tile, sixteenBit, cropDocument, curve)
            {
	            var heightElementOpacity;

                switch(curve)
                {
                    case 'Gaussian':
                        heightElementOpacity = [2, 5, 18, 49, 72, 90, 97, 99, 100];
                        break;
                    case 'Slope':
                        heightElementOpacity = [1, 2, 4, 8, 16, 32, 48, 64, 100];
                        break;
                }

	            var heightElementLevel = [0, 45, 70, 100, 115, 121, 125, 126, 127];
	            var heightElementName = ['Very Fine Height', 'Fine Height', 'Medium Fine Height', 'Medium Height', 'Medium Large Height', 'Large Height', 'Very Large Height', 'Extreme Height', 'Ultra Extreme Height'];
	
	            DuplicateToNewDocument('first', 'Displacement map', true);
                selectAllLayers();
	
	            var aD = activeDocument;

	            aD.bitsPerChannel = BitsPerChannelType.SIXTEEN;
	
	            switch(inputType)
	            {
		            case 'Normal':
                        " + CWindowFunctions.SetNormalChannelsJS(true) + @"
			            CavityFromNormal();
			            break;
		            case 'Diffuse':
			            CavityFromDiffuse();
			            break;
		            case 'AO':
			            CavityFromAO();
			            break;
		            case 'Cavity':
			            break;
	            }

	            var width = aD.width;
	            var height = aD.height;
	            var radius = Math.min(width, height)/2;

	            if(tile) 
	            {
		            tileLayer(radius);
	            }
	            else
	            {
		            aD.flatten();
		            canvasSize(true, radius*2, radius*2,  'contrast', 'contrast', 'gray');
		            aD.activeLayer.isBackgroundLayer = false;
		            canvasSize(true, radius*-2, radius*-2,  'contrast', 'contrast', 'gray');
	            }
	
	            aD.activeLayer.name = heightElementName[0];
	            setBlendAndOpacity('overlay', heightElementOpacity[0]);

	            for(var i = 0; i < 8; i++)
	            {
		            var blurRadius = Math.pow(2, i);
		            if(radius/2 <= blurRadius) 
		            {
			            break;
		            }
		
		            move(heightElementName[0], 0, true, false);
		            var aL = aD.activeLayer;
		            aL.applyGaussianBlur(blurRadius);
		            aL.adjustLevels(heightElementLevel[i+1], 255-heightElementLevel[i+1], 1.0, 0, 255);
                    if(i == 6) aL.applyGaussianBlur(16);
                    else if(i == 7) aL.applyGaussianBlur(64);
		            setBlendAndOpacity('overlay', heightElementOpacity[i+1]);
		            aL.name = heightElementName[i+1];
	            }

	            if(cropDocument)
                {
                    crop(0, 0, aD.height, aD.width, 0, 0, 0, 0);
                }

                selectAllLayers();
                GroupSelected('Creating displacement...');
                var heightGroup = aD.activeLayer;

                addAutoLevelsLayer('Overall Contrast');
                deleteMask();

                AddSolidColorLayer('Base', 128, 128, 128);
                deleteMask();
                aD.activeLayer.move(aD, ElementPlacement.PLACEATEND);

                aD.activeLayer = heightGroup;
                heightGroup.name = 'HEIGHT';

                if(!sixteenBit) aD.bitsPerChannel = BitsPerChannelType.EIGHT;
            }

            function addAutoLevelsLayer(name) {
	            var m_Dsc1 = new ActionDescriptor();
	            var m_Ref1 = new ActionReference();
	            m_Ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	            m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	            var m_Dsc2 = new ActionDescriptor();
	            m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	            var m_Dsc3 = new ActionDescriptor();
	            var m_Lst1 = new ActionList();
	            var m_Dsc4 = new ActionDescriptor();
	            var m_Ref2 = new ActionReference();
	            m_Ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'composite' ) );
	            m_Dsc4.putReference( stringIDToTypeID( 'channel' ), m_Ref2 );
	            m_Dsc4.putBoolean( stringIDToTypeID( 'auto' ), true );
	            m_Lst1.putObject( stringIDToTypeID( 'levelsAdjustment' ), m_Dsc4 );
	            m_Dsc3.putList( stringIDToTypeID( 'adjustment' ), m_Lst1 );
	            m_Dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'levels' ), m_Dsc3 );
	            m_Dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), m_Dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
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
            }

            function deleteMask() {
	            var m_Dsc1 = new ActionDescriptor();
	            var m_Ref1 = new ActionReference();
	            m_Ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	
	            try {
		            executeAction( stringIDToTypeID( 'delete' ), m_Dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function selectAllLayers()
            {
                var id14 = stringIDToTypeID( 'selectAllLayers' );
                var desc6 = new ActionDescriptor();
                var id15 = charIDToTypeID( 'null' );
                var ref4 = new ActionReference();
                var id16 = charIDToTypeID( 'Lyr ' );
                var id17 = charIDToTypeID( 'Ordn' );
                var id18 = charIDToTypeID( 'Trgt' );
                ref4.putEnumerated( id16, id17, id18 );
                desc6.putReference( id15, ref4 );

                try
                {
                    executeAction( id14, desc6, DialogModes.NO );
                } catch(e) {}
            }

            function GroupSelected(name) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putClass( stringIDToTypeID( 'layerSection' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var ref2 = new ActionReference();
	            ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'from' ), ref2 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putString( stringIDToTypeID( 'name' ), name );
	            dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	            } catch(e) {}
            }

            function CavityFromNormal() {
	            var cavity = activeDocument.activeLayer;
	            selectChannel('Rd  ');
	            emboss(0, 1, 100);
	            selectChannel('Grn ');
	            emboss(90, 1, 100);
	            applyImage(cavity.name, 0, 'overlay', false);	
	            selectChannel('RGB ');
	            applyImage(cavity.name, 1, 'normal', false);
	            cavity.name = 'Cavity';
            }

            function applyImage(layerName, channelIndex, blendSTID, invert) {
	            var charIDToTypeIDArray = ['Rd  ', 'Grn ', 'Bl  ', 'RGB '];

	            var m_Dsc01 = new ActionDescriptor();
	            var m_Dsc02 = new ActionDescriptor();
	            var m_Ref01 = new ActionReference();
	            m_Ref01.putEnumerated( charIDToTypeID( 'Chnl' ), charIDToTypeID( 'Chnl' ), charIDToTypeID(charIDToTypeIDArray[channelIndex]) );
	            m_Ref01.putName( charIDToTypeID( 'Lyr ' ), layerName );
	            m_Dsc02.putReference( charIDToTypeID( 'T   ' ), m_Ref01 );
	            m_Dsc02.putBoolean( charIDToTypeID( 'Invr' ), invert );
	            m_Dsc02.putEnumerated( charIDToTypeID( 'Clcl' ), charIDToTypeID( 'Clcn' ), stringIDToTypeID( blendSTID ) );
	            m_Dsc01.putObject( charIDToTypeID( 'With' ), charIDToTypeID( 'Clcl' ), m_Dsc02 );

	            try {
		            executeAction( charIDToTypeID( 'AppI' ), m_Dsc01, DialogModes.NO );
	            } catch(e) {}
            }

            function selectChannel(charID) {
	            var m_Dsc01 = new ActionDescriptor();
	            var m_Ref01 = new ActionReference();
	            m_Ref01.putEnumerated( charIDToTypeID( 'Chnl' ), charIDToTypeID( 'Chnl' ), charIDToTypeID( charID ) );
	            m_Dsc01.putReference( charIDToTypeID( 'null' ), m_Ref01 );

	            try {
		            executeAction( charIDToTypeID( 'slct' ), m_Dsc01, DialogModes.NO );
	            } catch(e) {}
            }

            function emboss(angle, height, amount) {
	            var m_Dsc01 = new ActionDescriptor();
	            m_Dsc01.putInteger( charIDToTypeID( 'Angl' ), angle );
	            m_Dsc01.putInteger( charIDToTypeID( 'Hght' ), height );
	            m_Dsc01.putInteger( charIDToTypeID( 'Amnt' ), amount );

	            try {
		            executeAction( charIDToTypeID( 'Embs' ), m_Dsc01, DialogModes.NO );
	            } catch(e) {}
            }

            function DuplicateToNewDocument(document, name, merged) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'document' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( document ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            dsc1.putString( stringIDToTypeID( 'name' ), name );
	            dsc1.putBoolean( stringIDToTypeID( 'merged' ), merged );

	            try {
		            executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function move(layer, index, duplicate, adjustment) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putName( stringIDToTypeID( 'layer' ), layer );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var ref2 = new ActionReference();
	            ref2.putIndex( stringIDToTypeID( 'layer' ), index );
	            dsc1.putReference( stringIDToTypeID( 'to' ), ref2 );
	            dsc1.putBoolean( stringIDToTypeID( 'duplicate' ), duplicate );
	            dsc1.putBoolean( stringIDToTypeID( 'adjustment' ), adjustment );
	
	            try {
		            executeAction( stringIDToTypeID( 'move' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function brightnessEvent(contrast) {
	            var dsc1 = new ActionDescriptor();
	            dsc1.putInteger( stringIDToTypeID( 'contrast' ), contrast );
	
	            try {
		            executeAction( stringIDToTypeID( 'brightnessEvent' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function setBlendAndOpacity(mode, fillOpacity) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
	            var dsc3 = new ActionDescriptor();
	            dsc3.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), 100 );
	            dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), dsc3 );
	            dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function crop(top, left, bottom, right, angle, width, height, resolution) {
	            var dsc1 = new ActionDescriptor();
	            var dsc2 = new ActionDescriptor();
	            dsc2.putUnitDouble( stringIDToTypeID( 'top' ), stringIDToTypeID( 'pixelsUnit' ), top );
	            dsc2.putUnitDouble( charIDToTypeID( 'Left' ), charIDToTypeID( '#Pxl' ), left );
	            dsc2.putUnitDouble( stringIDToTypeID( 'bottom' ), stringIDToTypeID( 'pixelsUnit' ), bottom );
	            dsc2.putUnitDouble( charIDToTypeID( 'Rght' ), charIDToTypeID( '#Pxl' ), right );
	            dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'rectangle' ), dsc2 );
	            dsc1.putUnitDouble( charIDToTypeID( 'Angl' ), charIDToTypeID( '#Ang' ), angle );
	            dsc1.putUnitDouble( charIDToTypeID( 'Wdth' ), charIDToTypeID( '#Pxl' ), width );
	            dsc1.putUnitDouble( charIDToTypeID( 'Hght' ), charIDToTypeID( '#Pxl' ), height );
	            dsc1.putUnitDouble( charIDToTypeID( 'Rslt' ), charIDToTypeID( '#Rsl' ), resolution );
	
	            try {
		            executeAction( stringIDToTypeID( 'crop' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function canvasSize(relative, width, height, horizontal, vertical, canvasExtensionColorType) {
	            var dsc1 = new ActionDescriptor();
	            dsc1.putBoolean( stringIDToTypeID( 'relative' ), relative );
	            dsc1.putUnitDouble( stringIDToTypeID( 'width' ), stringIDToTypeID( 'pixelsUnit' ), width );
	            dsc1.putUnitDouble( stringIDToTypeID( 'height' ), stringIDToTypeID( 'pixelsUnit' ), height );
	            dsc1.putEnumerated( stringIDToTypeID( 'horizontal' ), stringIDToTypeID( 'horizontalLocation' ), stringIDToTypeID( horizontal ) );
	            dsc1.putEnumerated( stringIDToTypeID( 'vertical' ), stringIDToTypeID( 'verticalLocation' ), stringIDToTypeID( vertical ) );
	            dsc1.putEnumerated( stringIDToTypeID( 'canvasExtensionColorType' ), stringIDToTypeID( 'canvasExtensionColorType' ), stringIDToTypeID( canvasExtensionColorType ) );
	
	            try {
		            executeAction( stringIDToTypeID( 'canvasSize' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function setFillOpacity(fillOpacity, name) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putName( stringIDToTypeID( 'layer' ), name );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putUnitDouble( stringIDToTypeID( 'fillOpacity' ), stringIDToTypeID( 'percentUnit' ), fillOpacity );
	            dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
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
            // The script becomes a double-quoted argument of suspendHistory. Tabs and line breaks
            // are therefore replaced with spaces to keep that literal on one line, and the script
            // may use only single quotes. The same applies to inputType and curve once they are
            // spliced in. After flattening, a // comment would swallow everything after it, so the
            // script carries none. suspendHistory makes the whole run a single undoable history
            // step named Convert To Height.
            string command = "activeDocument.suspendHistory(\"Convert To Height\",\"" + Regex.Replace(extraCode, @"[\n\r\t]", " ") + "\");";
            // The label given here is separate from the history-step name inside the command, so
            // renaming one leaves the other unchanged.
            UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", command, true, true, true, "Convert to Height", 30);
        }

        /// <summary>
        /// Turns on gradient compensation and high-quality processing. Work therefore happens at 16
        /// bits whatever sixteenBit says, a high pass of the given radius is applied and auto
        /// levels follow; sixteenBit only decides whether the result drops back to 8 bits.
        /// </summary>
        public HeightObject(int radius, bool sixteenBit, bool tile)
        {
            // configure is passed as false, so the filter dialog never opens from this
            // constructor.
            PhotoNormalToHeight(radius, true, true, sixteenBit, false, tile);
        }

        /// <summary>
        /// Gradient compensation is off, so neither the high pass nor auto levels run and the
        /// radius of 250 is never read. High-quality processing alone does not switch to 16 bits,
        /// so sixteenBit alone sets the working depth.
        /// </summary>
        public HeightObject(bool sixteenBit, bool tile)
        {
            // Same as the previous constructor in leaving configure false, so no filter dialog is
            // shown.
            PhotoNormalToHeight(250, false, true, sixteenBit, false, tile);
        }

        //--------------------------------------------------------- To Height From PhotoNormal ---------------------------------------------------------//
        public void PhotoNormalToHeight(int radius, bool compensateGradients, bool highQualityProcessing, bool sixteenBit, bool configure, bool tile)
        {
            // The script duplicates a merged copy into 'Photo-normal Height', makes its layer the
            // background and inverts red with a channel mixer (red = -100% red + 100% constant).
            // It then runs the filter plug-in through the 'sdk1' event. With tiling, an unmerged
            // copy named 'Tiling...' is offset by half its size with wraparound so the image edges
            // meet in the middle. That copy is filtered (with its dialog when configure is set),
            // offset back, and blended into the base through Textures/default_tiler.png resized to
            // the image. If that filter call fails, both documents close unsaved and an alert asks
            // for the filter.
            string extraCode = @"
                heightFromPhotoNormal(" + radius + ", " + compensateGradients.ToString().ToLower() + ", " + highQualityProcessing.ToString().ToLower() + ", " + sixteenBit.ToString().ToLower() + ", " + configure.ToString().ToLower() + ", " + tile.ToString().ToLower() + @");

                function heightFromPhotoNormal(_radius, _compensateGradients, _highQualityProcessing, _sixteenBit, _configure, _tile)
                {
	                var startLayer = activeDocument.activeLayer;
	                duplicate('first', 'Photo-normal Height', true);

	                var baseDoc = activeDocument;
	                var baseLayer;
	                var w = baseDoc.width;
	                var h = baseDoc.height;

	                var tileDocName = 'Tiling...';
	                var tileMaskName = 'default_tiler.png';

	                if(!startLayer.isBackgroundLayer)
	                {
		                (baseDoc.artLayers.add()).remove();
		                baseLayer = baseDoc.activeLayer;
		                baseLayer.isBackgroundLayer = true;
	                }
	                else
	                {
		                baseLayer = baseDoc.activeLayer;
	                }

	                flipX();
	
	                if((_highQualityProcessing && _compensateGradients) || _sixteenBit) baseDoc.bitsPerChannel = BitsPerChannelType.SIXTEEN;

	                if(_tile)
	                {
		                duplicate('first', tileDocName, false);
		                var tileDoc = activeDocument;
		                var tileLayer = tileDoc.activeLayer;
		                tileLayer.applyOffset ( w/2,  h/2, OffsetUndefinedAreas.WRAPAROUND);
		                
                        if(!nVidia_generateHeight(_configure))
                        {
                            tileDoc.close(SaveOptions.DONOTSAVECHANGES);
                            baseDoc.close(SaveOptions.DONOTSAVECHANGES);
                            alert('Please install the nVidia Normal Map Filter to utilize this function!', 'Missing Filter!');
                            return;
                        }

		                if(_compensateGradients) tileLayer.applyHighPass(_radius);
		                tileLayer.applyOffset ( w/2,  h/2, OffsetUndefinedAreas.WRAPAROUND);

		                open(new File('" + UILibrary.CommonFunctions.FixPath(UILibrary.EvvezoPSWrapper.GetScriptRoot()) + @"/Textures/'+tileMaskName));
		                var tileMaskDoc = activeDocument;
		                tileMaskDoc.resizeImage(w, h, null, ResampleMethod.BICUBICSMOOTHER);
	                }

	                activeDocument = baseDoc;
	                nVidia_generateHeight(false);
	                if(_compensateGradients) baseLayer.applyHighPass(_radius);
	                if(_tile) applyImageEvent('RGB', tileDocName, tileMaskName);
	                if(_compensateGradients) baseLayer.autoLevels();
	                if(!_sixteenBit) baseDoc.bitsPerChannel = BitsPerChannelType.EIGHT;

	                if(_tile)
	                {
		                tileMaskDoc.close(SaveOptions.DONOTSAVECHANGES);
		                tileDoc.close(SaveOptions.DONOTSAVECHANGES);
	                }
                }

                function nVidia_generateHeight(showDialog) {
	                var dsc1 = new ActionDescriptor();
	                dsc1.putUnitDouble( stringIDToTypeID( 'amount' ), stringIDToTypeID( 'percentUnit' ), 100 );
	                dsc1.putEnumerated( charIDToTypeID( 'filT' ), charIDToTypeID( 'typT' ), charIDToTypeID( 'fild' ) );
	                dsc1.putEnumerated( charIDToTypeID( 'conV' ), charIDToTypeID( 'typC' ), charIDToTypeID( 'cnv9' ) );
	                dsc1.putEnumerated( charIDToTypeID( 'alph' ), charIDToTypeID( 'typA' ), charIDToTypeID( 'alp1' ) );
	
	                try {
		                executeAction( charIDToTypeID( 'sdk1' ), dsc1, showDialog ? DialogModes.ALL :  DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function duplicate(document, name, merged) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'document' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( document ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	                dsc1.putBoolean( stringIDToTypeID( 'merged' ), merged );
	
	                try {
		                executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function applyImageEvent(channel, document, document1) {
	                var dsc1 = new ActionDescriptor();
	                var dsc2 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( channel ) );
	                ref1.putProperty( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'background' ) );
	                ref1.putName( stringIDToTypeID( 'document' ), document );
	                dsc2.putReference( stringIDToTypeID( 'to' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                ref2.putProperty( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'background' ) );
	                ref2.putName( stringIDToTypeID( 'document' ), document1 );
	                dsc2.putReference( stringIDToTypeID( 'useMask' ), ref2 );
	                dsc1.putObject( stringIDToTypeID( 'with' ), stringIDToTypeID( 'calculation' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'applyImageEvent' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function flipX(presetKind, red, constant, green, blue) {
	                var dsc1 = new ActionDescriptor();
	                dsc1.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), -100 );
	                dsc2.putUnitDouble( stringIDToTypeID( 'constant' ), stringIDToTypeID( 'percentUnit' ), 100 );
	                dsc1.putObject( stringIDToTypeID( 'red' ), stringIDToTypeID( 'channelMatrix' ), dsc2 );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putUnitDouble( charIDToTypeID( 'Grn ' ), charIDToTypeID( '#Prc' ), 100 );
	                dsc1.putObject( stringIDToTypeID( 'green' ), stringIDToTypeID( 'channelMatrix' ), dsc3 );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putUnitDouble( charIDToTypeID( 'Bl  ' ), charIDToTypeID( '#Prc' ), 100 );
	                dsc1.putObject( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'channelMatrix' ), dsc4 );
	
	                try {
		                executeAction( stringIDToTypeID( 'channelMixer' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }
                ";
            // Uses the same flattening and single history step as the height route. The
            // script-root path is spliced inside single quotes, so a path containing a single
            // quote would end that literal early.
            string command = "activeDocument.suspendHistory(\"Photo-normal to height\",\"" + Regex.Replace(extraCode, @"[\n\r\t]", " ") + "\");";
            // Runs the wrapped script under the label 'Photo-normal to Height'.
            UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", command, true, true, true, "Photo-normal to Height", 30);
        }
            


//--------------------------------------------------------- Normal to Height ---------------------------------------------------------//

        public void NormalToHeight()
        {
            // This script runs without flattening or a history wrapper, so line breaks and //
            // comments are allowed and each step becomes its own history state.
            // GetStackPropertyArray finds the layer named NORMAL and, if it opens a group, walks
            // the layers beneath it by index, tracking nesting until that group's closing marker.
            // An element counts when its group name contains 'editMode=[Zip];', or when its last
            // layer name starts with '4', and the controlling layer is visible with non-zero
            // opacity. Opacity is read on a 0..255 scale and turned into a percentage, so 191.25
            // gives 75. GetNormalProperties returns sixteen values per element, the last being
            // highlight blue divided by 25.5.
            string extraCode = @"

            function GroupSelected(name, mode) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putClass( stringIDToTypeID( 'layerSection' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var ref2 = new ActionReference();
	            ref2.putName( stringIDToTypeID( 'layer' ), name );
	            dsc1.putReference( stringIDToTypeID( 'from' ), ref2 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	            dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function SetBackground(red, green, blue) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putProperty( stringIDToTypeID( 'color' ), stringIDToTypeID( 'backgroundColor' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            dsc2.putDouble( stringIDToTypeID( 'red' ), red );
	            dsc2.putDouble( charIDToTypeID( 'Grn ' ), red );
	            dsc2.putDouble( charIDToTypeID( 'Bl  ' ), red );
	            dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'RGBColor' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function NewDocument(name, width, height, fill, depth) {
	            var dsc1 = new ActionDescriptor();
	            var dsc2 = new ActionDescriptor();
	            dsc2.putString( stringIDToTypeID( 'name' ), name );
	            dsc2.putClass( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'RGBColorMode' ) );
	            dsc2.putUnitDouble( stringIDToTypeID( 'width' ), stringIDToTypeID( 'distanceUnit' ), width );
	            dsc2.putUnitDouble( charIDToTypeID( 'Hght' ), charIDToTypeID( '#Rlt' ), height );
	            dsc2.putUnitDouble( stringIDToTypeID( 'resolution' ), stringIDToTypeID( 'densityUnit' ), 72 );
	            dsc2.putDouble( stringIDToTypeID( 'pixelScaleFactor' ), 1 );
	            dsc2.putEnumerated( stringIDToTypeID( 'fill' ), stringIDToTypeID( 'fill' ), stringIDToTypeID( fill ) );
	            dsc2.putInteger( stringIDToTypeID( 'depth' ), depth );
	            dsc2.putString( stringIDToTypeID( 'profile' ), 'sRGB IEC61966-2.1' );
	            dsc1.putObject( stringIDToTypeID( 'new' ), stringIDToTypeID( 'document' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function DocumentHasBackground()
            {
                var ref1 = new ActionReference();
                ref1.putProperty(charIDToTypeID('Prpr'), charIDToTypeID('Bckg'));
                ref1.putEnumerated(charIDToTypeID('Lyr '), charIDToTypeID('Ordn'), charIDToTypeID('Back'));

                try
                {
                    return executeActionGet(ref1).getBoolean(charIDToTypeID('Bckg'));
                }
                catch (e)
                {
                    return false;
                }
            }

            function MultiSelectLayersByName(layerNames) {
                var dsc1 = new ActionDescriptor();
                var ref1 = new ActionReference();

                for (var i = 0; i < layerNames.length; i++) {
                    ref1.putName(charIDToTypeID( 'Lyr ' ), layerNames[i]);
                }

                dsc1.putReference( charIDToTypeID( 'null' ), ref1 );
                dsc1.putBoolean( charIDToTypeID( 'MkVs' ), false );

                executeAction( charIDToTypeID( 'slct' ), dsc1, DialogModes.NO );
            }

            function DuplicateToDocument(_documentName) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var ref2 = new ActionReference();
	            ref2.putName( stringIDToTypeID( 'document' ), _documentName );
	            dsc1.putReference( stringIDToTypeID( 'to' ), ref2 );
	            dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function GetBoundsByName(_name) 
            {
                var ref = new ActionReference();
                ref.putProperty( charIDToTypeID('Prpr') , stringIDToTypeID( 'bounds' ));
                ref.putName(stringIDToTypeID('layer'), _name );
                var desc = executeActionGet(ref).getObjectValue(stringIDToTypeID( 'bounds' ));
                
                var bounds = []; // array of Numbers as pixels regardless of ruler
                bounds.push(desc.getUnitDoubleValue(stringIDToTypeID('left')));
                bounds.push(desc.getUnitDoubleValue(stringIDToTypeID('top')));
                bounds.push(desc.getUnitDoubleValue(stringIDToTypeID('right')));
                bounds.push(desc.getUnitDoubleValue(stringIDToTypeID('bottom')));
        
                return bounds;
            }

            function ConvertToSafeCurve(curve)
            {
	            if (curve.replace('=', '') != curve) 
		            return curve.substring(curve.lastIndexOf('=') + 1);

		            return curve;
            }

            function SetHeightFX(_name, _height, _underlyingHeight, _opacity, _shape, _bevel, _depth, _contrast, _size, _slant, _curveBevel, _antiAliasGloss, _softness, _useContour, _curveContour, _antiAlias, _fallOff, _useBump, _planeFill)
            {
                var height, underlyingHeight;
                var useStroke, useBevel, useInnerGlow, useOuterGlow, useInnerShadow;
                var bevel_curve, bevel_size, bevel_softness;
                var contour_curve, contour_range;
                var innerGlow_size, innerGlow_curve, innerGlow_glowType, innerGlow_range, innerGlow_direction;
                var outerGlow_size, outerGlow_curve, outerGlow_glowType, outerGlow_range;
                
                if(_bevel == " + 1231974978 + @" || _bevel == " + 1231975238 + @" || _bevel == " + 1349272930 + @")
                {
                    if(_shape == " + 1399210572 + @")
                    {
                        height = _height;
                        underlyingHeight = _underlyingHeight;
                        useStroke = useInnerGlow = useOuterGlow = useInnerShadow = false;
                        useBevel = true;

                        bevel_curve = 'h_SmInBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness;
                        contour_curve = 'h_SmInBv_Cn';
                        contour_range = 100;
                    }
                    else if(_shape == " + 1399614836 + @")
                    {
                        height = _height;
                        underlyingHeight = _underlyingHeight;
                        useStroke = useInnerGlow = useOuterGlow = useInnerShadow = false;
                        useBevel = true;

                        bevel_curve = 'h_CsInBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness + 4;
                        contour_curve = 'h_CsInBv_Cn';
                        contour_range = 80;
                    }
                    else if(_shape == " + 1349665356 + @")
                    {
                        height = _underlyingHeight;
                        underlyingHeight = _height;
                        useStroke = useBevel = useOuterGlow = useInnerShadow = false;
                        useInnerGlow = true;

                        innerGlow_curve = _curveContour;
                        innerGlow_size = _size;
                        innerGlow_glowType = 'preciseMatte';
                        innerGlow_range = _fallOff;
                        innerGlow_direction = 'centerGlow';
                    }
                }
                else if(_bevel == " + 1333031490 + @" || _bevel == " + 1333097542 + @")
                {
                    if(_shape == " + 1399210572 + @")
                    {
                        height = underlyingHeight = _height;
                        useStroke = useInnerGlow = useInnerShadow = false;
                        useOuterGlow = useBevel = true;

                        outerGlow_curve = 'Linear';
                        outerGlow_size = _size;
                        outerGlow_glowType = 'softMatte';
                        outerGlow_range = 50;

                        bevel_curve = 'h_SmOtBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness;
                        contour_curve = 'h_SmOtBv_Cn';
                        contour_range = 100;
                    }
                    else if(_shape == " + 1399614836 + @")
                    {
                        height = underlyingHeight = _height;
                        useStroke = useInnerGlow = useInnerShadow = false;
                        useOuterGlow = useBevel = true;

                        outerGlow_curve = 'Half Round';
                        outerGlow_size = 0;
                        outerGlow_glowType = 'softMatte';
                        outerGlow_range = 50;

                        bevel_curve = 'h_CsOtBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness;
                        contour_curve = 'h_CsOtBv_Cn';
                        contour_range = 100;
                    }
                    else if(_shape == " + 1349665356 + @")
                    {
                        height = underlyingHeight = _height;
                        useStroke = useInnerGlow = useBevel = useInnerShadow = false;
                        useOuterGlow = true;

                        outerGlow_curve = _curveContour;
                        outerGlow_size = _size;
                        outerGlow_glowType = 'preciseMatte';
                        outerGlow_range = _fallOff;
                    }
                }
                else if(_bevel == " + 1164796531 + @" || _bevel == " + 1131704902 + @")
                {
                    _bevel = " + 1231974978 + @";
                    _size /= 2;
                    underlyingHeight = _underlyingHeight + (_height - _underlyingHeight)/2;

                    if(_shape == " + 1399210572 + @")
                    {
                        height = _height;
                        useStroke = false;
                        useBevel = useInnerShadow = useInnerGlow = useOuterGlow = true;

                        outerGlow_curve = 'h_SmEmBv_OtGl';
                        outerGlow_size = _size;
                        outerGlow_glowType = 'softMatte';
                        outerGlow_range = 50;

                        innerGlow_curve = 'h_SmEmBv_InGl';
                        innerGlow_size = _size;
                        innerGlow_glowType = 'softMatte';
                        innerGlow_range = 50;
                        innerGlow_direction = 'edgeGlow';

                        bevel_curve = 'h_SmEmBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness;
                        _shape = stringIDToTypeID('softMatte');
                        _bevel = stringIDToTypeID('outerBevel');
                        _useContour = false;
                    }
                    else if(_shape == " + 1399614836 + @")
                    {
                        height = _height;
                        useStroke = useInnerGlow = useInnerShadow = false;
                        useBevel = useOuterGlow = true;

                        bevel_curve = 'h_CsInBv_Bv';
                        bevel_size = _size;
                        bevel_softness = _softness + 4;
                        contour_curve = 'h_CsInBv_Cn';
                        contour_range = 80;

                        outerGlow_curve = 'h_CsEmBv_OtGl';
                        outerGlow_size = _size;
                        outerGlow_glowType = 'softMatte';
                        outerGlow_range = 50;
                    }
                    else if(_shape == " + 1349665356 + @")
                    {
                        height = _height;
                        useStroke = useBevel = useInnerShadow = false;
                        useInnerGlow = useOuterGlow = true;

                        outerGlow_curve = innerGlow_curve = 'Linear';
                        outerGlow_size = innerGlow_size = _size;
                        outerGlow_glowType = innerGlow_glowType = 'preciseMatte';
                        outerGlow_range = innerGlow_range = 50;
                        innerGlow_direction = 'edgeGlow';
                    }
                }
                
                var m_Dsc1 = new ActionDescriptor();
                var m_Ref1 = new ActionReference();
                m_Ref1.putName(stringIDToTypeID('layer'), _name);
                m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                var m_Dsc2 = new ActionDescriptor();
                m_Dsc2.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), _opacity);
                m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                
                var m_Dsc3 = new ActionDescriptor();
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalLightingAngle'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalAltitude'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), 100);
                
                if(useBevel)
                {
                    var m_Dsc4 = new ActionDescriptor();
                    m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                    m_Dsc4.putEnumerated(stringIDToTypeID('highlightMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('overlay'));
                    var m_Dsc5 = new ActionDescriptor();
                    m_Dsc5.putDouble(stringIDToTypeID('red'), underlyingHeight);
                    m_Dsc5.putDouble(stringIDToTypeID('green'), underlyingHeight);
                    m_Dsc5.putDouble(stringIDToTypeID('blue'), underlyingHeight);
                    m_Dsc4.putObject(stringIDToTypeID('highlightColor'), stringIDToTypeID('RGBColor'), m_Dsc5);
                    m_Dsc4.putUnitDouble(charIDToTypeID('hglO'), charIDToTypeID('#Prc'), 100);
                    m_Dsc4.putEnumerated(stringIDToTypeID('shadowMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    var m_Dsc6 = new ActionDescriptor();
                    m_Dsc6.putDouble(stringIDToTypeID('red'), underlyingHeight);
                    m_Dsc6.putDouble(stringIDToTypeID('green'), underlyingHeight);
                    m_Dsc6.putDouble(stringIDToTypeID('blue'), underlyingHeight);
                    m_Dsc4.putObject(stringIDToTypeID('shadowColor'), stringIDToTypeID('RGBColor'), m_Dsc6);
                    m_Dsc4.putUnitDouble(charIDToTypeID('sdwO'), charIDToTypeID('#Prc'), 100);
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelTechnique'), stringIDToTypeID('bevelTechnique'), _shape);

                    if (_bevel == " + 1231975238 + @" || _bevel == " + 1333097542 + @" || _bevel == " + 1131704902 + @")
                    {
                        m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), stringIDToTypeID('strokeEmboss'));
                    }
                    else
                    {
                        m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), _bevel);
                    }

                    m_Dsc4.putBoolean(charIDToTypeID('uglg'), false);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), 90);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAltitude'), stringIDToTypeID('angleUnit'), 90);
                    m_Dsc4.putUnitDouble(charIDToTypeID('srgR'), charIDToTypeID('#Prc'), 1000);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), _size);
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelDirection'), stringIDToTypeID('bevelEmbossStampStyle'), _slant);
                    var m_Dsc7 = new ActionDescriptor();
                    m_Dsc7.putString(stringIDToTypeID('name'), bevel_curve);
                    m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc7);
                    m_Dsc4.putBoolean(stringIDToTypeID('antialiasGloss'), _antiAliasGloss);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('softness'), stringIDToTypeID('pixelsUnit'), bevel_softness);
                    
                    if(_useContour)
                    {
                        m_Dsc4.putBoolean(stringIDToTypeID('useShape'), _useContour);
                        var m_Dsc8 = new ActionDescriptor();

                        /*if (_curveContour == 'Custom')
                        {
                            m_Dsc8.putString(charIDToTypeID('Nm  '), 'Linear');
                        }
                        else
                        {
                            m_Dsc8.putString(charIDToTypeID('Nm  '), _curveContour);
                        }*/

                        m_Dsc8.putString(charIDToTypeID('Nm  '), contour_curve);

                        m_Dsc4.putObject(stringIDToTypeID('mappingShape'), stringIDToTypeID('shapeCurveType'), m_Dsc8);

                        m_Dsc4.putBoolean(charIDToTypeID('AntA'), _antiAlias);
                        m_Dsc4.putUnitDouble(stringIDToTypeID('inputRange'), stringIDToTypeID('percentUnit'), contour_range);
                    }

                    m_Dsc4.putBoolean(stringIDToTypeID('useTexture'), _useBump);
                    m_Dsc3.putObject(stringIDToTypeID('bevelEmboss'), stringIDToTypeID('bevelEmboss'), m_Dsc4);
                }

                var m_Dsc9 = new ActionDescriptor();
                m_Dsc9.putBoolean(charIDToTypeID('enab'), true);
                m_Dsc9.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                m_Dsc9.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), _planeFill);
                var m_Dsc10 = new ActionDescriptor();
                m_Dsc10.putDouble(stringIDToTypeID('red'), height);
                m_Dsc10.putDouble(charIDToTypeID('Grn '), height);
                m_Dsc10.putDouble(stringIDToTypeID('blue'), height);
                m_Dsc9.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc10);
                m_Dsc3.putObject(stringIDToTypeID('solidFill'), stringIDToTypeID('solidFill'), m_Dsc9);

                if(useStroke)
                {
                    var m_Dsc15 = new ActionDescriptor();
                    m_Dsc15.putBoolean(charIDToTypeID('enab'), true);
                    m_Dsc15.putEnumerated(stringIDToTypeID('style'), stringIDToTypeID('frameStyle'), _bevel);
                    m_Dsc15.putEnumerated(stringIDToTypeID('paintType'), stringIDToTypeID('frameFill'), stringIDToTypeID('solidColor'));
                    m_Dsc15.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc15.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), 0);
                    m_Dsc15.putUnitDouble(charIDToTypeID('Sz  '), charIDToTypeID('#Pxl'), _size + 10);
                    var m_Dsc16 = new ActionDescriptor();
                    m_Dsc16.putDouble(charIDToTypeID('Rd  '), height);
                    m_Dsc16.putDouble(charIDToTypeID('Grn '), height);
                    m_Dsc16.putDouble(charIDToTypeID('Bl  '), height);
                    m_Dsc15.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc16);
                    m_Dsc3.putObject(stringIDToTypeID('frameFX'), stringIDToTypeID('frameFX'), m_Dsc15);
                }

                if(useInnerGlow)
                {
                    var dsc17 = new ActionDescriptor();
                    dsc17.putBoolean( stringIDToTypeID( 'enabled' ), true );
                    dsc17.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( 'normal' ) );
                    var dsc18 = new ActionDescriptor();
                    dsc18.putDouble( stringIDToTypeID( 'red' ), underlyingHeight );
                    dsc18.putDouble( charIDToTypeID( 'Grn ' ), underlyingHeight );
                    dsc18.putDouble( charIDToTypeID( 'Bl  ' ), underlyingHeight );
                    dsc17.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc18 );
                    dsc17.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), 100 );
                    dsc17.putEnumerated( stringIDToTypeID( 'glowTechnique' ), stringIDToTypeID( 'matteTechnique' ), stringIDToTypeID( innerGlow_glowType ) );
                    dsc17.putUnitDouble( stringIDToTypeID( 'chokeMatte' ), stringIDToTypeID( 'pixelsUnit' ), 0 );
                    dsc17.putUnitDouble( stringIDToTypeID( 'blur' ), stringIDToTypeID( 'pixelsUnit' ), innerGlow_size );
                    dsc17.putUnitDouble( charIDToTypeID( 'ShdN' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc17.putUnitDouble( charIDToTypeID( 'Nose' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc17.putBoolean( stringIDToTypeID( 'antiAlias' ), _antiAlias );
                    dsc17.putEnumerated( stringIDToTypeID( 'innerGlowSource' ), stringIDToTypeID( 'innerGlowSourceType' ), stringIDToTypeID( innerGlow_direction ) );
                    var dsc19 = new ActionDescriptor();
                    dsc19.putString( stringIDToTypeID( 'name' ), innerGlow_curve );
                    dsc17.putObject( stringIDToTypeID( 'transferSpec' ), stringIDToTypeID( 'shapeCurveType' ), dsc19 );
                    dsc17.putUnitDouble( stringIDToTypeID( 'inputRange' ), stringIDToTypeID( 'percentUnit' ), innerGlow_range );
                    m_Dsc3.putObject( stringIDToTypeID( 'innerGlow' ), stringIDToTypeID( 'innerGlow' ), dsc17 );
                }

                if(useOuterGlow)
                {
                    var dsc20 = new ActionDescriptor();
                    dsc20.putBoolean( stringIDToTypeID( 'enabled' ), true );
                    dsc20.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( 'normal' ) );
                    var dsc21 = new ActionDescriptor();
                    dsc21.putDouble( stringIDToTypeID( 'red' ), underlyingHeight );
                    dsc21.putDouble( charIDToTypeID( 'Grn ' ), underlyingHeight );
                    dsc21.putDouble( charIDToTypeID( 'Bl  ' ), underlyingHeight );
                    dsc20.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc21 );
                    dsc20.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), 100 );
                    dsc20.putEnumerated( stringIDToTypeID( 'glowTechnique' ), stringIDToTypeID( 'matteTechnique' ), stringIDToTypeID( outerGlow_glowType ) );
                    dsc20.putUnitDouble( stringIDToTypeID( 'chokeMatte' ), stringIDToTypeID( 'pixelsUnit' ), 0 );
                    dsc20.putUnitDouble( stringIDToTypeID( 'blur' ), stringIDToTypeID( 'pixelsUnit' ), outerGlow_size );
                    dsc20.putUnitDouble( charIDToTypeID( 'Nose' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc20.putUnitDouble( charIDToTypeID( 'ShdN' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc20.putBoolean( stringIDToTypeID( 'antiAlias' ), _antiAlias );
                    var dsc22 = new ActionDescriptor();
                    dsc22.putString( stringIDToTypeID( 'name' ), outerGlow_curve );
                    dsc20.putObject( stringIDToTypeID( 'transferSpec' ), stringIDToTypeID( 'shapeCurveType' ), dsc22 );
                    dsc20.putUnitDouble( stringIDToTypeID( 'inputRange' ), stringIDToTypeID( 'percentUnit' ), outerGlow_range );
                    m_Dsc3.putObject( stringIDToTypeID( 'outerGlow' ), stringIDToTypeID( 'outerGlow' ), dsc20 );
                }

                if(useInnerShadow)
                {
                    var dsc23 = new ActionDescriptor();
                    dsc23.putBoolean( stringIDToTypeID( 'enabled' ), true );
                    dsc23.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( 'normal' ) );
                    var dsc24 = new ActionDescriptor();
                    dsc24.putDouble( stringIDToTypeID( 'red' ), _underlyingHeight );
                    dsc24.putDouble( charIDToTypeID( 'Grn ' ), _underlyingHeight );
                    dsc24.putDouble( charIDToTypeID( 'Bl  ' ), _underlyingHeight );
                    dsc23.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc24 );
                    dsc23.putUnitDouble( charIDToTypeID( 'Opct' ), charIDToTypeID( '#Prc' ), 100 );
                    dsc23.putBoolean( charIDToTypeID( 'uglg' ), true );
                    dsc23.putUnitDouble( stringIDToTypeID( 'localLightingAngle' ), stringIDToTypeID( 'angleUnit' ), 90 );
                    dsc23.putUnitDouble( charIDToTypeID( 'Dstn' ), charIDToTypeID( '#Pxl' ), 0 );
                    dsc23.putUnitDouble( charIDToTypeID( 'Ckmt' ), charIDToTypeID( '#Pxl' ), 0 );
                    dsc23.putUnitDouble( stringIDToTypeID( 'blur' ), stringIDToTypeID( 'pixelsUnit' ), _size );
                    dsc23.putUnitDouble( charIDToTypeID( 'Nose' ), charIDToTypeID( '#Prc' ), 0 );
                    dsc23.putBoolean( stringIDToTypeID( 'antiAlias' ), _antiAlias );
                    var dsc25 = new ActionDescriptor();
                    dsc25.putString( stringIDToTypeID( 'name' ), 'h_SmEmBv_Cn' );
                    dsc23.putObject( stringIDToTypeID( 'transferSpec' ), stringIDToTypeID( 'shapeCurveType' ), dsc25 );
                    m_Dsc3.putObject( stringIDToTypeID( 'innerShadow' ), stringIDToTypeID( 'innerShadow' ), dsc23 );
                }

                m_Dsc2.putObject(stringIDToTypeID('layerEffects'), stringIDToTypeID('layerEffects'), m_Dsc3);
                m_Dsc1.putObject(stringIDToTypeID('to'), stringIDToTypeID('layer'), m_Dsc2);

                try
                {
                    executeAction(stringIDToTypeID('set'), m_Dsc1, DialogModes.NO);
                    return true;
                }
                catch (e)
                {
                    alert(e.toString());
                    return false;
                }
            }

            function SelectLayer(name, add) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putName( stringIDToTypeID( 'layer' ), name );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            if(add) dsc1.putEnumerated( stringIDToTypeID( 'selectionModifier' ), stringIDToTypeID( 'selectionModifierType' ), stringIDToTypeID( 'addToSelection' ) );
	            dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );
	
	            try {
		            executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function GetStackPropertyArray()
            {
                var indexReference = new ActionReference();
                indexReference.putName(stringIDToTypeID('layer'), 'NORMAL'); // putEnumerated(stringIDToTypeID('layer'), stringIDToTypeID('ordinal'), stringIDToTypeID('targetEnum'));
            
                var index = executeActionGet(indexReference).getInteger(charIDToTypeID('ItmI'));
                var property = stringIDToTypeID('layerSection');

                if (DocumentHasBackground()) index--;

                var layerReference = new ActionReference();
                layerReference.putIndex(charIDToTypeID('Lyr '), index);
                var layerDescriptor = executeActionGet(layerReference);
                var activeLayerType = typeIDToStringID(layerDescriptor.getEnumerationValue(property));

                if (activeLayerType == 'layerSectionStart')
                {
                    var searchLevel = 0;

                    var innerLayerReference;
                    var innerLayerDescriptor;

                    var layerType;
                    var opacity;
                    var bVisible;
                    var blendMode;

                    var layerDescriptorList = [];
                    var descCount = 0;

                    var elementNameList = [];
                    var elementPropertyList = [];
                    var layerSetPropertyList = [];
                    var elementBoundsList = [];

                    //var addToSelection = false;

                    var hasReachedEnd = false;
                    while (hasReachedEnd == false)
                    {
                        index--;

                        innerLayerReference = new ActionReference();
                        innerLayerReference.putIndex(charIDToTypeID('Lyr '), index);
                        innerLayerDescriptor = executeActionGet(innerLayerReference);

                        layerDescriptorList.push(innerLayerDescriptor);
                        descCount++;

                        layerType = typeIDToStringID(innerLayerDescriptor.getEnumerationValue(property));

                        if (layerType == 'layerSectionStart')
                        {
                            searchLevel++;
                        }
                        else if (layerType == 'layerSectionEnd')
                        {
                            var rootLayerName = layerDescriptorList[descCount - 2].getString(charIDToTypeID('Nm  '));
                            var lastNormalElementName = layerDescriptorList[descCount - 3].getString(charIDToTypeID('Nm  '));

                            if (rootLayerName.replace('editMode=[Zip];', '') != rootLayerName)
                            {
                                opacity = (layerDescriptorList[descCount - 4].getDouble(stringIDToTypeID('opacity')) / 255) * 100;
                                bVisible = layerDescriptorList[descCount - 4].getBoolean(stringIDToTypeID('visible'));

                                if (opacity != 0 && bVisible == true)
                                {
                                    blendMode = layerDescriptorList[descCount - 4].getEnumerationValue(charIDToTypeID('Md  '));
                                
                                    elementNameList.push(rootLayerName);
                                    elementPropertyList.push(GetNormalProperties(lastNormalElementName));
                                    layerSetPropertyList.push([opacity, blendMode]);
                                    elementBoundsList.push(GetBoundsByName(rootLayerName));

                                    //SelectLayer(rootLayerName, addToSelection);
                                    //addToSelection = true;

                                    //if (HasLayerMask(layerDescriptorList[descCount - 4])) DuplicateMaskToDocument(documentName, rootLayerName);
                                }
                            }
                            else
                            {
                                if (lastNormalElementName[0] == '4')
                                {
                                    var layerSetLength = (rootLayerName.replace('editMode=[Sculpt];', '') != rootLayerName) ? 4 : 8;
                                        
                                    opacity = (layerDescriptorList[descCount - layerSetLength].getDouble(stringIDToTypeID('opacity')) / 255) * 100;
                                    bVisible = layerDescriptorList[descCount - layerSetLength].getBoolean(stringIDToTypeID('visible'));

                                    if (opacity != 0 && bVisible == true)
                                    {
                                        blendMode = layerDescriptorList[descCount - layerSetLength].getEnumerationValue(charIDToTypeID('Md  '));
                                    
                                        elementNameList.push(lastNormalElementName);
                                        elementPropertyList.push(GetNormalProperties(lastNormalElementName));
                                        layerSetPropertyList.push([opacity, blendMode]);
                                        elementBoundsList.push(GetBoundsByName(lastNormalElementName));

                                        //SelectLayer(lastNormalElementName, addToSelection);
                                        //addToSelection = true;

                                        //if (HasLayerMask(layerDescriptorList[descCount - layerSetLength])) DuplicateMaskToDocument(documentName, lastNormalElementName);
                                    }
                                }
                            }

                            if (searchLevel == 0) hasReachedEnd = true;

                            searchLevel--;
                        }
                    }
                }

                var propertyArray = [elementNameList.reverse(), elementPropertyList.reverse(), layerSetPropertyList.reverse(), elementBoundsList.reverse()];

                return propertyArray;
            }

            //shape, bevel, depth, contrast, size, slant, curve, antiAliasGloss, softness, useContour, curve, antiAlias, fallOff, useBump, planeFill
            function GetNormalProperties(_fromLayerName)
            {
	            var propertyArray = [];
	
	            var layerReference = new ActionReference();
	            layerReference.putName(stringIDToTypeID('layer'), _fromLayerName);

	            var layerEffects = executeActionGet(layerReference).getObjectValue(stringIDToTypeID('layerEffects'));
	            var bevelEmboss = layerEffects.getObjectValue(stringIDToTypeID('bevelEmboss'));
	            var glossCurve = bevelEmboss.getObjectValue(stringIDToTypeID('transferSpec'));
	            var contour = bevelEmboss.getObjectValue(stringIDToTypeID('mappingShape'));
	            var solidFill = layerEffects.getObjectValue(stringIDToTypeID('solidFill'));
                var highlightColor = bevelEmboss.getObjectValue(stringIDToTypeID('highlightColor'));

	            propertyArray.push(bevelEmboss.getEnumerationValue(stringIDToTypeID('bevelTechnique')));

	            var bevelStyle = bevelEmboss.getEnumerationValue(stringIDToTypeID('bevelStyle'));
	            if (bevelStyle.toString().length <= 4)
	            {
                    var stroke = layerEffects.getObjectValue(stringIDToTypeID('frameFX'));
		            propertyArray.push(stroke.getEnumerationValue(stringIDToTypeID('style')));
	            }
	            else
	            {
		            propertyArray.push(bevelStyle);
	            }

	            propertyArray.push(bevelEmboss.getUnitDoubleValue(charIDToTypeID('srgR')));
	            propertyArray.push(bevelEmboss.getUnitDoubleValue(charIDToTypeID('hglO')));
	            propertyArray.push(bevelEmboss.getDouble(stringIDToTypeID('blur')));
	            propertyArray.push(bevelEmboss.getEnumerationValue(stringIDToTypeID('bevelDirection')));
	            propertyArray.push(ConvertToSafeCurve(glossCurve.getString(stringIDToTypeID('name'))));
	            propertyArray.push(bevelEmboss.getBoolean(stringIDToTypeID('antialiasGloss')));
	            propertyArray.push(bevelEmboss.getUnitDoubleValue(stringIDToTypeID('softness')));
	            propertyArray.push(bevelEmboss.getBoolean(stringIDToTypeID('useShape')));

	            var curve;
	
	            try
	            {
		            curve = ConvertToSafeCurve(contour.getString(stringIDToTypeID('name')));
	            }
	            catch (e)
	            {
		            try
		            {
			            crv = contour.getList(stringIDToTypeID('curve'));
		            }
		            catch (e) { }

		            curve = 'Custom';
	            }
	
	            propertyArray.push(curve);
	            propertyArray.push(bevelEmboss.getBoolean(charIDToTypeID('AntA')));
	            propertyArray.push(bevelEmboss.getUnitDoubleValue(stringIDToTypeID('inputRange')));
	            propertyArray.push(bevelEmboss.getBoolean(stringIDToTypeID('useTexture')));
	            propertyArray.push(solidFill.getUnitDoubleValue(charIDToTypeID('Opct')));
	            propertyArray.push(highlightColor.getUnitDoubleValue(stringIDToTypeID('blue')) / (255/10));
	
	            return propertyArray;
            }

            var m_DocumentWidth = activeDocument.width;
            var m_DocumentHeight = activeDocument.height;

            function ClipBoundsToDocumentSize(bounds)
            {
                if(bounds[0] < 0) bounds[0] = 0;
                if(bounds[1] < 0) bounds[1] = 0;
                if(bounds[2] > m_DocumentWidth) bounds[2] = m_DocumentWidth;
                if(bounds[3] > m_DocumentHeight) bounds[3] = m_DocumentHeight;

                return bounds;
            }

            function BoundsAreEncased(bounds1, bounds2) {
	            return (bounds1[0] >= bounds2[0] && bounds1[1] >= bounds2[1] && bounds1[2] <= bounds2[2] && bounds1[3] <= bounds2[3]);
            }

            function CalculateHeight(_size, _depth, _contrast, _slant, _zFactor)
            {
                var height = _size;
                
                if(_depth <= 200) height *= _depth/200;
                height *= contrast/100;
                if(_slant == 1333097504) height *= -1;

                return height * _zFactor;
            }

            function AddAutoLevel() {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            var dsc2 = new ActionDescriptor();
	            var dsc3 = new ActionDescriptor();
	            var lst1 = new ActionList();
	            var dsc4 = new ActionDescriptor();
	            var ref2 = new ActionReference();
	            ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'composite' ) );
	            dsc4.putReference( stringIDToTypeID( 'channel' ), ref2 );
	            dsc4.putBoolean( stringIDToTypeID( 'auto' ), true );
	            lst1.putObject( stringIDToTypeID( 'levelsAdjustment' ), dsc4 );
	            dsc3.putList( stringIDToTypeID( 'adjustment' ), lst1 );
	            dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'levels' ), dsc3 );
	            dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), dsc2 );
	
	            try {
		            executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            function BlendColorBurn(base, blend)
            {
                return ((blend == 0.0) ? blend : max((1.0 - ((1.0 - base) / blend)), 0.0));
            }

            function BlendColorDodge(base, blend)
            {
                return ((blend == 1.0) ? blend : min(base / (1.0 - blend), 1.0));
            }

            // Pre-process height ------------------------------------

            var stackPropertyArray = GetStackPropertyArray();
            var elementNameArray = stackPropertyArray[0];
            var elementPropertiesArray = stackPropertyArray[1];
            var layerSetPropertiesArray = stackPropertyArray[2];
            var elementBoundsArray = stackPropertyArray[3];

            var blendCorrectedHeightArray = [];
            var heightArray = [];
            var underlyingHeightArray = [];
            
            var min = 128; 
            var max = 128;
            
            for(var i = 0; i < elementNameArray.length; i++)
            {
                var underlyingHeight = 128;

                if(i > 0)
                {
                    for(var j = 0; j < i; j++)
                    {
                        if( BoundsAreEncased(ClipBoundsToDocumentSize(elementBoundsArray[i]), ClipBoundsToDocumentSize(elementBoundsArray[j])) )
                        {
                            underlyingHeight = blendCorrectedHeightArray[j];
                        }
                    }
                }

                var opacity = layerSetPropertiesArray[i][0];
                var blendMode = typeIDToStringID(layerSetPropertiesArray[i][1]);
                var depth = elementPropertiesArray[i][2];
                var contrast = elementPropertiesArray[i][3];
                var size = elementPropertiesArray[i][4];
                var slant = elementPropertiesArray[i][5];
                var planeFill = elementPropertiesArray[i][14];
                var zFactor = elementPropertiesArray[i][15];

                var height;
                var relativeHeight = CalculateHeight(size, depth, contrast, slant, zFactor);

                if(blendMode == 'linearLight' || blendMode == 'vividLight' ) relativeHeight *= 2;
                else if(blendMode == 'softLight') relativeHeight /= 2;

                var blendCorrectedHeight = relativeHeight*(opacity/100)*(planeFill/100);

                /*if(blendMode == 'normal')
                {
                    blendCorrectedHeight += underlyingHeight;
                }
                else
                {   
                    var base = underlyingHeight/255;
                    var blend = blendCorrectedHeight/255;
                    
                    if(blendMode == 'overlay')
                        blendCorrectedHeight = 255 * (base < 0.5 ? (2.0 * base * blend) : (1.0 - 2.0 * (1.0 - base) * (1.0 - blend)));
                    else if(blendMode == 'softLight')
                        blendCorrectedHeight = 255 * ((blend < 0.5) ? (2.0 * base * blend + base * base * (1.0 - 2.0 * blend)) : (Math.sqrt(base) * (2.0 * blend - 1.0) + 2.0 * base * (1.0 - blend)));
                    else if(blendMode == 'hardLight')
                        blendCorrectedHeight = 255 * (base < 0.5 ? (2.0 * base * blend) : (1.0 - 2.0 * (1.0 - base) * (1.0 - blend))); // inaccurate
                    else if(blendMode == 'vividLight')
                        blendCorrectedHeight = 255 * ((blend < 0.5) ? BlendColorBurn(base, (2.0 * blend)) : BlendColorDodge(base, (2.0 * (blend - 0.5))));
                    else if(blendMode == 'linearLight')
                        blendCorrectedHeight = 255 * (blend < 0.5 ? Math.max(base + (2.0 * blend) - 1.0, 0.0) : Math.min(base + (2.0 * (blend - 0.5)), 1.0));
                    
                    underlyingHeight = 128;
                }*/

                blendCorrectedHeight += underlyingHeight;
                height = underlyingHeight + relativeHeight;

                if(height < min) min = height;
                else if(height > max) max = height;

                blendCorrectedHeightArray.push(blendCorrectedHeight);
                heightArray.push(height);
                underlyingHeightArray.push(underlyingHeight);
            }

            var range = max - min;
            var midpoint = (range / 2) + min;
            var offset = 128 - midpoint;
            min += offset;
            max += offset;

            // ------------------------------------------------

            var normalDocument = activeDocument;
            var fileInfoUID = normalDocument.info.instructions;
            var activeLayer = normalDocument.activeLayer;

            var heightMapDocumentName = 'Height map ';
            var heightNameExtension = 0;
            
            for(var i = 0; i < documents.length; i++)
            {
                var docName = documents[i].name;
                if(docName.replace(heightMapDocumentName, '') != docName)
                    heightNameExtension = docName.substring(docName.lastIndexOf(' '));
            }

            heightMapDocumentName += heightNameExtension*1 + 1;

            var base = underlyingHeightArray[0] + offset;
            if(base < 128)
            {
                base = 127 + 128/((max - 128)/(base - 128));
            }
            else if(base > 128)
            {
                base = 128 - 128/((128 - min)/(128 - base));
            }
            else
                base = 128;

            SetBackground(base, base, base);
            NewDocument(heightMapDocumentName, normalDocument.width, normalDocument.height, 'backgroundColor', 8);
            var heightDocument = activeDocument;
            heightDocument.info.instructions = fileInfoUID;
            activeDocument = normalDocument;

            MultiSelectLayersByName(elementNameArray);
            DuplicateToDocument(heightMapDocumentName);
            normalDocument.activeLayer = activeLayer; // can be optimized
            activeDocument = heightDocument;

            var scaledHeight;
            var scaledUnderlyingHeight;

            for(var i = 0; i < elementNameArray.length; i++)
            {
                var opacity = layerSetPropertiesArray[i][0];
                var blendMode = typeIDToStringID(layerSetPropertiesArray[i][1]);
                var shape = elementPropertiesArray[i][0];
                var bevel = elementPropertiesArray[i][1];
                var depth = elementPropertiesArray[i][2];
                var contrast = elementPropertiesArray[i][3];
                var size = elementPropertiesArray[i][4];
                var slant = elementPropertiesArray[i][5];
                var curveBevel = elementPropertiesArray[i][6];
                var antiAliasGloss = elementPropertiesArray[i][7];
                var softness = elementPropertiesArray[i][8];
                var useContour = elementPropertiesArray[i][9];
                var curveContour = elementPropertiesArray[i][10];
                var antiAlias = elementPropertiesArray[i][11];
                var fallOff = elementPropertiesArray[i][12];
                var useBump = elementPropertiesArray[i][13];
                var planeFill = elementPropertiesArray[i][14];

                heightArray[i] += offset;
                underlyingHeightArray[i] += offset;

                if(heightArray[i] < 128)
                {
                    scaledHeight = 127 + 128/((max - 128)/(heightArray[i] - 128));
                }
                else if(heightArray[i] > 128)
                {
                    scaledHeight = 128 - 128/((128 - min)/(128 - heightArray[i]));
                }
                else
                    scaledHeight = 128;

                if(underlyingHeightArray[i] < 128)
                {
                    scaledUnderlyingHeight = 127 + 128/((max - 128)/(underlyingHeightArray[i] - 128));
                }
                else if(underlyingHeightArray[i] > 128)
                {
                    scaledUnderlyingHeight = 128 - 128/((128 - min)/(128 - underlyingHeightArray[i]));
                }
                else
                    scaledUnderlyingHeight = 128;

                if(blendMode != 'normal')
                {
                    if(slant == 1333097504)
                    {
                        //scaledHeight += 128;
                        scaledUnderlyingHeight = 255;
                        GroupSelected(elementNameArray[i], 'linearBurn');
                    }
                    else
                    {
                        scaledHeight -= 128 * (scaledUnderlyingHeight/128);
                        scaledUnderlyingHeight = 0;
                        GroupSelected(elementNameArray[i], 'linearDodge');
                    }
                }

                SetHeightFX(elementNameArray[i], scaledHeight, scaledUnderlyingHeight, opacity, shape, bevel, depth, contrast, size, slant, curveBevel, antiAliasGloss, softness, useContour, curveContour, antiAlias, fallOff, useBump, planeFill);
            }
            ";

            // The script run here computes each element's relative height as size × depth/200
            // (only when depth ≤ 200) × contrast/100 × the sixteenth property, negated for one
            // slant value. That height is doubled for linearLight or vividLight and halved for
            // softLight. It is added to the opacity- and fill-weighted height of the latest
            // earlier element whose clipped bounds enclose it, or to 128 if none does. The range
            // is shifted so its midpoint sits at 128, after which max−128 equals 128−min. Each
            // height is then scaled away from 128: with min 78 and max 178, 153 becomes 192 and
            // 103 becomes 63.
            UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", extraCode, true, true, true, "Generating Height...", 30);
        }
    }
}
