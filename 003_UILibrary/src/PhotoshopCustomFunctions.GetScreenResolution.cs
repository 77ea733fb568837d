/*
 * Reads Photoshop's new-document preset screen resolution from its unit preferences and returns it
 * divided by 72.
 */
namespace UILibrary
{
	public partial class PhotoshopCustomFunctions
	{
		public static double GetScreenResolution()
		{
			dynamic actionReference = EvvezoPSWrapper.GetActionReference();
			actionReference.PutEnumerated((int)EvvezoPSWrapper.App.CharIDToTypeID("capp"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));
			// For example, a stored resolution of 144 returns 2.0.
			return EvvezoPSWrapper.App.ExecuteActionGet(actionReference).GetObjectValue((int)EvvezoPSWrapper.App.StringIDToTypeID("unitsPrefs")).GetUnitDoubleValue((int)EvvezoPSWrapper.App.StringIDToTypeID("newDocPresetScreenResolution")) / 72;
		}
	}
}
