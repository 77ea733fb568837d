/*
 * Queries the active Photoshop document's height through an action reference and returns the raw
 * unit value.
 */
using UILibrary;
using System.Dynamic;


namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static double GetActiveDocumentHeight()
        {
            // Reused below as the key for reading the result descriptor.
            int heightAdr = (int)EvvezoPSWrapper.App.StringIDToTypeID("height");
            dynamic ptyID = EvvezoPSWrapper.GetActionReference();
            ptyID.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), heightAdr);
            int unitID = (int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn");
            int ordnID = (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn");
            // Points the reference at the targeted document.
            ptyID.PutEnumerated(unitID, ordnID, (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));
            dynamic desc = EvvezoPSWrapper.App.ExecuteActionGet(ptyID);
            // No unit conversion is applied.
            return desc.GetUnitDoubleValue(heightAdr);
        }
    }
}
