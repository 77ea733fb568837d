using UILibrary;


namespace NDO
{
    /// <summary>
    /// This class contains some functions that don't work in Photoshop plugin library.
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {

        /// <summary>
        /// Load the transparency of the current layer as the selection.
        /// </summary>
        public static bool LoadTransparency()
        {
            dynamic idTranspEnum = EvvezoPSWrapper.GetActionDescriptor();
            dynamic w = EvvezoPSWrapper.GetActionReference();
            w.PutProperty((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("selection"));
            // The target is the selection property of the channel class, passed under the "null"
            // key.
            idTranspEnum.PutReference((int)App.StringIDToTypeID("null"), w);
            dynamic idRef2 = EvvezoPSWrapper.GetActionReference();
            idRef2.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("transparencyEnum"));
            // The transparency channel is the source, so "set" makes it the selection.
            idTranspEnum.PutReference((int)App.StringIDToTypeID("to"), idRef2);
            try
            {
                // Only this call is guarded. A COMException here means the editor refused, and it
                // is reported as false. Errors while building the descriptor still propagate.
                App.ExecuteAction((int)App.StringIDToTypeID("set"), idTranspEnum, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                //this happens if selection is empty
                return false;
            }
        }
    }
}
