/*
 * Adds a Photoshop solid color fill layer with the given RGB values and returns the active layer.
 * It nests the color values in descriptors, runs a make action on a new content layer, then reads
 * the active document's active layer.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {

        /// <summary>
        /// Creates new solid color layer with RGB value
        /// </summary>
        public static object AddSolidColorLayer(double red,double green, double blue)
        {
          
            //Command for creating new solid color layer 

                dynamic description = EvvezoPSWrapper.GetActionDescriptor(); //creates new ActionDescriptor instance
                dynamic reference = EvvezoPSWrapper.GetActionReference(); //creates new ActionReference instance

                // The reference names a class rather than an existing layer, so the action creates
                // a new content layer.
                reference.PutClass(EvvezoPSWrapper.App.StringIDToTypeID("contentLayer"));

                description.PutReference(EvvezoPSWrapper.App.StringIDToTypeID("null"), reference);

                dynamic description2 = EvvezoPSWrapper.GetActionDescriptor();
                dynamic description3 = EvvezoPSWrapper.GetActionDescriptor();
                dynamic type1 = EvvezoPSWrapper.GetActionDescriptor();



        

                // Solid color

                type1.PutDouble(EvvezoPSWrapper.App.StringIDToTypeID("red"), red);
                // Green and blue use four-character IDs, padded with spaces to four characters,
                // while red uses a string ID.
                type1.PutDouble(EvvezoPSWrapper.App.CharIDToTypeID("Grn "), green);
                type1.PutDouble(EvvezoPSWrapper.App.CharIDToTypeID("Bl  "), blue);

                description3.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("color"), EvvezoPSWrapper.App.StringIDToTypeID("RGBColor"), type1);
                // The nesting runs inside out: the RGB descriptor goes under color, that goes
                // under type as a solid color layer, and that goes under using on the top
                // descriptor.
                description2.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("type"), EvvezoPSWrapper.App.StringIDToTypeID("solidColorLayer"), description3);
                description.PutObject(EvvezoPSWrapper.App.StringIDToTypeID("using"), EvvezoPSWrapper.App.StringIDToTypeID("contentLayer"), description2);
                try
                {
                    // Dialogs are suppressed so the action runs without user input, and a COM
                    // failure is silently swallowed.
                    EvvezoPSWrapper.App.ExecuteAction(EvvezoPSWrapper.App.StringIDToTypeID("make"), description, (int)EPsDialogModes.psDisplayNoDialogs);
                }catch(System.Runtime.InteropServices.COMException)
                {
                }
                // When the make action threw, this returns whichever layer was already active.
                return EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
           

        }
        
    }
}
