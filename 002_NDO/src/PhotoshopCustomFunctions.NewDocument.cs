using System;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions {
        public static Boolean NewDocument(double _width, double _height, double _resolution, String _fill, int _depth)
        {
            // The first descriptor wraps the request, and the second holds the document settings
            // nested under "new".
            dynamic actionDescriptor1 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionDescriptor2 = EvvezoPSWrapper.GetActionDescriptor();

            actionDescriptor2.PutClass((int)App.StringIDToTypeID("mode"), (int)App.StringIDToTypeID("RGBColorMode"));

            // Add pixel width
            actionDescriptor2.PutUnitDouble((int)App.StringIDToTypeID("width"), (int)App.StringIDToTypeID("distanceUnit"), _width);
            // Add pixel height
            actionDescriptor2.PutUnitDouble((int)App.CharIDToTypeID("Hght"), (int)App.CharIDToTypeID("#Rlt"), _height);
        
            // Set resolution
            actionDescriptor2.PutUnitDouble((int)App.StringIDToTypeID("resolution"), (int)App.StringIDToTypeID("densityUnit"), _resolution);

            //LiveSurface: Sets the type of edit to pixel edit.
            actionDescriptor2.PutDouble((int)App.StringIDToTypeID("pixelScaleFactor"), 1);

            // _fill is turned into a type ID by name, so it must be a fill string ID the host
            // recognises.
            actionDescriptor2.PutEnumerated((int)App.StringIDToTypeID("fill"), (int)App.StringIDToTypeID("fill"), (int)App.StringIDToTypeID(_fill));
            actionDescriptor2.PutInteger((int)App.StringIDToTypeID("depth"), _depth);
            actionDescriptor2.PutString((int)App.StringIDToTypeID("profile"), "sRGB IEC61966-2.1");

            // Put the above action descriptors aside until ExecuteAction is executed.
            actionDescriptor1.PutObject((int)App.StringIDToTypeID("new"), (int)App.StringIDToTypeID("document"), actionDescriptor2);

            
            // Only the make call is guarded, so a failure while building the descriptors above
            // propagates to the caller instead of returning false.
            try
            {
                //NOTE: Passing 3 as the third parameter treats the action as a "no dialog" action.
                App.ExecuteAction((int)App.StringIDToTypeID("make"), actionDescriptor1, (int)EPsDialogModes.psDisplayNoDialogs);
                
                return true;
            }
            catch(Exception e)
            {
                // Any host error is reported only as false, and the exception is discarded.
                return false;
            }
        }
    }


}
