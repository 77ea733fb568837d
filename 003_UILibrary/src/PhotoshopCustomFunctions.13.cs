using System;
using System.IO.Compression;


namespace UILibrary
{    
    public partial class PhotoshopCustomFunctions
    {

        #region "PATH FUNCTIONS"
        /// <summary>
        /// Indexes are 1-based, as in the PathItems collection; -1 means no path has that kind.
        /// </summary>
        public static int FirstPathIndexOf(int pathKind)
        {
            dynamic PathItems = EvvezoPSWrapper.App.ActiveDocument.PathItems;
            int i = 1;
            while (i <= PathItems.Count)
            {
                if ((int)PathItems[i].Kind == pathKind) { return i; }
                i++;
            }
            return -1;
        }
        /// <summary>
        /// Same search, but on the given document instead of the active one.
        /// </summary>
        public static int FirstPathIndexOf(int pathKind, dynamic document)
        {
            dynamic PathItems = document.PathItems;
            int i = 1;
            while (i <= PathItems.Count)
            {
                if ((int)PathItems[i].Kind == pathKind) { return i; }
                i++;
            }
            return -1;
        }
        public static int LastPathIndexOf(int pathKind)
        {            
            dynamic doc = EvvezoPSWrapper.App.ActiveDocument;
            
            dynamic PathItems = doc.PathItems;
            int i = 1;
            while (i <= PathItems.Count)
            {
                // If paths 1 and 2 match and path 3 does not, this returns 2. A first path that
                // doesn't match gives 0.
                if ((int)PathItems[i].Kind != pathKind) { return i - 1; }
                i++;
            }
            // Every path has that kind, so the run ends with the last one.
            return i - 1;
        }

        #endregion

        
    }
}
