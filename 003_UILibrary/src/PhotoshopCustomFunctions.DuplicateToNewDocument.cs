/*
 * Duplicates a Photoshop document through the action manager. A descriptor names the source
 * document, the copy's name and whether layers are merged. The duplicate action then runs without
 * dialogs, and the active document is returned.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static dynamic DuplicateToNewDocument(string _document, string _name, bool _merged)
        {
            try
            {
                dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();
                dynamic reference = EvvezoPSWrapper.GetActionReference();
                // _document goes through StringIDToTypeID and is stored as the enumerated value
                // under the ordinal type, so it must be an ordinal string ID, not a document's
                // name.
                reference.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("document"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID(_document));
                descriptor.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), reference);
                descriptor.PutString((int)EvvezoPSWrapper.App.StringIDToTypeID("name"), _name);
                descriptor.PutBoolean((int)EvvezoPSWrapper.App.StringIDToTypeID("merged"), _merged);
                // psDisplayNoDialogs keeps Photoshop from prompting, so the call runs unattended.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("duplicate"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (System.Runtime.InteropServices.COMException) { return null; }
            // If the duplicate fails, this returns null, so callers cannot mistake the source
            // for the copy.
            return EvvezoPSWrapper.App.ActiveDocument;
        }
    }
}
