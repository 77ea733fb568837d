// Stand-in for the texturing engine's ToggleZipping.jsx. The engine runs inside Photoshop and is
// not rebuilt: this file only defines the functions that the tools call, by the names and
// arguments they call them with, with empty bodies.

function ZipAllMaps(allMaps) {}

function UnzipAllMaps() {}
