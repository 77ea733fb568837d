/*
 * Asks Photoshop for one layer's name by building an action reference and reading the string back
 * from the returned descriptor.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static string GetNameByItemIndex(int _index)
        {
            dynamic appRef = EvvezoPSWrapper.GetActionReference();
            appRef.putProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("Nm  "));
            appRef.putIndex((int)App.CharIDToTypeID("Lyr "), _index);
            // The name key requested above is read back from the descriptor.
            return App.ExecuteActionGet(appRef).GetString((int)App.CharIDToTypeID("Nm  "));
        }
    }
}
