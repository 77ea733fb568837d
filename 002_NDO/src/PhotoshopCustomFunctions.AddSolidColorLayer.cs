/*
 * Creates a solid colour fill layer through Photoshop's action interface. The RGB values are
 * nested in a colour descriptor, then in a solidColorLayer type descriptor, then in a top-level
 * descriptor whose null reference points at the contentLayer class. That descriptor is run as
 * "make", and the document's active layer is returned.
 */
using System.Windows;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        //Colour solid layer
        public static dynamic AddSolidColorLayer(double red, double green, double blue)
        {
            dynamic id1181 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic targetContentRef = EvvezoPSWrapper.GetActionReference();
            // The reference names a class, not an existing layer, so the action creates a new
            // layer of that kind.
            targetContentRef.PutClass((int)(App.StringIDToTypeID("contentLayer")));
            id1181.PutReference((int)(App.StringIDToTypeID("null")), targetContentRef);

            dynamic endColorDesc = EvvezoPSWrapper.GetActionDescriptor();
            dynamic endRGBdesc = EvvezoPSWrapper.GetActionDescriptor();
            // The channel values are stored as given, with no range check or scaling.
            endRGBdesc.PutDouble((int)(App.StringIDToTypeID("red")), red);
            endRGBdesc.PutDouble((int)(App.CharIDToTypeID("Grn ")), green);
            endRGBdesc.PutDouble((int)(App.CharIDToTypeID("Bl  ")), blue);
            endColorDesc.PutObject((int)(App.StringIDToTypeID("color")), (int)(App.StringIDToTypeID("RGBColor")), endRGBdesc);

            dynamic id1182 = EvvezoPSWrapper.GetActionDescriptor();
            id1182.PutObject((int)(App.StringIDToTypeID("type")), (int)(App.StringIDToTypeID("solidColorLayer")), endColorDesc);

            id1181.PutObject((int)(App.StringIDToTypeID("using")), (int)(App.StringIDToTypeID("contentLayer")), id1182);

            // Any COMException is caught and ignored, so the active layer is returned whether or
            // not the make succeeded.
            try
            { 
                // psDisplayNoDialogs runs the action without prompting the user.
                App.ExecuteAction((int)(App.StringIDToTypeID("make")), id1181, (int)EPsDialogModes.psDisplayNoDialogs);                 
            }
            catch (System.Runtime.InteropServices.COMException ce)
            {
            }

            //return active layer                       
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
