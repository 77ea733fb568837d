namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetItemIndexByLayerID(int _ID)
        {
            dynamic idRef = EvvezoPSWrapper.GetActionReference();
            idRef.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.CharIDToTypeID("ItmI"));
            // Selects the layer by its unique ID.
            idRef.putIdentifier((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), _ID);

            // Reads back the same ItmI key requested above, so the two must match.
            return EvvezoPSWrapper.App.ExecuteActionGet(idRef).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("ItmI"));
        }

    }
}
