namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetLayerIDByItemIndex(int index)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.CharIDToTypeID("LyrI"));
            reference.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), index);
            return EvvezoPSWrapper.App.ExecuteActionGet(reference).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("LyrI"));
        }

        /// <summary>
        /// Six hex digits "RRGGBB", with no prefix.
        /// </summary>
        public static string RGBToHex(int r, int g, int b)
        {
            return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
        }
    }
}
