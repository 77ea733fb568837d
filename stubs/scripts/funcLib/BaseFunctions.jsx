// Stand-in for the texturing engine's funcLib/BaseFunctions.jsx. The engine runs inside Photoshop
// and is not rebuilt: this file only defines the functions that the tools call, by the names and
// arguments they call them with. Bodies are empty, except where a tool reads back what the
// function writes.

function PropagateActiveToPreviewer(mapType, parallax) {}

function PropagateActiveToPreviewer3D(layerName, isActiveLayer) {}

function PropagateAllToPreviewer() {}

function PropagateAllToPreviewer3D(layerName, isActiveLayer) {}

function generateMultiNormalGroup(guid) {}

function SwitchColorPaintChannel(layerName) {}

function ExitColorPaintMode(layerName, channelDocument) {}

// DDO reads currentID.dat in the "script" runtime folder after this call.
function Exit3DPaintMode()
{
    var file = new File(Folder.userData.fsName + '/Evvezo SUITE/scriptruntime/currentID.dat');
    file.open('w');
    file.write(activeDocument.activeLayer.id);
    file.close();
}

function setOpacityByNameAndPropagateMap(name, value, redraw) {}

function setOpacityByNameAndPropagateMap3D(name, value, redraw, activeLayerName, isActiveLayer) {}

function setOpacityByNameAndPropagateMapMulti(name, value, redraw) {}

function setOpacityByNameAndPropagateMapMulti3D(name, value, redraw, activeLayerName, isActiveLayer) {}

function setGraySolidByNameAndPropagateMap(name, value, redraw) {}

function setGraySolidByNameAndPropagateMap3D(name, value, redraw, activeLayerName, isActiveLayer) {}

function setBlendByName(name, blendMode) {}

function CloseSaveAllMaterials(save, close) {}

function SelectFirstLayerInGroup() {}

function openDocument(path) {}

function setEyedropperTool() {}

// CommonFunctions.GetJSXReturn reads return.dat in the "test" runtime folder: the colour picked,
// as #AARRGGBB like a layer's Solid.
function writeSolidToDiskSimple()
{
    var file = new File(Folder.userData.fsName + '/Evvezo SUITE/testruntime/return.dat');
    file.open('w');
    file.write('#FF' + app.foregroundColor.rgb.hexValue);
    file.close();
}

function moveFromIDToID(fromID, toID) {}

function getLayerIDByName(name) {}

function getLayerIDByIndex(index) {}

function FindNearestLayerIndex(name) {}

function HotReloadToggle(on) {}

function BatchLoadImpulse() {}
