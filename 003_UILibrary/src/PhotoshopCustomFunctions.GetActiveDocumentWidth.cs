/*
 * Asks Photoshop, through an action-get query, for the width property of the targeted document and
 * returns its unit value as a double.
 */
using System.Windows;
using System.Timers;
using System.Windows.Interop;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
		public static double GetActiveDocumentWidth() {
			int sID_width = (int) EvvezoPSWrapper.App.StringIDToTypeID("width");
			dynamic dRef = EvvezoPSWrapper.GetActionReference();
			dRef.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), sID_width);
			dRef.PutEnumerated(
				(int) EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"),
				(int) EvvezoPSWrapper.App.CharIDToTypeID("Ordn"),
				(int) EvvezoPSWrapper.App.CharIDToTypeID("Trgt")
			);
			dynamic result = EvvezoPSWrapper.App.ExecuteActionGet(dRef);
			// The same width ID that named the requested property keys the value in the returned
			// descriptor.
			return result.GetUnitDoubleValue(sID_width);
		}
    }
}
