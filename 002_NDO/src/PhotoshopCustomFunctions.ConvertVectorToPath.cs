using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Windows;
using UILibrary;

namespace NDO{
	public partial class PhotoshopCustomFunctions {
		// Using a photoshop action
		// https://www.variablelabs.com/converting-paths-to-and-from-vector-masks-using-actions-in-photoshop/
		public static dynamic ConvertVectorToPath(string name) {
			dynamic actionDescriptor = EvvezoPSWrapper.GetActionDescriptor();
			dynamic actionReference = EvvezoPSWrapper.GetActionReference();
			
			actionReference.PutClass((int)App.StringIDToTypeID("path"));
			actionDescriptor.PutReference((int)App.StringIDToTypeID("null"), actionReference);
			
			dynamic actionReference3 = EvvezoPSWrapper.GetActionReference();
			// The reference chains the vector mask onto the target layer, so the new path is
			// copied from the current layer's mask.
			actionReference3.PutEnumerated((int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("path"), (int)App.StringIDToTypeID("vectorMask"));
			actionReference3.PutEnumerated((int)App.StringIDToTypeID("layer"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
			actionDescriptor.PutReference((int)App.StringIDToTypeID("from"), actionReference3);
			actionDescriptor.PutString((int)App.StringIDToTypeID("name"), name);
			try {
				// Only the duplicate-name cancel is swallowed; any other COMException propagates.
				App.ExecuteAction((int)App.StringIDToTypeID("make"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
			} catch (COMException e) when (unchecked((uint)e.ErrorCode) == 0x8007274C) {
				// This is the only way to handle having the dialog shown if there's a duplicate path. >_<
				// Pressing okay on the modal dialog results in a user cancelled editing an action error 8007274C
			}
			// After a swallowed error this index may select an existing path rather than one
			// called name.
			return App.ActiveDocument.PathItems[LastPathIndexOf(1)];
		}
	}
}
