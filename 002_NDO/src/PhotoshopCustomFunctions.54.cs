namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetItemIndexByLayerID(int _ID)
        {
            dynamic idRef = UILibrary.EvvezoPSWrapper.GetActionReference();
            idRef.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("ItmI"));
            // Selects the layer by its unique ID.
            idRef.putIdentifier((int)App.CharIDToTypeID("Lyr "), _ID);

            // Reads back the same ItmI key requested above, so the two must match.
            return App.ExecuteActionGet(idRef).GetInteger((int)App.CharIDToTypeID("ItmI"));
        }

    }
}
