/*
 * Creates a named Channel Mixer adjustment layer through a Photoshop "make" action. Descriptors
 * are built from the inside out, then run; a COM failure becomes a false result.
 */
using UILibrary;
using System.Runtime.InteropServices;


namespace NDO
{
	partial class AdjustmentLayers
	{
		
		public static bool MakeChannelMixer(string _name, bool _monochromatic, double _red)
		{
			dynamic desc1 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
			dynamic ref1 = UILibrary.EvvezoPSWrapper.GetActionReference();
			// The reference names the class to create, not an existing layer, and serves as the
			// action target.
			ref1.PutClass((int)((dynamic)App).StringIDToTypeID("adjustmentLayer"));
			desc1.PutReference((int)((dynamic)App).StringIDToTypeID("null"), ref1);
			dynamic desc2 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
			desc2.PutString((int)((dynamic)App).StringIDToTypeID("name"), _name);
			dynamic desc3 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
			desc3.PutEnumerated((int)((dynamic)App).StringIDToTypeID("presetKind"), (int)((dynamic)App).StringIDToTypeID("presetKindType"), (int)((dynamic)App).StringIDToTypeID("presetKindCustom"));
			desc3.PutBoolean((int)((dynamic)App).StringIDToTypeID("monochromatic"), _monochromatic);
			dynamic desc4 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
			// Only the red term of the gray channel matrix is set, in percent; for example, 100
			// means red fully feeds gray.
			desc4.PutUnitDouble((int)((dynamic)App).StringIDToTypeID("red"), (int)((dynamic)App).StringIDToTypeID("percentUnit"), _red);
			desc3.PutObject((int)((dynamic)App).StringIDToTypeID("gray"), (int)((dynamic)App).StringIDToTypeID("channelMatrix"), desc4);
			desc2.PutObject((int)((dynamic)App).StringIDToTypeID("type"), (int)((dynamic)App).StringIDToTypeID("channelMixer"), desc3);
			// Final nesting is desc4 inside desc3, desc3 inside desc2, and desc2 inside desc1.
			desc1.PutObject((int)((dynamic)App).StringIDToTypeID("using"), (int)((dynamic)App).StringIDToTypeID("adjustmentLayer"), desc2);
			// The action runs with dialogs suppressed, so it never waits for user input.
			try
			{
				((dynamic)App).ExecuteAction((int)((dynamic)App).StringIDToTypeID("make"), desc1, (int)EPsDialogModes.psDisplayNoDialogs);
				return true;
			}
			catch (COMException)
			{
				// Only COM errors map to false; any other exception still propagates.
				return false;
			}
		}
	}
}
