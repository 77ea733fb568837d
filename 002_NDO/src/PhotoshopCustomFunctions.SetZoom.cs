using System.Runtime.InteropServices;
using UILibrary;

namespace NDO {
  public partial class PhotoshopCustomFunctions {
    public static bool SetZoom(double zoom) {
      var resolution = App.ActiveDocument.Resolution;
      // Without resampling the pixels stay unchanged; print-size view then shows the zoom
      // percentage, e.g. at 72 ppi screen, zoom 200 gives 36 ppi.
      App.ActiveDocument.ResizeImage(null, null, GetScreenResolution() / (zoom / 100.0), EPsResampleMethod.psNoResampling);
      dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
      dynamic ref1 = EvvezoPSWrapper.GetActionReference();
      ref1.PutEnumerated((int)App.CharIDToTypeID("Mn  "), (int)App.CharIDToTypeID("MnIt"), (int)App.CharIDToTypeID("PrnS"));
      desc.PutReference((int)App.CharIDToTypeID("null"), ref1);
      try {
        try {
          App.ExecuteAction((int)App.CharIDToTypeID("slct"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
        } finally {
          // Restoring the resolution afterwards keeps the new zoom but leaves the document's
          // resolution as it was, also when the select fails.
          App.ActiveDocument.ResizeImage(null, null, resolution, EPsResampleMethod.psNoResampling);
        }
        return true;

      } catch (COMException) { return false; }
    }
  }
}
