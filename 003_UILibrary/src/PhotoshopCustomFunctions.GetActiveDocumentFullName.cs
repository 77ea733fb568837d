/*
 * Asks Photoshop, through an action reference, for the FilR property of the document chosen by the
 * Ordn/Trgt enumeration, and returns that path or null.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static string GetActiveDocumentFullName()
        {
            var ref1 = EvvezoPSWrapper.GetActionReference();

            // Kept in a variable because it names the requested property and is also the key read
            // from the result.
            int FilRint = (int)EvvezoPSWrapper.App.CharIDToTypeID("FilR");
            ref1.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), FilRint);

            ref1.PutEnumerated((int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));

            dynamic desc1 = EvvezoPSWrapper.App.ExecuteActionGet(ref1);

            // A missing key gives null rather than an exception, so callers must check for null.
            if (desc1.HasKey(FilRint))
            {
                return desc1.GetPath(FilRint);
            }
            return null;
        }
    }
}
