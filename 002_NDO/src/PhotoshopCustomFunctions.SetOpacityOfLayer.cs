/*
 * Sets a named layer's opacity by building a "set" action descriptor that targets the layer by
 * name and carries a percent-unit opacity, then runs it without dialogs. Returns false only when
 * running the action throws a COMException.
 */
using System.Runtime.InteropServices;
using System.Windows;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
      public static bool SetOpacityOfLayer(double opacity, string layer)
      {
          //Need to select the layer
          //layer is a string, like "ground color noise 01"

          dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
          dynamic ref1 = EvvezoPSWrapper.GetActionReference();
          // Picks out the layer by its name, not by its index.
          ref1.PutName((int)App.StringIDToTypeID("layer"), layer);
          desc.PutReference((int)App.StringIDToTypeID("null"), ref1);
          dynamic opacityDesc = EvvezoPSWrapper.GetActionDescriptor();
          opacityDesc.PutUnitDouble((int)App.StringIDToTypeID("opacity"), (int)App.StringIDToTypeID("percentUnit"), opacity);
          desc.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("layer"), opacityDesc);
        try
        {
          App.ExecuteAction((int)App.StringIDToTypeID("set"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
          return true;
        }
        catch (COMException)
        {
          // Errors while building the descriptors happen before the try, so they are not caught
          // here.
          return false;
        }
      }
    }
}
