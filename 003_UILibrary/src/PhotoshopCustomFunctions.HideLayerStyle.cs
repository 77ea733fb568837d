using System;
using System.Dynamic;
using System.Runtime.InteropServices;

namespace UILibrary
{
    /// <summary>
    /// Class that contains methods that provide an additional way to accomplish the same tasks that Photoshop scripts already did
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Method that 'hides' layer styling by shoving an Action Script in the mouth of Photoshop
        /// </summary>
        /// <returns>True if Photoshop accepted the command, false if it raised a COM error</returns>
        public static bool HideLayerStyle()
        {
            // Get references to C# objects that we will use in our hack-rific version of Action Script
            dynamic ad = EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionList = EvvezoPSWrapper.GetActionList();
            dynamic actionReference = EvvezoPSWrapper.GetActionReference();

            // Put the various bits of our Action Script command in the appropriate objects
            actionReference.PutClass((int)EvvezoPSWrapper.App.StringIDToTypeID("layerEffects"));
            // Added after the class, this part names the container, so the effects are those of
            // the currently targeted layer.
            actionReference.PutEnumerated((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), (int)EvvezoPSWrapper.App.StringIDToTypeID("ordinal"), (int)EvvezoPSWrapper.App.StringIDToTypeID("targetEnum"));
            actionList.PutReference(actionReference);
            // The hide command reads its target from the list under the "null" key.
            ad.PutList((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), actionList);

            // Finally, send the whole thing off to Photoshop (3 = display no dialogs)
            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("hide"), ad, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                // Only COM errors become false; other exceptions still reach the caller.
                return false;
            }
            
        } 
    }
}
