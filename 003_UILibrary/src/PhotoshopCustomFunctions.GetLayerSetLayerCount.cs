using System.Windows.Forms;
using System.Windows.Interop;
using System.Media;
using System.Collections.Concurrent;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Gets the number of layers in the active layer set
        /// </summary>
        public static int GetLayerSetLayerCount()
        {
            // get an action reference
            dynamic aDoc = EvvezoPSWrapper.GetActionReference();

            // get the CID numbers
            aDoc.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.CharIDToTypeID("NmbL"));
            // The property is added first, then the element that owns it. The ordinal target entry
            // points the request at whichever layer or group is currently targeted, not at a fixed
            // index.
            aDoc.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            
            // get the current count
            return EvvezoPSWrapper.App.ExecuteActionGet(aDoc).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("NmbL"));
        }

    }
}
