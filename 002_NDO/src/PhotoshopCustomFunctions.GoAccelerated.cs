using UILibrary;
namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
         /// <summary>
         /// Sends one set command through App without showing dialogs, requesting "accelerated"
         /// under the "performance" key; COM failures are ignored, so callers get no success
         /// signal.
         /// </summary>
         public static void GoAccelerated()
 {

 	#region var list
 	
 	 // desc holds the whole command: the target reference and the value object.
 	 dynamic desc = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
 	 dynamic reference = UILibrary.EvvezoPSWrapper.GetActionReference();
 	
 	#endregion

 	#region execut actionjson shit in c#

 	// The property is put first, then the enumerated target that owns it.
 	reference.PutProperty((int)(App.CharIDToTypeID("Prpr")), (int)(App.CharIDToTypeID("PbkO")));
 	reference.PutEnumerated((int)(App.CharIDToTypeID("capp")), (int)(App.CharIDToTypeID("Ordn")), (int)(App.CharIDToTypeID("Trgt")));

	desc.PutReference((int)(App.CharIDToTypeID("null")), reference);
	dynamic performanceDesc = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
	performanceDesc.PutEnumerated((int)(App.StringIDToTypeID("performance")), (int)(App.StringIDToTypeID("performance")), (int)(App.StringIDToTypeID("accelerated")));
	desc.PutObject((int)(App.CharIDToTypeID("T   ")), (int)(App.CharIDToTypeID("PbkO")), performanceDesc);
	
 	try
	{
		// A COMException is caught and dropped, so a failed set passes silently.
		App.ExecuteAction((int)(App.CharIDToTypeID("setd")), desc, (int)EPsDialogModes.psDisplayNoDialogs);
	}
 	catch (System.Runtime.InteropServices.COMException)
 	{
 	} 
	
	#endregion

 }


    }
}
