/*
 * Finds the 1-based position of a path item with a given kind in a Photoshop document's path
 * collection through late-bound dynamic calls, returning -1 when none matches. Two overloads scan
 * forward, over the active document or a passed one, and the third scans the active document
 * backward.
 */
using System;
using System.IO.Compression;


namespace UILibrary
{    
    public partial class PhotoshopCustomFunctions
    {

        #region "PATH FUNCTIONS"
        public static int FirstPathIndexOf(int pathKind)
        {
            dynamic PathItems = EvvezoPSWrapper.App.ActiveDocument.PathItems;
            // The collection is indexed from 1, so the scan runs from 1 through Count inclusive.
            int i = 1;
            while (i <= PathItems.Count)
            {
                // Kind is cast to int so it can be compared with the caller's number.
                if ((int)PathItems[i].Kind == pathKind) { return i; }
                i++;
            }
            return -1;
        }
        /// <summary>
        /// Same forward scan over the given document instead of the active one.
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
            // With an empty collection the loop never runs.
            int i = PathItems.Count;
            while (i >= 1)
            {
                // Searches from the end, so the highest index with the requested kind is returned.
                if ((int)PathItems[i].Kind == pathKind) { return i; }
                i--;
            }
            // No path has that kind.
            return -1;
        }

        #endregion

        
    }
}
