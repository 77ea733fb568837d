/*
 * Scans a document's path items by 1-based position for one whose Kind equals pathKind, returning
 * that position or -1 when none match.
 */
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;

namespace NDO
{
	public partial class PhotoshopCustomFunctions
	{
		public static int FirstPathIndexOf(int pathKind)
		{
			dynamic _dynamic = PhotoshopCustomFunctions.App.ActiveDocument.PathItems;
			int num = 1;
			while (_dynamic.Count >= num)
			{
				if ((int)_dynamic[num].Kind == pathKind)
				{
					return num;
				}
				num++;
			}
			return -1;
		}

		public static int FirstPathIndexOf(int pathKind, dynamic document)
		{
			// Same forward scan, but over the given document rather than the active one.
			dynamic _dynamic = document.PathItems;
			int num = 1;
			while (_dynamic.Count >= num)
			{
				if ((int)_dynamic[num].Kind == pathKind)
				{
					return num;
				}
				num++;
			}
			return -1;
		}

		public static int LastPathIndexOf(int pathKind)
		{
			dynamic _dynamic = PhotoshopCustomFunctions.App.ActiveDocument.PathItems;
			// Counting down from Count returns the highest match; kinds [2,1,2] with pathKind 2
			// give 3.
			int num = _dynamic.Count;
			while (num >= 1)
			{
				if ((int)_dynamic[num].Kind == pathKind)
				{
					return num;
				}
				num--;
			}
			return -1;
		}
	}
}
