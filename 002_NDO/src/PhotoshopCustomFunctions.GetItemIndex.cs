using System;


using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        //Helper function to get the layer slot that is being selected in photoshop. Uses the Action Manager instead of AM wrapper
        public static int GetItemIndexOfActiveLayer()
        {
            dynamic reference1 = EvvezoPSWrapper.GetActionReference();
            // Ordinal with targetEnum points the reference at whichever layer is currently
            // targeted, not at a fixed layer.
            reference1.putEnumerated((int)App.StringIDToTypeID("layer"),
                (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
            dynamic layer = App.ExecuteActionGet(reference1);
            // Read the item index from the returned layer descriptor.
            return layer.GetInteger((int)App.CharIDToTypeID("ItmI"));
        }

        //Helper function to get the layer slot for a given name. Uses the Action Manager instead of AM wrapper
        public static int GetItemIndexByName(string _name)
        {
            dynamic actionRef = EvvezoPSWrapper.GetActionReference();
            // The layer is looked up by its name alone.
            actionRef.putName((int)App.StringIDToTypeID("layer"), _name);
            dynamic layer = App.ExecuteActionGet(actionRef);
            return layer.GetInteger((int)App.CharIDToTypeID("ItmI"));
        }
    }
}
