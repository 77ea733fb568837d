/*
 * Runs Photoshop actions through App.ExecuteAction with dialogs suppressed, returning false on a
 * COMException instead of letting it propagate.
 */
using UILibrary;
using System.Runtime.InteropServices;

namespace NDO
{
	public partial class PhotoshopCustomFunctions
	{
		public static bool SelectTool(string name)
		{
			dynamic descriptor = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
			dynamic reference = UILibrary.EvvezoPSWrapper.GetActionReference();

			// The tool is referenced by class, using the type ID of the given string ID, and set
			// as the action's "null" target.
			reference.PutClass((int) App.StringIDToTypeID(name));
			descriptor.PutReference((int) App.StringIDToTypeID("null"), reference);

			try
			{
				App.ExecuteAction((int) App.StringIDToTypeID("select"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
				return true;
			}
			catch (COMException)
			{
				return false;
			}
		}

		public static void CutLayerStyle()
		{
			// Copying comes first so the style is captured before it is cleared.
			CopyLayerStyle();
			ClearLayerStyle();
		}

		public static bool CopyLayerStyle()
		{
			try
			{
				App.ExecuteAction((int) App.StringIDToTypeID("copyEffects"), null, (int)EPsDialogModes.psDisplayNoDialogs);
				return true;
			}
			catch (COMException)
			{
				return false;
			}
		}
	}
}
