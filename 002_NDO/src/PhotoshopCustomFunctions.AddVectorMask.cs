/*
 * Builds a Photoshop make action that creates a vector mask from the currently targeted path, runs
 * it without dialogs, and returns whether it succeeded.
 */
using System.Runtime.InteropServices;

using UILibrary;


namespace NDO
{
	public partial class PhotoshopCustomFunctions
	{
		public static bool AddVectorMask()
		{
			var s = EvvezoPSWrapper.GetActionDescriptor();
			var o = EvvezoPSWrapper.GetActionReference();

			dynamic d = s;
			dynamic e = o;

			// The null key names the kind of object to create, a path.
			e.PutClass((int)App.StringIDToTypeID("path"));

			d.PutReference(
				(int)App.StringIDToTypeID("null"),
				e);

			dynamic r = EvvezoPSWrapper.GetActionReference();

			// The at key places the new path as the layer's vector mask.
			r.PutEnumerated(
							(int)App.StringIDToTypeID("path"),
							(int)App.StringIDToTypeID("path"),
							(int)App.StringIDToTypeID("vectorMask"));

			d.PutReference((int)App.StringIDToTypeID("at"), r);

			dynamic w = EvvezoPSWrapper.GetActionReference();

			// The ordinal targetEnum reference picks the currently targeted path as the source
			// shape.
			w.PutEnumerated(
							(int)App.StringIDToTypeID("path"),
							(int)App.StringIDToTypeID("ordinal"),
							(int)App.StringIDToTypeID("targetEnum"));

			d.PutReference((int)App.StringIDToTypeID("using"), w);


			try
			{
				App.ExecuteAction((int)App.StringIDToTypeID("make"), d, (int)EPsDialogModes.psDisplayNoDialogs);
				return true;
			}
			catch (COMException)
			{
				// A COMException from the action returns false instead of propagating.
				return false;
			}
		}
	}

}
