/*
 * Fetches one layer's name from Photoshop by its layer ID, building an action reference and
 * running a get request.
 */
using System.Windows;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static string GetNameByItemID(int _id)
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionReference();
            descriptor.putProperty(
              (int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"),
              (int)EvvezoPSWrapper.App.CharIDToTypeID("Nm  ")
            );
            // The layer is selected by its identifier rather than by its index.
            descriptor.putIdentifier(
              (int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "),
              _id
            );
            return EvvezoPSWrapper.App.ExecuteActionGet(descriptor).GetString(
            (int)EvvezoPSWrapper.App.CharIDToTypeID("Nm  "));
        }
    }
}
