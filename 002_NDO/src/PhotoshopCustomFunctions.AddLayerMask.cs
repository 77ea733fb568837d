/*
 * Builds an action descriptor that asks Photoshop to make a new channel at the mask position,
 * filled to reveal everything, and runs it without dialogs, reporting success as a bool instead of
 * throwing.
 */
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{
  public partial class PhotoshopCustomFunctions
  {

    public static bool AddLayerMask()
    {
      dynamic desc45 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
      desc45.PutClass((int)App.StringIDToTypeID("new"), (int)App.StringIDToTypeID("channel"));
      dynamic ref48 = UILibrary.EvvezoPSWrapper.GetActionReference();
      ref48.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));
      desc45.PutReference((int)App.StringIDToTypeID("at"), ref48);
      // revealAll makes the new mask fully white, so the layer's visible pixels stay unchanged.
      desc45.PutEnumerated((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("userMaskEnabled"), (int)App.StringIDToTypeID("revealAll"));
      try
      {
        App.ExecuteAction((int)App.StringIDToTypeID("make"), desc45, (int)EPsDialogModes.psDisplayNoDialogs);
        return true;
      }
      catch (COMException)
      {
        // Any COMException from the action becomes false; other exception types still propagate.
        return false;
      }
    }
  }
}
