/*
 * Reads one integer property of a Photoshop document through an action-manager get, building the
 * reference from four-character IDs.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetNumberOfLayers()
        {
            dynamic d = UILibrary.EvvezoPSWrapper.GetActionReference();
            int n;
            
            
            // The same ID names the requested property and later keys the result.
            n = (int)EvvezoPSWrapper.App.CharIDToTypeID("NmbL");
            
            d.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), n);
            d.PutEnumerated((int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));
            // The returned descriptor is read with the ID that was requested.
            return EvvezoPSWrapper.App.ExecuteActionGet(d).GetInteger(n);
        }
    }
}
