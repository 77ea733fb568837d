/*
 * Sets the host application's ruler and type unit preferences by building an action descriptor
 * aimed at its unitsPrefs property and running a "set" action without dialogs, returning whether
 * that succeeded.
 */
using System.Runtime.InteropServices;

using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Both arguments go through CharIDToTypeID, so they are four-character char IDs, stored as
        /// values of the rulerUnits enumeration.
        /// </summary>
        public static bool SetAppUnits(string rulerUnits, string typeUnits)
        {
            // A COMException while building or executing the descriptor yields false instead of
            // propagating.
            try
            {
                dynamic desc = EvvezoPSWrapper.GetActionDescriptor();
                //builds a reference that you specify
                dynamic refference = EvvezoPSWrapper.GetActionReference();


                refference.PutProperty((int)App.StringIDToTypeID("property"), (int)App.StringIDToTypeID("unitsPrefs"));

                refference.PutEnumerated((int)App.StringIDToTypeID("application"), (int)App.StringIDToTypeID("ordinal"), (int)App.StringIDToTypeID("targetEnum"));
                // The "null" key holds the action's target: the unitsPrefs property of the current
                // application.
                desc.PutReference((int)App.StringIDToTypeID("null"), refference);

                dynamic unitsDesc = EvvezoPSWrapper.GetActionDescriptor();
                unitsDesc.PutEnumerated((int)App.StringIDToTypeID("rulerUnits"), (int)App.StringIDToTypeID("rulerUnits"), (int)App.CharIDToTypeID(rulerUnits));
                unitsDesc.PutEnumerated((int)App.StringIDToTypeID("typeUnits"), (int)App.StringIDToTypeID("rulerUnits"), (int)App.CharIDToTypeID(typeUnits));
                desc.PutObject((int)App.StringIDToTypeID("to"), (int)App.StringIDToTypeID("unitsPrefs"), unitsDesc);

                try
                {
                    // psDisplayNoDialogs keeps the action from prompting the user.
                    App.ExecuteAction((int)App.StringIDToTypeID("set"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
                    return true;
                }
                catch (COMException)
                {
                    return false;
                }
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
}
