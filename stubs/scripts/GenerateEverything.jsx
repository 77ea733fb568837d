// Stand-in for the texturing engine's GenerateEverything.jsx. The engine runs inside Photoshop and
// is not rebuilt: this file only defines the functions that the tools call, by the names and
// arguments they call them with, with empty bodies. PropagateActiveToPreviewer, also called
// through this file, comes from the base functions.
#include "funcLib/BaseFunctions.jsx"

function SwitchActiveTexture(materialID, texelDensityOffset, rotation, offsetX, offsetY, redraw, materialPath, intensity, applyToAll, is3DPaintMode, activeLayerName) {}

function SwitchTexture(materialID, texelDensityOffset, rotation, offsetX, offsetY, redraw, resolution, trigger, doRotate, doOffset, is3DPaintMode, activeLayerName) {}

function CreateBaseInput(input1, input2, input3, input4, input5, input6, input7, rerender, fullResolution, option) {}

function PropagateMaskEdits(redraw) {}

function SavePreset(path, option) {}

function SaveSmartMaterialPresetAndThumb(path, option1, option2) {}

function SaveAllAs(folder) {}

function DeleteCurrentLayer(redraw, activeLayerName, is3DPaintMode) {}

function MoveOut() {}

function MoveIn() {}

function DuplicateLayer() {}

function ClearMask(redraw, is3DPaintMode) {}

function SwitchMask(maskXml, redraw, is3DPaintMode, activeLayerName, option) {}

function UngroupSelected() {}

function EnterColorPaintMode(layerName) {}

function ToggleQuickVisibility(on) {}

function ToggleActiveVisibility(on, redraw, is3DPaintMode, activeLayerName) {}

function SwitchName(name) {}

function EditMask(isGroup, option, name, mapType) {}

function UpdateIDMask(maskXml) {}

function CreateMaterialMask(maskXml, option) {}

function CreateMaterialMaskWithPreview(maskXml, redraw, quickPreview, name, mapType) {}

function IDFromActiveLayer(idPath, type, redraw, is3DPaintMode, activeLayerName) {}
