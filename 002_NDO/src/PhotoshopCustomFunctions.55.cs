using UILibrary;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DocumentHasBackground()
        {
            dynamic r = UILibrary.EvvezoPSWrapper.GetActionReference();
            // The property goes in before the layer reference so only that flag is fetched.
            r.PutProperty((int)App.CharIDToTypeID("Prpr"), (int)App.CharIDToTypeID("Bckg"));
            int property = (int)App.CharIDToTypeID("Lyr ");
            int type = (int)App.CharIDToTypeID("Ordn");
            int value = (int)App.CharIDToTypeID("Back");
            r.PutEnumerated(property, type, value);

            try
            {
                return App.ExecuteActionGet(r).GetBoolean((int)App.CharIDToTypeID("Bckg"));
            }
            catch(COMException)
            {
                // A COMException from the query is reported as no background rather than thrown.
                return false;
            }
        }



        public static string GetLayerType(int _index,int _property)
        {
            dynamic r = UILibrary.EvvezoPSWrapper.GetActionReference();
            r.PutIndex((int)App.CharIDToTypeID("Lyr "), _index);
             // _property names the enumerated key; its value comes back as a numeric ID and is
             // converted to a string ID.
             return App.TypeIDToStringID(App.ExecuteActionGet(r).GetEnumerationValue(_property));
        }
    }
}
