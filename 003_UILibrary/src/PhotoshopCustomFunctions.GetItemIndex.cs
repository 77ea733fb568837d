/*
 * Looks up a layer's item index through action references. Each method builds a reference to one
 * layer, runs an action get on it, and reads the integer stored under the "ItmI" key. One method
 * targets the active layer and the other finds a layer by name.
 */
using System.Web.Script.Serialization;

using System.Windows.Shell;


using System.Windows;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {

        public static int GetItemIndexOfActiveLayer()
        {
		        var objRef = EvvezoPSWrapper.GetActionReference();
		        // The ordinal targetEnum form picks whichever layer is currently targeted, so no
		        // name or index is needed.
		        objRef.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
		        int currentLayerIndex = EvvezoPSWrapper.App.ExecuteActionGet(objRef).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("ItmI"));
                return currentLayerIndex;
            
        }

        public static int GetItemIndexByName(string _name)
        {
		        var objRef = EvvezoPSWrapper.GetActionReference();
		        // Here the layer is picked by its name, so the result depends on the exact string
		        // passed in.
		        objRef.PutName((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), _name);
		        int layerIndex = EvvezoPSWrapper.App.ExecuteActionGet(objRef).GetInteger((int)EvvezoPSWrapper.App.CharIDToTypeID("ItmI"));
                return layerIndex;
            
        }
    }
}
