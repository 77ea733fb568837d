namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Whether the layer at itemIndex is visible (its eye is on).
        /// </summary>
        public static bool GetLayerVisibility(int itemIndex)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Vsbl"));
            reference.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), itemIndex);
            return EvvezoPSWrapper.App.ExecuteActionGet(reference).GetBoolean((int)EvvezoPSWrapper.App.CharIDToTypeID("Vsbl"));
        }

        /// <summary>
        /// The document ID of the open document titled documentName (a file name such as
        /// "Rock [Albedo].psd"), or -1 when no open document has that title.
        /// </summary>
        public static int GetDocIDFromName(string documentName)
        {
            int index = 0;
            while (true)
            {
                // Documents are read from position 1 upward; the first position that does not
                // answer ends the search.
                index++;
                dynamic reference = EvvezoPSWrapper.GetActionReference();
                reference.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"), index);
                dynamic descriptor;
                try
                {
                    descriptor = EvvezoPSWrapper.App.ExecuteActionGet(reference);
                }
                catch
                {
                    return -1;
                }
                if ((string)descriptor.GetString((int)EvvezoPSWrapper.App.CharIDToTypeID("Ttl ")) == documentName)
                {
                    return descriptor.GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("DocI"));
                }
            }
        }
    }
}
