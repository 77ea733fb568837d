/*
 * Deletes the vector mask of the currently targeted layer by building a reference to that mask,
 * wrapping it in an action descriptor and running a "delete" action without dialogs, returning
 * whether it succeeded.
 */
using UILibrary;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace NDO
{
	public partial class PhotoshopCustomFunctions
	{
        public static bool DeleteVectorMask()
		{
			dynamic idEvent = UILibrary.EvvezoPSWrapper.GetActionDescriptor();

			dynamic actionReference = UILibrary.EvvezoPSWrapper.GetActionReference();

			((dynamic)actionReference).PutEnumerated(
				 (int)App.StringIDToTypeID("path"),
				 (int)App.StringIDToTypeID("path"),
				 (int)App.StringIDToTypeID("vectorMask"));

			((dynamic)actionReference).PutEnumerated(
				 (int)App.StringIDToTypeID("layer"),
				 (int)App.StringIDToTypeID("ordinal"),
				 (int)App.StringIDToTypeID("targetEnum"));

			((dynamic)idEvent).PutReference(
				 (int)App.StringIDToTypeID("null"),
				actionReference);
			try
			{
				App.ExecuteAction(
				(int)App.StringIDToTypeID("delete"),
				idEvent,
				(int)EPsDialogModes.psDisplayNoDialogs);
				return true;
			}
			catch (COMException)
			{
				// Only a COMException is turned into false; other exception types still propagate
				// to the caller.
				return false;
			}
		}
	}
}
