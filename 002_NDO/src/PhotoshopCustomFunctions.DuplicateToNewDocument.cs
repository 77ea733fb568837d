/*
 * Duplicates a Photoshop document through the action manager: a reference picks the source
 * document, a descriptor carries it with the new name and merged flag, and the duplicate action
 * runs on it, returning the active document or null on COM failure.
 */
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    { 


        public static dynamic DuplicateToNewDocument(string _document, string _name, bool _merged)
        {
            //Photoshop Duplicate From SO: http://stackoverflow.com/questions/16735119/photoshop-duplicate-layers-to-new-image-in-c-sharp-script
            try
            {                               
                dynamic toRef = EvvezoPSWrapper.GetActionDescriptor();
                dynamic fromRef = EvvezoPSWrapper.GetActionReference();

                fromRef.PutEnumerated((int)App.StringIDToTypeID("document"),
                    (int)App.StringIDToTypeID("ordinal"),
                    (int)App.StringIDToTypeID(_document));
                // The "null" key holds the object the action works on, here the source document
                // reference.
                toRef.PutReference((int)App.StringIDToTypeID("null"), fromRef);
                toRef.PutString((int)App.StringIDToTypeID("name"), _name);
                toRef.PutBoolean((int)App.StringIDToTypeID("merged"), _merged);

                // Running without dialogs keeps Photoshop from prompting the user.
                App.ExecuteAction((int)App.StringIDToTypeID("duplicate"), toRef, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Callers must check for null.
                return null;
            }
            // After a COMException nothing was duplicated and null is returned above, so the
            // active document here is always the copy.
            return App.ActiveDocument;

        }
    }
}
