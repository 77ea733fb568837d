// Stand-in for the export workflow "Default", the one DDO's Calibration setting names. Workflows
// run inside Photoshop and are not rebuilt: this file only defines Calibrate and Finish, which DDO
// hands to RunCalibratedExport, with empty bodies.
#include "common/functions.jsx"

function Calibrate() {}

function Finish() {}
