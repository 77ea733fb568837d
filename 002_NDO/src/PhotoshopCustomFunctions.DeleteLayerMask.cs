/*
 * Deletes the active layer's mask via Photoshop's action system, wrapping a mask-channel reference
 * in a descriptor and running it as a delete action.
 */
using UILibrary;
using System.Runtime.InteropServices;
using System.Windows;

namespace NDO
    {
        public partial class PhotoshopCustomFunctions
        {
            public static bool DeleteLayerMask()
                {
                    dynamic targetMaskDescriptor = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
                    dynamic targetMaskReference = UILibrary.EvvezoPSWrapper.GetActionReference();

                    // Targets the channel whose enumerated value is "mask".
                    targetMaskReference.PutEnumerated((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("mask"));
                    // The "null" key holds the action's target.
                    targetMaskDescriptor.PutReference((int)App.StringIDToTypeID("null"), targetMaskReference);

                    try
                        {
                            // No dialogs are shown, so the action runs without prompting.
                            App.ExecuteAction((int)App.StringIDToTypeID("delete"), targetMaskDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
                            return true;
                        }
                    catch (COMException)
                        {
                            // A failed action is reported as false rather than thrown.
                            return false;
                        }
                }
        }
    }
