/*
 * Finds the group that encloses a Photoshop layer by reading each layer's layerSection value
 * through the wrapper's action API, scanning upward in index from the given layer. A depth counter
 * goes up on each section end marker and down on each section start marker. The first start marker
 * seen at depth zero is the parent, returned as a layer ID or as an index. Two methods first shift
 * the index down by one when the document has a background, and all three return -1 if a lookup
 * throws or the scan passes index 999.
 */
using System.Web.Script.Serialization;
using System.Drawing.Imaging;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// isLayerSet starts the depth at one, so when the layer is itself a group its own start
        /// marker at the scan start is consumed rather than returned as the parent.
        /// </summary>
        public static int GetActiveLayerParentID(int index, bool isLayerSet)
        {
            if (DocumentHasBackground())
            {
                index -= 1;
            }

            int levelCounter = isLayerSet ? 1 : 0;

            // Fixed bound on the scan: a parent marker beyond index 999 is never reached, so the
            // method returns -1.
            int maxStackBottom = 999;

            int maxStackTop = index;
            string layerSection;
            for (int i = maxStackTop; i <= maxStackBottom; i++)
            {
                try
                {
                    layerSection = GetLayerSectionByIndex(i);
                }
                catch
                {

                    // Any exception from the property query ends the search with -1 instead of
                    // propagating to the caller.
                    return -1;
                }

                // Example with isLayerSet false, scanning a normal layer, then end, start, start:
                // the depth goes 0, 1, 0, and the ID at the fourth index is returned because the
                // first start only closed a nested group.
                if (layerSection == "layerSectionEnd")
                {
                    levelCounter++;
                }
                else if (layerSection == "layerSectionStart" && levelCounter > 0)
                {
                    levelCounter--;
                }
                else if (layerSection == "layerSectionStart" && levelCounter == 0)
                {
                    return GetLayerIDByItemIndex(i);
                }
            }
            return -1;
        }
        public static int GetParentIDFromID(int id, bool isLayerSet)
        {
            // The ID is turned into an item index first, and the scan then matches
            // GetActiveLayerParentID.
            int index = GetItemIndexByLayerID(id);

            if (DocumentHasBackground())
            {
                index -= 1;
            }

            int levelCounter = isLayerSet ? 1 : 0;

            int maxStackBottom = 999;

            int maxStackTop = index;
            string layerSection;
            for (int i = maxStackTop; i <= maxStackBottom; i++)
            {
                try
                {
                    layerSection = GetLayerSectionByIndex(i);
                }
                catch
                {

                    return -1;
                }

                if (layerSection == "layerSectionEnd")
                {
                    levelCounter++;
                }
                else if (layerSection == "layerSectionStart" && levelCounter > 0)
                {
                    levelCounter--;
                }
                else if (layerSection == "layerSectionStart" && levelCounter == 0)
                {
                    return GetLayerIDByItemIndex(i);
                }
            }
            return -1;
        }

        /// <summary>
        /// No background adjustment is made here, and the parent's index i is returned instead of
        /// its ID.
        /// </summary>
        public static int GetParentIndexByIndex(int index, bool isLayerSet)
        {
            int levelCounter = isLayerSet ? 1 : 0;

            int maxStackBottom = 999;

            int maxStackTop = index;
            string layerSection;
            for (int i = maxStackTop; i <= maxStackBottom; i++)
            {
                try
                {
                    layerSection = GetLayerSectionByIndex(i);
                }
                catch
                {

                    return -1;
                }

                if (layerSection == "layerSectionEnd")
                {
                    levelCounter++;
                }
                else if (layerSection == "layerSectionStart" && levelCounter > 0)
                {
                    levelCounter--;
                }
                else if (layerSection == "layerSectionStart" && levelCounter == 0)
                {
                    return i;
                }
            }
            return -1;
        }

        public static string GetLayerSectionByIndex(int index)
        {
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();

            // The reference requests only the layerSection property of the layer at the given
            // index, so ExecuteActionGet returns just that value.
            actionReference.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection"));
            actionReference.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), index);

            // The enumeration comes back as a type ID and is converted to its string form, which
            // the scans compare with layerSectionStart and layerSectionEnd.
            return (string)
                EvvezoPSWrapper.App.TypeIDToStringID(
                    EvvezoPSWrapper.App.ExecuteActionGet(actionReference).GetEnumerationValue((int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection")));
            
        }

    }
}
