// Stand-in for NDOPainter.jsx, the 3D paint mode script that runs inside Photoshop and is not
// rebuilt: this file only defines the functions that the tools call, by the names and arguments
// they call them with, with empty bodies.

function ImpulseClipboardCopy() {}

function EnterNDOPaintMode() {}

function ExitNDOPaintMode(layerName) {}
