/*
 * Builds Photoshop action references to a document, either the current target or one chosen by
 * position, and collects document names by walking positions upward. The builders return a fresh,
 * untyped reference for action calls, and the name walk relies on GetDocumentFullNameByIndex
 * returning null past the last document.
 */
using System.Collections;
using System.Windows.Interop;
using System.Windows.Forms;


namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Each call returns a new reference that names whichever document is targeted when it is
        /// used, not a fixed one.
        /// </summary>
        public static object GetDocumentReference()
        {
            #region latest code
            #region Get Reference on image
            dynamic documentReference = EvvezoPSWrapper.GetActionReference();

            ///    set class type to Document
            documentReference.putEnumerated(
                (int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"),
                (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"),
                (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));
            #endregion Get Reference on image
            return documentReference;
            #endregion latest code
        }

        /// <summary>
        /// index goes straight to PutIndex with no range check.
        /// </summary>
        public static object GetDocumentReferenceByIndex(int index)
        {
            #region latest code
            #region Get Reference on image
            dynamic documentReference = EvvezoPSWrapper.GetActionReference();
            
            /// set the reference class type to Document
            /// and its value by index, hence Instead of "Targt" I did "index"
            documentReference.PutIndex(
                (int)EvvezoPSWrapper.App.CharIDToTypeID("Dcmn"), index);
            #endregion Get Reference on image
            return documentReference;
            #endregion latest code
        }

        public static ArrayList GetDocumentNames() {
            var docList = new ArrayList();
            bool exist = true;
            int index = 0;
            // Lookups start at 1 because index is incremented first; with three documents, index 4
            // returns null and ends the loop with three names. With no documents the list comes
            // back empty.
            while(exist) {
                index++;
                var docName = GetDocumentFullNameByIndex(index);
                exist = (docName != null);
                if(exist) {
                    docList.Add(docName);
                }
            }
            return docList;
        }
    }
}
