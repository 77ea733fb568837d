/*
 * Reads the opacity of the item at a given index through Photoshop's action manager, by building
 * an action reference and fetching its descriptor.
 */
namespace NDO
{
    #region Using Directives

    using UILibrary;

    #endregion

    public partial class PhotoshopCustomFunctions
    {
        public static double GetOpacityByItemIndex(int _index)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();

            reference.putProperty((int)App.CharIDToTypeID("Prpr"), (int)App.StringIDToTypeID("opacity"));
            reference.putIndex((int)App.CharIDToTypeID("Lyr "), _index);
            // The fetched descriptor's opacity value is returned as a double.
            return App.ExecuteActionGet(reference).GetDouble((int)App.StringIDToTypeID("opacity"));

        }
    }
}
