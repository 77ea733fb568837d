/*
 * Duplicates a named layer in the active Photoshop document under a new name by building and
 * running a duplicate action descriptor, then returns whichever layer is active afterward.
 */
using UILibrary;
using System.Windows.Forms;


namespace NDO {
  public partial class PhotoshopCustomFunctions {

    public static dynamic DuplicateByName(string inName, string outName, int version) {
      dynamic desc3 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
      dynamic ref4 = UILibrary.EvvezoPSWrapper.GetActionReference();
      // The reference picks the source layer by its name rather than by index or ID.
      ref4.PutName((int)App.StringIDToTypeID("layer"), inName);
      desc3.PutReference((int)App.StringIDToTypeID("null"), ref4);
      desc3.PutString((int)App.StringIDToTypeID("name"), outName);
      desc3.PutInteger((int)App.StringIDToTypeID("version"), version);
      try {
        // The no-dialog mode keeps the action from prompting.
        App.ExecuteAction((int)App.StringIDToTypeID("duplicate"), desc3, (int)EPsDialogModes.psDisplayNoDialogs);
      } catch (System.Runtime.InteropServices.COMException) {
        // Ignore photoshop messagebox warnings for messing with unlocked layers when the new layer has been selected.
      }
      // The result is read from the active layer, not from ExecuteAction, so a layer is returned
      // even after a swallowed COM exception.
      return App.ActiveDocument.ActiveLayer;
    }
  }
}
