
/*
 * Turns a blend mode value into a lowercase string ID, and empties the active document by
 * selecting everything, clearing it, then deselecting.
 */
namespace UILibrary
{
	public partial class PhotoshopCustomFunctions
	{
		public static string BlendModeEnumToStringID(dynamic blendMode)
		{
			try
			{
				// Each comparison casts the dynamic value to int. If it can't be cast, the binder
				// exception jumps to the catch, which returns the value's own text.
				if ((int)blendMode == (int)EPsBlendMode.psNormalBlend) return "normal";
				if ((int)blendMode == (int)EPsBlendMode.psOverlay) return "overlay";
				if ((int)blendMode == (int)EPsBlendMode.psSoftLight) return "softLight";
				if ((int)blendMode == (int)EPsBlendMode.psHardLight) return "hardLight";
				if ((int)blendMode == (int)EPsBlendMode.psVividLight) return "vividLight";
				if ((int)blendMode == (int)EPsBlendMode.psLinearLight) return "linearLight";


				// Any other numeric mode outside these six falls back to normal.
				return "normal";
			}
			catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException)
			{
				return blendMode.ToString();
			}

		}
		public static void ClearAll()
		{
			//it doesnt trigger a selectionChanged if you clear all while nothing is selected

			//already an issue in photoshop in general

			EvvezoPSWrapper.App.ActiveDocument.Selection.SelectAll();
			// SelectAll must come first so that Clear covers the whole canvas rather than only the
			// previous selection.
			EvvezoPSWrapper.App.ActiveDocument.Selection.Clear();
			EvvezoPSWrapper.App.ActiveDocument.Selection.Deselect();
		}
	}
}
