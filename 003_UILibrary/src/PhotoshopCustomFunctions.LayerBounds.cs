/*
 * Compares a layer's bounds, ordered left, top, right, bottom, with the active document's width
 * and height read through EvvezoPSWrapper.App. Each method catches only COMException and then
 * gives a fixed fallback answer: false, "within", or all-false flags.
 */
using System;

//Use these functions for calls that Plain Old COM Interop has trouble translating

namespace UILibrary
{
	public partial class PhotoshopCustomFunctions
	{
		public static bool IsSizeOfDocument()
		{
			try
			{
				Array bounds = EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Bounds as Array;
				
				double docWidth = EvvezoPSWrapper.App.ActiveDocument.Width;
				double docHeight = EvvezoPSWrapper.App.ActiveDocument.Height;
				
				// Compares text forms, so each bound must print exactly like 0 or like the
				// document size; a layer at (0,0,800,600) in an 800x600 document returns true.
				if (bounds.GetValue(0).ToString() != "0" ||
					bounds.GetValue(1).ToString() != "0" ||
					bounds.GetValue(2).ToString() != docWidth.ToString() ||
					bounds.GetValue(3).ToString() != docHeight.ToString())
				{
					return false;
				}
				
				return true;
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return false;
			}
		}

		public static string GetBoundsStringID(Array bounds)
		{
			try
			{
				double docWidth = EvvezoPSWrapper.App.ActiveDocument.Width;
				double docHeight = EvvezoPSWrapper.App.ActiveDocument.Height;

				// Unboxing casts need boxed doubles; any other element type throws
				// InvalidCastException, which is not caught here.
				double left = (double)bounds.GetValue(0);
				double top = (double)bounds.GetValue(1);
				double right = (double)bounds.GetValue(2);
				double bot = (double)bounds.GetValue(3);

				// Overflow is tested first, so bounds (-5,0,100,50) in a 100x50 document give
				// "exceeds", not "matches".
				if (left < 0 || top < 0 || right > docWidth || bot > docHeight)
				{
					if(left < 0 && top < 0 && right > docWidth && bot > docHeight)
						return "exceedsAll";

					return "exceeds";
				}
				else if (left == 0 || top == 0 || right == docWidth || bot == docHeight)
				{
					// "matchesAll" needs all four edges on the document edges, while one shared
					// edge is enough for "matches".
					if (left == 0 && top == 0 && right == docWidth && bot == docHeight)
						return "matchesAll";

					return "matches";
				}

				return "within";
			}
			catch (System.Runtime.InteropServices.COMException)
			{
				return "within";
			}
		}

		public static bool[] GetBoundsType()
		{
			// The flags stay false if a COM call fails, so a failure looks the same as a layer
			// that is inside the document.
			bool[] boundsType = new bool[4]; // [0] == left | [1] == top | [2] == right | [3] == bottom

			try
			{
				Array bounds = EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Bounds as Array;

				double docWidth = EvvezoPSWrapper.App.ActiveDocument.Width;
				double docHeight = EvvezoPSWrapper.App.ActiveDocument.Height;

				double left = (double)bounds.GetValue(0);
				double top = (double)bounds.GetValue(1);
				double right = (double)bounds.GetValue(2);
				double bot = (double)bounds.GetValue(3);

				boundsType[0] = (left < 0) ? true : false;
				boundsType[1] = (top < 0) ? true : false;
				boundsType[2] = (right > docWidth) ? true : false;
				boundsType[3] = (bot > docHeight) ? true : false;
			}
			catch (System.Runtime.InteropServices.COMException){}

			return boundsType;
		}
	}
}
