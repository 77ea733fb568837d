/*
 * Runs Photoshop's paste action without anti-aliasing or dialogs, returning whether it succeeded.
 */
using UILibrary;
using System.Runtime.InteropServices;


namespace NDO
{
	public partial class PhotoshopCustomFunctions
	{
		public static bool Paste()
		{
			dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
			desc.PutEnumerated((int)App.StringIDToTypeID("antiAlias"), (int)App.StringIDToTypeID("antiAliasType"), (int)App.StringIDToTypeID("antiAliasNone"));
			try
			{
				App.ExecuteAction((int)App.StringIDToTypeID("paste"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
				return true;
			}
			catch (COMException)
			{
				// Only COM failures from the paste become false; other exception types still
				// propagate to the caller.
				return false;
			}
		}

	}
}
