/*
 * Reads the fill color of the targeted content layer through an action reference and returns it as
 * a hex string prefixed with "#FF", or a fixed default when no reference exists or reading fails.
 */
using System;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static string GetSolidColor()
        {
            var layer = EvvezoPSWrapper.GetActionReference();
            if (layer != null)
            {
                // Points the reference at the currently targeted content layer.
                layer.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("contentLayer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
                var descriptor = EvvezoPSWrapper.App.ExecuteActionGet(layer);

                try
                {
                    // Throws when the layer has no adjustment color entry, which the empty catch
                    // turns into the default.
                    var solidcolor = descriptor.GetList((int)EvvezoPSWrapper.App.StringIDToTypeID("adjustment")).GetObjectValue(0).GetObjectValue((int)EvvezoPSWrapper.App.StringIDToTypeID("color"));
                    // Channels arrive as doubles; Math.Round rounds halves to even, so 127.5
                    // becomes 128.
                    var red = (int)Math.Round(solidcolor.GetDouble((int)EvvezoPSWrapper.App.StringIDToTypeID("red")));
                    var green = (int)Math.Round(solidcolor.GetDouble((int)EvvezoPSWrapper.App.StringIDToTypeID("green")));
                    var blue = (int)Math.Round(solidcolor.GetDouble((int)EvvezoPSWrapper.App.StringIDToTypeID("blue")));

                    string hexaClr = "#FF" + RGBToHex(red, green, blue);
                    return hexaClr;
                }
                catch { }
            }

            return "#FF808080";
        }
    }
}
