/*
 * Recolors the targeted solid-color content layer in Photoshop by building action descriptors and
 * running a "set" action through the wrapper. The RGB values are nested as RGBColor inside a
 * solidColorLayer descriptor, which goes under "to" beside the target reference. Returns true on
 * success and false on a COMException.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;


namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static Boolean SetSolidColor(double red, double green, double blue)
        {
            dynamic descriptor1 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic reference1 = EvvezoPSWrapper.GetActionReference();
            reference1.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("contentLayer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            // The "null" key holds the target reference, the current content layer.
            descriptor1.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), reference1);
            dynamic descriptor2 = EvvezoPSWrapper.GetActionDescriptor();
            dynamic descriptor3 = EvvezoPSWrapper.GetActionDescriptor();
            descriptor3.PutDouble((int)EvvezoPSWrapper.App.StringIDToTypeID("red"), red);
            // Green and blue use four-character IDs, red a string ID; no range check happens.
            descriptor3.PutDouble((int)EvvezoPSWrapper.App.CharIDToTypeID("Grn "), green);
            descriptor3.PutDouble((int)EvvezoPSWrapper.App.CharIDToTypeID("Bl  "), blue);
            descriptor2.PutObject((int)EvvezoPSWrapper.App.StringIDToTypeID("color"), (int)EvvezoPSWrapper.App.StringIDToTypeID("RGBColor"), descriptor3);
            descriptor1.PutObject((int)EvvezoPSWrapper.App.StringIDToTypeID("to"), (int)EvvezoPSWrapper.App.StringIDToTypeID("solidColorLayer"), descriptor2);
            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("set"), descriptor1, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            { return false;
            }
        }
    }
}
