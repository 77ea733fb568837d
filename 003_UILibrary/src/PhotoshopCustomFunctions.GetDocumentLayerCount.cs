namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {

        public static int GetDocumentLayerCount()
        {
            var actionRef = EvvezoPSWrapper.GetActionReference();
            actionRef.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.CharIDToTypeID("NmbL"));
            // Targets the currently active document rather than one chosen by index or name.
            actionRef.putEnumerated((int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));
            // The key read back must match the property requested above.
            return EvvezoPSWrapper.App.ExecuteActionGet(actionRef).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("NmbL"));
        }
    }
}
