
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetLayerIDOfActiveLayer()
        {
            dynamic d = EvvezoPSWrapper.GetActionReference();

            d.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.CharIDToTypeID("LyrI"));
            // The ordinal "targetEnum" pair targets whichever layer is currently active, not one
            // by index.
            d.putEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            // Read the same "LyrI" key requested as the property above; they must match.
            return EvvezoPSWrapper.App.ExecuteActionGet(d).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("LyrI"));
        }
    }
}
