// Stand-in for the texturing engine's funcLib/BaseFunctions.jsx. The engine runs inside Photoshop
// and is not rebuilt: this file only defines the functions that the tools call, by the names and
// arguments they call them with. Bodies are empty, except where a tool reads back what the
// function writes.

function PropagateActiveToPreviewer() {}

function PropagateActiveToPreviewer3D(layerName, isActiveLayer) {}

function PropagateAllToPreviewer() {}

function PropagateAllToPreviewer3D(layerName, isActiveLayer) {}

function generateMultiNormalGroup(guid) {}

function SwitchColorPaintChannel(layerName) {}

function ExitColorPaintMode(layerName, channelDocument) {}

// DDO reads currentID.dat in the script runtime folder after this call.
function Exit3DPaintMode()
{
    writeRuntimeFile('script', 'currentID.dat', activeDocument.activeLayer.id);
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

// CommonFunctions.GetJSXReturn reads return.dat: the foreground colour as hex.
function writeSolidToDiskSimple()
{
    writeRuntimeFile('test', 'return.dat', app.foregroundColor.rgb.hexValue);
}

function moveFromIDToID(fromID, toID) {}

function getLayerIDByName(name) {}

function getLayerIDByIndex(index) {}

function FindNearestLayerIndex(name) {}

function HotReloadToggle(on) {}

function BatchLoadImpulse() {}

// The runtime folders are Folder.userData/Evvezo SUITE/<kind>runtime, as getRuntimePath in the
// tools' own scripts gives them.
function writeRuntimeFile(kind, name, text)
{
    var folder = new Folder(Folder.userData.fsName + '/Evvezo SUITE/' + kind + 'runtime');
    if (!folder.exists) folder.create();
    var file = new File(folder.fsName + '/' + name);
    file.open('w');
    file.write(text);
    file.close();
}
