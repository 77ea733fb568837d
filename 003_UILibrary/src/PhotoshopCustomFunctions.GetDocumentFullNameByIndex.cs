/*
 * Looks up the document at the given index and returns its path as a string: null if the lookup
 * throws, empty if the path key is absent.
 */
using System.Windows.Forms;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static string GetDocumentFullNameByIndex(int index)
        {
            var actionReference = EvvezoPSWrapper.GetActionReference();

            // The same key is later used to test for and read the path in the returned descriptor.
            int key = (int)EvvezoPSWrapper.App.CharIDToTypeID("FilR");
            actionReference.putProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), key);
            actionReference.putIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"), index);

            dynamic desc;
            try
            {
                desc = EvvezoPSWrapper.App.ExecuteActionGet(actionReference);
            }
            catch
            {
                // Any exception from the get yields null, which callers must tell apart from the
                // empty string below.
                return null;
            }
            

            //if it doesn't have key path, it means that document does not exist on drive.
            dynamic path;
            if (desc.HasKey(key))
            {
                path = desc.GetPath(key);
            }
            else
            {
                path = "";
            }

            // Assigning the dynamic value to a string variable forces a runtime conversion.
            string fullName = path;

            return fullName;
        }
    }
}
