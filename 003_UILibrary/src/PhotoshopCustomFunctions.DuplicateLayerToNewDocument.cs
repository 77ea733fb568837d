/*
 * Makes a new Photoshop document, named by the caller, from a layer picked by name, by running a
 * "make" action through the wrapper's App. Returns true once the action runs and false if the COM
 * call throws.
 */
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32;

namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        public static bool DuplicateLayerToNewDocument(string _layerName, string _documentName)
        {
            try
            {
                // Duplicate layer to new document.
                dynamic desc22 = EvvezoPSWrapper.GetActionDescriptor();

                dynamic ref26 = EvvezoPSWrapper.GetActionReference();
                // The target is the document class rather than an existing document, so "make"
                // creates a new one.
                ref26.PutClass((int)EvvezoPSWrapper.App.StringIDToTypeID("document"));
                desc22.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("null"), ref26);
                desc22.PutString((int)EvvezoPSWrapper.App.StringIDToTypeID("name"), _documentName);

                dynamic ref27 = EvvezoPSWrapper.GetActionReference();
                // The source layer is found by its name, not by index or ID.
                ref27.PutName((int)EvvezoPSWrapper.App.StringIDToTypeID("layer"), _layerName);
                desc22.PutReference((int)EvvezoPSWrapper.App.StringIDToTypeID("using"), ref27);

                // No dialogs are shown, so the action never stops for user input.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("make"), desc22, (int)EPsDialogModes.psDisplayNoDialogs);

                return true;
            }
            catch (COMException)
            {
                // Only COM failures become false; any other exception still propagates.
                return false;
            }
        }
    }
}
