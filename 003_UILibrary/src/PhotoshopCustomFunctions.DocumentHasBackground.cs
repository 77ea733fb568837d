using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DocumentHasBackground()
        {
            dynamic r = EvvezoPSWrapper.GetActionReference();
            // The property goes in before the layer reference so only that flag is fetched.
            r.PutProperty((int)EvvezoPSWrapper.App.CharIDToTypeID("Prpr"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Bckg"));
            int property = (int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr ");
            int type = (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn");
            int value = (int)EvvezoPSWrapper.App.CharIDToTypeID("Back");
            r.PutEnumerated(property, type, value);

            try
            {
                return EvvezoPSWrapper.App.ExecuteActionGet(r).GetBoolean((int)EvvezoPSWrapper.App.CharIDToTypeID("Bckg"));
            }
            catch(COMException)
            {
                // A COMException from the query is reported as no background rather than thrown.
                return false;
            }
        }



        public static string GetLayerType(int _index,int _property)
        {
            dynamic r = EvvezoPSWrapper.GetActionReference();
            r.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), _index);
             // _property names the enumerated key; its value comes back as a numeric ID and is
             // converted to a string ID.
             return EvvezoPSWrapper.App.TypeIDToStringID(EvvezoPSWrapper.App.ExecuteActionGet(r).GetEnumerationValue(_property));
        }
    }
}
