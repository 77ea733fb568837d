/*
 * Turns a height layer stack in the active Photoshop document into derived maps. Each method
 * builds ExtendScript source as a C# verbatim string and hands it to
 * CommonFunctions.RunInvisibleJSXInstruction. HeightToDiffuse and HeightToAO both copy the layer
 * named 'HEIGHT' into a new document and run the Photocopy filter over its direct children.
 * HeightToDiffuse also builds grey base, cavity and weighted overlay layers, while FlatHeightToAO
 * filters a merged copy of a whole document instead. The methods share no C# state, and each
 * script carries its own copies of the Action Manager helpers it calls, so editing a helper in one
 * script leaves the others unchanged.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Produces a new document named 'Diffuse' whose layers end up in one group called
        /// 'DIFFUSE'. That group holds a mid-grey (128,128,128) solid fill and a 'Cavity' layer
        /// copied from the layer named 'Very Fine Height' at 100% fill. It also holds a 'Volume'
        /// layer merged from a copy of the height group, with each child given a fill from
        /// heightElementOpacity, set to overlay at 50% fill. Last is an 'AO Depth' layer merged
        /// from the original group after every child is set to multiply and filtered, set to
        /// multiply at 50% fill. The source document's info.instructions value is copied into the
        /// new document.
        /// </summary>
        public static void HeightToDiffuse()
        {
            // layerCount is the index passed to move as the drop target, and it is raised after
            // each layer the script adds. Traced for nine children: it starts at 10 (child count
            // plus one) and becomes 11 after 'Base color'. The 'Very Fine Height' copy goes to
            // index 12, making it 12, and the HEIGHT copy goes to 13, making it 13. The final move
            // of the original group then targets 14. Opacities are matched to children by
            // position, layers[0] first, from a nine-entry table. The original group is looked up
            // by name only after its copy was merged and renamed 'Volume'.
            string script = @"
var heightElementOpacity = [0, 20, 46, 25, 36, 50, 15, 15, 25];
var heightElementName = ['Very Fine Height', 'Fine Height', 'Medium Fine Height', 'Medium Height', 'Medium Large Height', 'Large Height', 'Very Large Height', 'Extreme Height', 'Ultra Extreme Height'];

var heightName = 'HEIGHT';
SelectLayerByName(heightName);
var uid = activeDocument.info.instructions;
DuplicateLayerToNewDocument('Diffuse');
var aD = activeDocument;
aD.info.instructions = uid;
aD.bitsPerChannel = BitsPerChannelType.EIGHT;
(aD.artLayers.add()).remove();
var heightGroup = aD.activeLayer;
var heightCount = heightGroup.layers.length;
var layerCount = heightCount + 1;
AddSolidColorLayer('Base color', 128, 128, 128);
deleteMask();
layerCount++;

move(heightElementName[0], layerCount + 1, true, false);
layerCount++;
setName('Cavity');
setFillOpacity(100);
move(heightName, (layerCount + 1), true, false);
layerCount++;
var volumeGroup = aD.activeLayer;

for(var i = 0; i < heightCount; i++)
{
	aD.activeLayer = volumeGroup.layers[i];
    setFillOpacity(heightElementOpacity[i]);
}

volumeGroup.merge();
setName('Volume');
setBlendAndOpacity('overlay', 50);

move(heightName, layerCount + 1, false, false);

resetColors();

for(var i = 0; i < heightCount; i++)
{
    aD.activeLayer = heightGroup.layers[i];
    setBlend('multiply');
    photoCopy(24, 3);
}

heightGroup.merge();
setName('AO Depth');
setBlendAndOpacity('multiply', 50);

selectAllLayers();
GroupSelected('DIFFUSE')

function DuplicateLayerToNewDocument(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putClass( stringIDToTypeID( 'document' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	m_Dsc1.putString( stringIDToTypeID( 'name' ), name );
	var m_Ref2 = new ActionReference();
	m_Ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'using' ), m_Ref2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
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

function deleteLayer(layer) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putName( stringIDToTypeID( 'layer' ), layer );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	
	try {
		executeAction( stringIDToTypeID( 'delete' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function move(layer, layer1, duplicate, adjustment) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putName( stringIDToTypeID( 'layer' ), layer );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	var m_Ref2 = new ActionReference();
	m_Ref2.putIndex( stringIDToTypeID( 'layer' ), layer1 );
	m_Dsc1.putReference( stringIDToTypeID( 'to' ), m_Ref2 );
	m_Dsc1.putBoolean( stringIDToTypeID( 'duplicate' ), duplicate );
	m_Dsc1.putBoolean( stringIDToTypeID( 'adjustment' ), adjustment );
	
	try {
		executeAction( stringIDToTypeID( 'move' ), m_Dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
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
            ";
            // The helper functions are declared after the top-level statements that call them,
            // which works because JavaScript hoists function declarations to the top of the
            // script. Most helpers wrap executeAction in try/catch and only return false, and the
            // top-level code never reads those return values. A failed select, move or rename
            // therefore lets the next step run on whatever layer is then active. resetColors and
            // photoCopy have no try/catch, so a failure in either throws out of the script.
            CommonFunctions.RunInvisibleJSXInstruction("", script, true, true, true, "Generating Diffuse...", 30); 
        }

        /// <summary>
        /// Makes an 'Ambient Occlusion' document from the composite of a whole open document rather
        /// than from a HEIGHT group, so no particular layer names are required. One Photocopy pass
        /// over the merged copy gives the result, and nothing is merged or flattened afterwards.
        /// The source document is only read, since every change after the duplicate is made on the
        /// active document.
        /// </summary>
        public static void FlatHeightToAO()
        {
            // 'first' is passed through stringIDToTypeID as the ordinal that picks which open
            // document to copy. merged set to true asks for a copy holding merged layers only, so
            // the filter has one image layer to work on. The drop to 8 bits and the colour reset
            // must both come before photoCopy, for the reasons given at HeightToAO. The duplicate
            // and selectAllLayers are the only calls here guarded by try/catch.
            string script = @"
DuplicateToNewDocument('first', 'Ambient Occlusion', true);
activeDocument.bitsPerChannel = BitsPerChannelType.EIGHT;
selectAllLayers();
resetColors();
photoCopy(24, 3);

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
            ";
            // Passes the same flags and 30 as the other two methods. Only the status text differs
            // from HeightToDiffuse, and it matches the text HeightToAO uses, so the message alone
            // does not tell the two AO paths apart.
            CommonFunctions.RunInvisibleJSXInstruction("", script, true, true, true, "Generating AO...", 30); 
        }

        /// <summary>
        /// Builds an 'Ambient Occlusion' document from the HEIGHT group alone. Unlike
        /// HeightToDiffuse, it adds no base, cavity or volume layers and does not copy
        /// info.instructions. The filtered children are flattened into a single background layer,
        /// so neither the group nor the per-layer multiply settings survive in the result.
        /// photoCopy receives the same 24 and 3 as in the other two scripts, so all three methods
        /// apply the filter with equal settings.
        /// </summary>
        public static void HeightToAO()
        {
            // The duplicated group keeps the name 'HEIGHT', so the script finds it again with
            // aD.layers['HEIGHT']. Only the group's direct children are visited, and nested groups
            // are passed to the filter as a whole. Each child is set to multiply before it is
            // filtered. After flattening, the dark Photocopy lines from all layers therefore
            // combine instead of the top layer hiding the rest. Photocopy uses the current
            // foreground and background colours, so this script resets them first. Bit depth is
            // set to 8 before the loop because Photocopy only runs on 8-bit images.
            string script = @"
SelectLayerByName('HEIGHT');
DuplicateLayerToNewDocument('Ambient Occlusion');
selectAllLayers();

var aD = activeDocument;
var height = aD.layers['HEIGHT'];

aD.bitsPerChannel = BitsPerChannelType.EIGHT;

resetColors();

for(var i = 0; i < height.layers.length; i++)
{
    aD.activeLayer = height.layers[i];
    setBlend('multiply');
    photoCopy(24, 3);
}

aD.flatten();

function DuplicateLayerToNewDocument(name) {
	var m_Dsc1 = new ActionDescriptor();
	var m_Ref1 = new ActionReference();
	m_Ref1.putClass( stringIDToTypeID( 'document' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'null' ), m_Ref1 );
	m_Dsc1.putString( stringIDToTypeID( 'name' ), name );
	var m_Ref2 = new ActionReference();
	m_Ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	m_Dsc1.putReference( stringIDToTypeID( 'using' ), m_Ref2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), m_Dsc1, DialogModes.NO );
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
            ";
            // SelectLayerByName and DuplicateLayerToNewDocument catch their own errors, so a
            // source without a 'HEIGHT' layer is not stopped at the start. The script carries on
            // and fails only later, when it looks up 'HEIGHT' in the active document and reads
            // that group's layers.
            CommonFunctions.RunInvisibleJSXInstruction("", script, true, true, true, "Generating AO...", 30); 
        }
    }
}
