/*
 * Reads properties of Photoshop layers through action references. A reference names the wanted
 * property and the layer, ExecuteActionGet resolves it, and the value is read from the result by
 * the same property key. GetIndex takes a reference built by the caller.
 */
using System.Text;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static string GetActiveLayerName()
        {
            dynamic layerNameResult;

            dynamic layerNameReference = EvvezoPSWrapper.GetActionReference();
            int propertyKey = (int)EvvezoPSWrapper.App.StringIDToTypeID("name");
            layerNameReference.putProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), propertyKey);

            int classKey = (int)EvvezoPSWrapper.App.StringIDToTypeID("layer");
            // The enumerated layer key picks the active layer rather than one named or indexed.
            layerNameReference.putEnumerated(classKey, (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));

            layerNameResult = EvvezoPSWrapper.App.ExecuteActionGet(layerNameReference).GetString(propertyKey);


            return layerNameResult;
        }

        public static int GetIndex(dynamic reference)
        {
            int propertyKey = (int)EvvezoPSWrapper.App.CharIDToTypeID("ItmI");
            // This adds the property to the caller's reference in place, so the reference must
            // already point at a layer and stays changed afterwards.
            reference.putProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), propertyKey);

            int layerIndex = EvvezoPSWrapper.App.ExecuteActionGet(reference).GetInteger(propertyKey);

            return layerIndex;
        }

    }
}
