/*
 * Asks Photoshop, through an action reference and action get, for the target document's ID
 * property and returns it as an integer.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static int GetActiveDocID()
        {
            dynamic d = EvvezoPSWrapper.GetActionReference();
            int typeId = (int)EvvezoPSWrapper.App.CharIDToTypeID("DocI");
            d.putProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), typeId);
            d.putEnumerated((int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));
            // typeId both names the requested property and reads it back from the returned result.
            int id = EvvezoPSWrapper.App.ExecuteActionGet(d).GetInteger(typeId);

            return id;
        }
    }
}
