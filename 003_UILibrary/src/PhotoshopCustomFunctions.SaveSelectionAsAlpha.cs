/*
 * Copies the active document's current selection into a new alpha channel by running a Photoshop
 * duplicate action, then returns that channel.
 */
using UILibrary;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.CompilerServices;

namespace UILibrary
{
	public partial class PhotoshopCustomFunctions
	{
		public static object SaveSelectionAsAlpha()
		{
			dynamic eventSaveAs = EvvezoPSWrapper.GetActionDescriptor();
			dynamic refSaveAsNull = EvvezoPSWrapper.GetActionReference();
			// The reference points at the selection property of the channel class, so duplicating
			// it produces a saved channel.
			refSaveAsNull.PutProperty((int)EvvezoPSWrapper.App.StringIDToTypeID("channel"), (int)EvvezoPSWrapper.App.StringIDToTypeID("selection"));
			eventSaveAs.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), refSaveAsNull);
			EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("duplicate"), eventSaveAs, (int)EPsDialogModes.psDisplayNoDialogs);
			// Indexing with Count treats the channel collection as 1-based and takes the last
			// channel, which is expected to be the new one.
			return EvvezoPSWrapper.App.ActiveDocument.Channels[EvvezoPSWrapper.App.ActiveDocument.Channels.Count];
		}
	}
}
