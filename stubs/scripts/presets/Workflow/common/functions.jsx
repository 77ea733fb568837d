// Stand-in for the export workflow's common functions, which run inside Photoshop and are not
// rebuilt: this file only defines the functions that the tools call, by the names and arguments
// they call them with, with empty bodies.

function RunCalibratedExport(activeOnly, bitDepth, resolution, resampleType, outputPath, prefixName, suffixType, fileType, highQuality, calibrate, finish) {}

function ExportMask(bitDepth, resolution, resampleType, outputPath, prefixName, maskLayerName, fileType, layers) {}
