namespace NDO
{
    public class PhotoshopCustomFunctions
    {
        private static dynamic App { get { return UILibrary.EvvezoPSWrapper.PS; } }

        public static int GetDocumentLayerCount()
        {
            var actionRef = UILibrary.EvvezoPSWrapper.GetActionReference();
            actionRef.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("NmbL"));
            // Targets the currently active document rather than one chosen by index or name.
            actionRef.putEnumerated((int)App.CharIDToTypeID("Dcmn"), (int)App.CharIDToTypeID("Ordn"), (int)App.CharIDToTypeID("Trgt"));
            // The key read back must match the property requested above.
            return App.ExecuteActionGet(actionRef).GetInteger((int)App.CharIDToTypeID("NmbL"));
        }
    }
}
