using UILibrary;
using System.Runtime.InteropServices;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Channel values pass through unchanged, with no range check here.
        /// </summary>
        public static dynamic AddSolidColorLayer(string name, double red, double green, double blue)
        {

            dynamic contentDesc = (dynamic)UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic unitRef = UILibrary.EvvezoPSWrapper.GetActionReference();
            // The target is a class reference, so a new content layer is requested rather than an
            // existing one.
            unitRef.PutClass((int)App.StringIDToTypeID("contentLayer"));
            contentDesc.PutReference((int)App.StringIDToTypeID("null"), unitRef);
            dynamic propDesc = (dynamic)UILibrary.EvvezoPSWrapper.GetActionDescriptor();

            propDesc.PutString((int)App.StringIDToTypeID("name"), name);
            dynamic typeDesc = (dynamic)UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic propDescColorDesc = (dynamic)UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            propDescColorDesc.PutDouble((int)App.StringIDToTypeID("red"), red);
            propDescColorDesc.PutDouble((int)App.StringIDToTypeID("green"), green);
            // Blue is keyed by a four-character ID while red and green use string IDs.
            propDescColorDesc.PutDouble((int)App.CharIDToTypeID("Bl  "), blue);
            typeDesc.PutObject((int)App.StringIDToTypeID("color"), (int)App.StringIDToTypeID("RGBColor"), propDescColorDesc);
            propDesc.PutObject((int)App.StringIDToTypeID("type"), (int)App.StringIDToTypeID("solidColorLayer"), typeDesc);
            // The descriptors nest inside out: the RGB colour goes under the solid-colour type,
            // which goes under the named layer properties, which go under the make request.
            contentDesc.PutObject((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("contentLayer"), propDesc);
            try
            {
                App.ExecuteAction((int)App.StringIDToTypeID("make"), contentDesc, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException)
            {
                //When this error gets thrown, you have new layer with white color,because we failed to apply color in previous step.
                //Have ignored this exception as Photoshop already gives message saying "Could not complete the solid color command because the layer is locked."
            }

            // Whichever layer is active afterwards is returned, even when the make call threw and
            // was ignored.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
