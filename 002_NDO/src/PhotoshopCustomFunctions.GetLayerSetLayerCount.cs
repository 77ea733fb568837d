/*
 * Reads one integer from the currently targeted layer: it builds an action reference naming the
 * "NmbL" property, runs an action-get on that reference, and returns the integer found under the
 * same key.
 */
namespace NDO
{
    using Microsoft.CSharp.RuntimeBinder;
    using System.Runtime.CompilerServices;
    using UILibrary;

    public partial class PhotoshopCustomFunctions
    {
        public static int GetLayerSetLayerCount()
        {
            dynamic getActionReference = EvvezoPSWrapper.GetActionReference();

            int _charIdToTypeId = (int)App.CharIDToTypeID("Prpr");
            int _charIdToTypeId2 = (int)App.CharIDToTypeID("NmbL");
            getActionReference.PutProperty(_charIdToTypeId, _charIdToTypeId2);
            int _stringIdToTypeId = (int)App.StringIDToTypeID("layer");
            int _stringIdToTypeId3 = (int)App.StringIDToTypeID("ordinal");
            int _stringIdToTypeId2 = (int)App.StringIDToTypeID("targetEnum");
            // The "ordinal" and "targetEnum" pair picks the currently targeted layer, not a layer
            // chosen by name or index.
            getActionReference.putEnumerated(_stringIdToTypeId, _stringIdToTypeId3, _stringIdToTypeId2);

            // The key read here must match the property ID put into the reference on the earlier
            // line.
            int returnValue = App.ExecuteActionGet(getActionReference).GetInteger((int)App.CharIDToTypeID("NmbL"));

            return returnValue;
        }
    }
}
