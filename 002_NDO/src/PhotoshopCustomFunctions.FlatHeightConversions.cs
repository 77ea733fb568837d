/*
 * Builds Photoshop ExtendScript programs as C# strings and hands each one to
 * CommonFunctions.RunInvisibleJSXInstruction along with a progress message. Each script first
 * duplicates the document referenced by the 'first' ordinal, merged, into a new document, then
 * processes that copy. FlatHeightToDiffuse stacks three copies of the image, each with its own
 * high-pass, contrast and blend settings, over a grey base and groups them. FlatHeightToCavity
 * runs a single high pass with a radius chosen by the caller, then auto levels. Each script
 * declares its own copies of the Action Manager helpers it calls, so the two strings do not depend
 * on each other.
 */
using System.Linq;
using UILibrary;

namespace NDO
{
	public partial class PhotoshopCustomFunctions
	{

		/// <summary>
		/// Leaves this layer stack in the new document, top to bottom: Cavity (overlay, high pass
		/// radius 2, contrast 93), Volume (overlay at 50 percent fill, high pass radius 32,
		/// contrast 40), AO Depth (multiply, Photocopy filter with detail 24 and darken 3) and a
		/// mid-grey Base color layer (128, 128, 128). All four sit inside a group named DIFFUSE.
		/// </summary>
		public static void FlatHeightToDiffuse()
		{
			// Order matters: contrast, photoCopy and the setName and setBlend helpers act on the
			// active layer, so aD.activeLayer is reassigned before each of them. Duplicates placed
			// with PLACEBEFORE land above their source layer. Clearing isBackgroundLayer turns the
			// merged layer into a normal layer so its blend mode can be set. setBlendAndOpacity
			// changes fill opacity, not layer opacity. Both high-pass filters run while the
			// document is 16-bit, and it drops to 8-bit only afterwards. resetColors must come
			// before photoCopy because the Photocopy filter draws with the foreground and
			// background colors. The solid fill layer is created with a mask, which deleteMask
			// removes before the layer moves to the bottom. The helpers are declared after the
			// code that calls them, which works because JavaScript hoists function declarations.
			// Most helpers swallow errors and return false. resetColors and photoCopy do not, so a
			// failing executeAction in either one stops the script.
			string js = @"
DuplicateToNewDocument('first', 'Cavity', true);
var aD = activeDocument;
aD.bitsPerChannel = BitsPerChannelType.SIXTEEN;
(aD.artLayers.add()).remove();
var ao = aD.activeLayer;
ao.isBackgroundLayer = false;
setName('AO Depth');
setBlend('multiply');

aD.activeLayer = ao.duplicate(ao, ElementPlacement.PLACEBEFORE);
var vol = aD.activeLayer;
setBlendAndOpacity('overlay', 50);
setName('Volume');
aD.activeLayer = vol.duplicate(vol, ElementPlacement.PLACEBEFORE);
var cav = aD.activeLayer
setBlendAndOpacity('overlay', 100);
setName('Cavity');

cav.applyHighPass(2);
contrast(93);

vol.applyHighPass(32);
aD.activeLayer = vol;
contrast(40);

aD.bitsPerChannel = BitsPerChannelType.EIGHT;

aD.activeLayer = ao;
resetColors();
photoCopy(24, 3);

AddSolidColorLayer('Base color', 128, 128, 128);
deleteMask();
var base = aD.activeLayer;

base.move(aD, ElementPlacement.PLACEATEND);

selectAllLayers();
GroupSelected('DIFFUSE');

function contrast(contrast) {
	var m_Dsc1 = new ActionDescriptor();
	m_Dsc1.putInteger( stringIDToTypeID( 'contrast' ), contrast );
	
	try {
		executeAction( stringIDToTypeID( 'brightnessEvent' ), m_Dsc1, DialogModes.NO );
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

function resetColors()
{
    var id11998 = charIDToTypeID( 'Rset' );
    var desc2816 = new ActionDescriptor();
    var id11999 = charIDToTypeID( 'null' );
    var ref2420 = new ActionReference();
    var id12000 = charIDToTypeID( 'Clr ' );
    var id12001 = charIDToTypeID( 'Clrs' );
    ref2420.putProperty( id12000, id12001 );
    desc2816.putReference( id11999, ref2420 );
    executeAction( id11998, desc2816, DialogModes.NO );
}

function photoCopy(detail, darken)
{
    var id12002 = charIDToTypeID( 'GEfc' );
    var desc2817 = new ActionDescriptor();
    var id12003 = charIDToTypeID( 'GEfk' );
    var id12004 = charIDToTypeID( 'GEft' );
    var id12005 = charIDToTypeID( 'Phtc' );
    desc2817.putEnumerated( id12003, id12004, id12005 );
    var id12006 = charIDToTypeID( 'Dtl ' );
    desc2817.putInteger( id12006, detail );
    var id12007 = charIDToTypeID( 'Drkn' );
    desc2817.putInteger( id12007, darken );
    executeAction( id12002, desc2817, DialogModes.NO );
}

function setBlend(mode) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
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
			// Runs the finished script with the status text "Generating Diffuse...".
			// FlatHeightToCavity passes the same three true flags and the same 30, so the two
			// paths differ only in their script and status text.
			CommonFunctions.RunInvisibleJSXInstruction("", js, true, true, true, "Generating Diffuse...", 30);
		}

		/// <summary>
		/// radius is concatenated into the script as the high-pass radius in pixels; for example,
		/// radius 8 produces the line "aL.applyHighPass(8);". The value is not checked here, so
		/// Photoshop's own limits on the filter apply.
		/// </summary>
		public static void FlatHeightToCavity(int radius)
		{
			// The text returned by CWindowFunctions.SetNormalChannelsJS(true) is spliced in right
			// after aL is captured, so whatever it does runs before the high pass and the auto
			// levels. A high-pass result sits around mid-grey, and autoLevels then stretches its
			// tonal range so the small differences the filter keeps become visible. This script
			// needs no group, blend mode or bit-depth change; its only helper is
			// DuplicateToNewDocument.
			string js = @"
DuplicateToNewDocument('first', 'Cavity', true);
var aD = activeDocument;
(aD.artLayers.add()).remove();
var aL = aD.activeLayer;" + CWindowFunctions.SetNormalChannelsJS(true) + @"

aL.applyHighPass(" + radius + @");
aL.autoLevels();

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
            ";
			// Runs the finished script with the status text "Generating Cavity...". The flags and
			// the 30 are the same ones the diffuse path passes.
			CommonFunctions.RunInvisibleJSXInstruction("", js, true, true, true, "Generating Cavity...", 30);
		}
	}
}
