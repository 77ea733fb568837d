/*
 * Queries Photoshop through an action reference for the new-document preset screen resolution in
 * the unit preferences and returns it as a multiple of 72.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
		private static dynamic m_App = null;
        
        //get the screen resolution
        public static double GetScreenResolution()
        {
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();
            (actionReference as dynamic).PutEnumerated(
                (int)App.CharIDToTypeID("capp"),
                (int)App.CharIDToTypeID("Ordn"),
                (int)App.CharIDToTypeID("Trgt"));
            // The reference must be filled in before ExecuteActionGet, which returns the
            // descriptor it points to.
            dynamic result = App.ExecuteActionGet(actionReference);
            // Dividing by 72 gives a ratio, so a stored resolution of 144 returns 2.0.
            double res = (result
                                .GetObjectValue((int)App.StringIDToTypeID("unitsPrefs")))
                            .GetUnitDoubleValue((int)App.StringIDToTypeID
                                ("newDocPresetScreenResolution")) / 72;
            return res;
        }
    }
} 
