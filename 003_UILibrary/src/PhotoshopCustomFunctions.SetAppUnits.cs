/*
 * Sets the running Photoshop application's ruler and type units in a single "set" action. A
 * reference points at the application's unitsPrefs property, a second descriptor carries both unit
 * values, and the action runs without dialogs. Returns true on success and false if any COM call
 * fails.
 */
using System.Runtime.InteropServices;

namespace UILibrary
{
	public partial class PhotoshopCustomFunctions
	{
		/// <summary>
		/// Both arguments go through CharIDToTypeID, so they must be char IDs of unit values, not
		/// string IDs.
		/// </summary>
		public static bool SetAppUnits(string rulerUnits, string typeUnits)
		{
			bool result;
			try
			{
				dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
				dynamic actionReference = EvvezoPSWrapper.GetActionReference();
				actionReference.PutProperty((int)EvvezoPSWrapper.App.StringIDToTypeID("property"), (int)EvvezoPSWrapper.App.StringIDToTypeID("unitsPrefs"));
				// The ordinal targetEnum form selects the current application as the target.
				actionReference.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("application"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
				actionDescriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), actionReference);
				dynamic actionDescriptor2 = EvvezoPSWrapper.GetActionDescriptor();
				actionDescriptor2.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("rulerUnits"), (int)EvvezoPSWrapper.App.StringIDToTypeID("rulerUnits"), (int)EvvezoPSWrapper.App.CharIDToTypeID(rulerUnits));
				// Type units use the rulerUnits enum type, the same as ruler units.
				actionDescriptor2.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("typeUnits"), (int)EvvezoPSWrapper.App.StringIDToTypeID("rulerUnits"), (int)EvvezoPSWrapper.App.CharIDToTypeID(typeUnits));
				actionDescriptor.PutObject((int)EvvezoPSWrapper.App.StringIDToTypeID("to"), (int)EvvezoPSWrapper.App.StringIDToTypeID("unitsPrefs"), actionDescriptor2);
				try
				{
					// Running with no dialogs keeps Photoshop from pausing for user input.
					EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("set"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
					result = true;
				}
				catch (COMException)
				{
					result = false;
				}
			}
			catch (COMException)
			{
				result = false;
			}
			return result;
		}
	}
}
