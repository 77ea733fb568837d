/*
 * Groups the layers currently targeted in Photoshop into a new layer group with the given name,
 * then returns whatever layer is active afterwards. It builds a "make" action descriptor and runs
 * it through the application's action interface.
 */
using UILibrary;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace NDO
{
    /// <summary>
    /// Photoshop automation utility methods.
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {
        public static object GroupSelected(String name)
        {
            var fromIndices = EvvezoPSWrapper.GetActionDescriptor();
            var fromRef = EvvezoPSWrapper.GetActionReference();

            // A class-only reference under "null" tells the make action to create a new layer
            // section.
            fromRef.PutClass((int)App.StringIDToTypeID("layerSection"));
            fromIndices.PutReference((int)App.StringIDToTypeID("null"), fromRef);

            var newGroupViaCopy = EvvezoPSWrapper.GetActionReference();
            // The ordinal target enumeration refers to the currently selected layers, which become
            // the group's contents.
            newGroupViaCopy.PutEnumerated((int)App.StringIDToTypeID("layer"),
                                           (int)App.StringIDToTypeID("ordinal"),
                                           (int)App.StringIDToTypeID("targetEnum"));
            fromIndices.PutReference((int)App.StringIDToTypeID("from"), newGroupViaCopy);

            //this creates a second ActionDescriptor called toIndices holding the name passed into the function,
            //and adds it to fromIndices under "using"
            var toIndices = EvvezoPSWrapper.GetActionDescriptor();
            toIndices.PutString((int)App.StringIDToTypeID("name"), name);
            fromIndices.PutObject((int)App.StringIDToTypeID("using"), (int)App.StringIDToTypeID("layerSection"), toIndices);

            try
            {
                // A COMException from the action is swallowed, so control falls through to the
                // return even when no group was made.
                App.ExecuteAction((int)App.StringIDToTypeID("make"), fromIndices, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch(System.Runtime.InteropServices.COMException)
            {
            }
            // This reads the document's active layer after the attempt.
            return App.ActiveDocument.ActiveLayer;
        }
    }
}
