using System.Windows;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetLayerIDOfActiveLayer()
        {
            dynamic d = EvvezoPSWrapper.GetActionReference();

            d.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("LyrI"));
            // The ordinal "targetEnum" pair targets whichever layer is currently active, not one
            // by index.
            d.putEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"),
                (int)App.StringIDToTypeID("targetEnum"));
            // Read the same "LyrI" key requested as the property above; they must match.
            return App.ExecuteActionGet(d).GetInteger((int)App.CharIDToTypeID("LyrI"));
        }
    }
}
