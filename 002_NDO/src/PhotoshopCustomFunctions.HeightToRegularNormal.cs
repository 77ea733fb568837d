/*
 * Builds two Photoshop ExtendScript programs as C# string literals and sends each to
 * CommonFunctions.RunInvisibleJSXInstruction, which runs it against Photoshop's active document.
 * HeightToRegularNormal treats the active layer as a height map and rewrites it in place: its red
 * and green channels hold embossed slopes in two directions, and its blue channel is derived from
 * those two. The layer is then renamed 'Normal'. DiffuseToSpecular expects layers named DIFFUSE,
 * AO Depth and Volume, renames DIFFUSE to SPECULAR, restyles the other two and adds two
 * brightness/contrast adjustment layers. The two methods share no C# state, and Regex is used only
 * to flatten the first script onto one line.
 */
using System.Text.RegularExpressions;
using UILibrary;

namespace NDO{
    public partial class PhotoshopCustomFunctions {
        /// <summary>
        /// Works on whatever layer is active. The height layer reference is captured before any
        /// filter runs and is reused by name as the Apply Image source, so the blue channel is
        /// computed from the already-embossed red and green channels of that same layer. A
        /// grayscale document is switched to RGB first because the script selects the 'Rd  ', 'Grn
        /// ' and 'Bl  ' channels, which grayscale lacks. selectChannel, emboss and applyImage catch
        /// and ignore their own failures, so a failed step leaves its channel as it was and the
        /// script carries on.
        /// </summary>
        public static void HeightToRegularNormal() {
            // Red is embossed at angle 180 and green at -90, both with height 3 and amount 500.
            // Three passes of Brightness/Contrast at contrast 100 follow, then two Surface Blurs:
            // radius 4 with threshold 32, then radius 1 with threshold 16. Blue starts as a copy
            // of red and is multiplied in turn by inverted red, green and inverted green.
            // applyImage's channelIndex indexes ['Rd  ','Grn ','Bl  ','RGB '], so 0 is red and 1
            // is green. pumpZ's Levels maps blue input 0–16 to output 128–255, so 8 becomes about
            // 128 + 8/16 × 127 ≈ 192, and 16 or more becomes 255. If revealAll succeeds,
            // canvasSize sets the canvas back to the width and height recorded before it.
            string jsxScript = @"
heightToNormal();

function heightToNormal()
{
	var contrastLevel = 3;
	var aD = activeDocument;
    (aD.artLayers.add()).remove();
    if(aD.mode == DocumentMode.GRAYSCALE) aD.changeMode(ChangeMode.RGB);
	var height = aD.activeLayer;
	selectChannel('Rd  ');
	emboss(180, contrastLevel, 500);
	selectChannel('Grn ');
	emboss(-90, contrastLevel, 500);

    selectChannel('RGB ');
	pumpXY();
	surfaceBlur(4, 32);
    surfaceBlur(1, 16);

    var docHeight = aD.height;
    var docWidth = aD.width;
    var isResized = false;

	try {
		executeAction( stringIDToTypeID( 'revealAll' ), new ActionDescriptor(), DialogModes.NO );
		isResized = true;
	} catch(e) {}
	
	selectChannel('Bl  ');
	applyImage(height.name, 0, 'normal', false);	
	applyImage(height.name, 0, 'multiply', true);
	applyImage(height.name, 1, 'multiply', false);
	applyImage(height.name, 1, 'multiply', true);
	pumpZ();
	
	selectChannel('RGB ');
	height.name = 'Normal';

    if(isResized) canvasSize(false, docWidth, docHeight, 'contrast', 'contrast', 'gray');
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

function surfaceBlur(radius, threshold) {
	var m_Dsc1 = new ActionDescriptor();
	m_Dsc1.putUnitDouble( stringIDToTypeID( 'radius' ), stringIDToTypeID( 'pixelsUnit' ), radius );
	m_Dsc1.putInteger( stringIDToTypeID( 'threshold' ), threshold );
	
	try {
		executeAction( stringIDToTypeID( 'surfaceBlur' ), m_Dsc1, DialogModes.NO );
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
    executeAction( id14, desc6, DialogModes.NO );
}

function pumpXY()
{
	var id23 = charIDToTypeID( 'BrgC' );
	var desc4 = new ActionDescriptor();
	var id24 = charIDToTypeID( 'Brgh' );
	desc4.putInteger( id24, 0 );
	var id25 = charIDToTypeID( 'Cntr' );
	desc4.putInteger( id25, 100 );
	var id26 = stringIDToTypeID( 'useLegacy' );
	desc4.putBoolean( id26, false );
	
	executeAction( id23, desc4, DialogModes.NO );
	executeAction( id23, desc4, DialogModes.NO );
	executeAction( id23, desc4, DialogModes.NO );
}

function pumpZ()
{
	var id37 = charIDToTypeID( 'Lvls' );
	var desc7 = new ActionDescriptor();
	var id38 = charIDToTypeID( 'Adjs' );
	var list1 = new ActionList();
	var desc8 = new ActionDescriptor();
	var id39 = charIDToTypeID( 'Chnl' );
	var ref4 = new ActionReference();
	var id40 = charIDToTypeID( 'Chnl' );
	var id41 = charIDToTypeID( 'Ordn' );
	var id42 = charIDToTypeID( 'Trgt' );
	ref4.putEnumerated( id40, id41, id42 );
	desc8.putReference( id39, ref4 );
	var id43 = charIDToTypeID( 'Inpt' );
	var list2 = new ActionList();
	list2.putInteger( 0 );
	list2.putInteger( 16 );
	desc8.putList( id43, list2 );
	var id44 = charIDToTypeID( 'Otpt' );
	var list3 = new ActionList();
	list3.putInteger( 128 );
	list3.putInteger( 255 );
	desc8.putList( id44, list3 );
	var id45 = charIDToTypeID( 'LvlA' );
	list1.putObject( id45, desc8 );
	desc7.putList( id38, list1 );
	executeAction( id37, desc7, DialogModes.NO );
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
            ";

            // suspendHistory takes its code as a string, so the whole script is placed inside a
            // double-quoted JavaScript literal and recorded as a single history state named
            // 'Convert To Height'. A JavaScript string literal cannot hold raw line breaks, so
            // every newline, carriage return and tab is turned into a space. The script therefore
            // uses only single quotes. A double quote or backslash added to jsxScript would end or
            // alter the literal, and a // line comment would swallow all code after it once the
            // lines are joined.
            string finalScript = "activeDocument.suspendHistory(\"Convert To Height\",\"" + Regex.Replace(jsxScript, "[\n\r\t]", " ") + "\");";


            // What runs here is the suspendHistory call built above, not jsxScript itself, with
            // 'Convert to Height' as the label. The empty first argument, the three true flags and
            // 30 are passed as they stand.
            CommonFunctions.RunInvisibleJSXInstruction("", finalScript, true, true, true, "Convert to Height", 30);
        }

        /// <summary>
        /// The existence test selects DIFFUSE last, so when all three names are found DIFFUSE is
        /// the active layer and setName renames it to SPECULAR. Reordering those three checks would
        /// rename a different layer. AO Depth gets Linear Burn with 50 percent fill opacity,
        /// because setBlendAndOpacity changes fill, not layer opacity. Volume gets 90 percent fill.
        /// 'Volume contrast' uses contrast 50. 'Edge contrast' uses brightness -150, contrast 0 and
        /// the non-legacy algorithm. Both adjustment layers have 100 percent layer opacity.
        /// </summary>
        public static void DiffuseToSpecular() {
            // Every step acts on whichever layer is active. SelectLayerByName returns false for a
            // missing name, so the script first checks 'DIFFUSE', 'AO Depth' and 'Volume' and stops
            // with an error before changing anything if one is absent.
            // Each new contrast layer becomes the active one, so the fill opacity and mask
            // deletion after it apply to that layer, and the Blend If settings go to 'Edge
            // contrast'. SPECULAR is selected last so it is active when the script ends.
            string jsxScript = @"
var aD = activeDocument;
if(!SelectLayerByName('AO Depth') || !SelectLayerByName('Volume') || !SelectLayerByName('DIFFUSE')) throw new Error('Expected layers DIFFUSE, AO Depth and Volume were not found');
setName('SPECULAR');

SelectLayerByName('AO Depth');
setBlendAndOpacity('linearBurn', 50);

SelectLayerByName('Volume');
setFillOpacity(90);

addContrastLayer('Volume contrast', 100, 50);
setFillOpacity(75);
deleteMask();
addContrastLayer2('Edge contrast', 100, -150, 0, false);
setFillOpacity(87);
deleteMask();

setBlendIf('gray', 0, 0, 255, 255, 0, 0, 196, 255, 100);
SelectLayerByName('SPECULAR');

function setBlendIf(channel, srcBlackMin, srcBlackMax, srcWhiteMin, srcWhiteMax, destBlackMin, destBlackMax, destWhiteMin, desaturate, scale) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	var m_Lst1 = new ActionList();
	var m_Dsc3 = new ActionDescriptor();
	var m_Ref2 = new ActionReference();
	m_Ref2.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( channel ) );
	m_Dsc3.putReference( stringIDToTypeID( 'channel' ), m_Ref2 );
	m_Dsc3.putInteger( stringIDToTypeID( 'srcBlackMin' ), srcBlackMin );
	m_Dsc3.putInteger( charIDToTypeID( 'Srcl' ), srcBlackMin );
	m_Dsc3.putInteger( stringIDToTypeID( 'srcWhiteMin' ), srcWhiteMin );
	m_Dsc3.putInteger( charIDToTypeID( 'Srcm' ), srcWhiteMin );
	m_Dsc3.putInteger( charIDToTypeID( 'DstB' ), srcBlackMin );
	m_Dsc3.putInteger( charIDToTypeID( 'Dstl' ), srcBlackMin );
	m_Dsc3.putInteger( stringIDToTypeID( 'destWhiteMin' ), destWhiteMin );
	m_Dsc3.putInteger( charIDToTypeID( 'Dstt' ), srcWhiteMin );
	m_Lst1.putObject( stringIDToTypeID( 'blendRange' ), m_Dsc3 );
	m_Dsc2.putList( stringIDToTypeID( 'blendRange' ), m_Lst1 );
	var m_Dsc4 = new ActionDescriptor();
	m_Dsc4.putUnitDouble( stringIDToTypeID( 'scale' ), stringIDToTypeID( 'percentUnit' ), scale );
	m_Dsc2.putObject( stringIDToTypeID( 'layerEffects' ), stringIDToTypeID( 'layerEffects' ), m_Dsc4 );
	m_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function addContrastLayer(name, opacity, contrast) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	m_Dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	var m_Dsc3 = new ActionDescriptor();
	m_Dsc3.putInteger( stringIDToTypeID( 'contrast' ), contrast );
	m_Dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'brightnessEvent' ), m_Dsc3 );
	m_Dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function addContrastLayer2(name, opacity, brightness, contrast, useLegacy) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	m_Dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	var m_Dsc3 = new ActionDescriptor();
	m_Dsc3.putInteger( stringIDToTypeID( 'brightness' ), brightness );
	m_Dsc3.putInteger( stringIDToTypeID( 'contrast' ), contrast );
	m_Dsc3.putBoolean( stringIDToTypeID( 'useLegacy' ), useLegacy );
	m_Dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'brightnessEvent' ), m_Dsc3 );
	m_Dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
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

function setFillOpacity(fillOpacity) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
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

function setName(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Dsc2 = new ActionDescriptor();
	m_Dsc2.putString( stringIDToTypeID( 'name' ), name );
	m_Dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), m_Dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'set' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function SelectLayerByName(name) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), name );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );
	
	try {
		executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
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
            ";

            // Unlike HeightToRegularNormal, the script is passed unchanged rather than wrapped in
            // suspendHistory, so no flattening is done and its newlines are kept. If a required
            // layer is missing, the thrown Error ends the script before setName or any later step
            // runs.
            CommonFunctions.RunInvisibleJSXInstruction("", jsxScript, true, true, true, "Generating Specular...", 30);
        }
    }
}
