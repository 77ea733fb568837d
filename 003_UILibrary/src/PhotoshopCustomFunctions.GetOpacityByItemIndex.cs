/*
 * Reads one layer's opacity from Photoshop by building an action reference, addressing the layer
 * by index, and running an action get.
 */
namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static double GetOpacityByItemIndex(int _index)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            // The property put here must match the key read back on the returned descriptor.
            reference.putProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.StringIDToTypeID("opacity"));
            reference.putIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), _index);
            return EvvezoPSWrapper.App.ExecuteActionGet(reference).GetDouble((int)EvvezoPSWrapper.App.StringIDToTypeID("opacity"));
        }
    }
}
