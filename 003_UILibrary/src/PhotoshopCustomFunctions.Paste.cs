namespace UILibrary
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Photoshop specific custom functions that must be written in C# since they are unavailable via JScript and VBScript.
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Pastes clipboard in place (Paste Into in Photoshop CC 2014.0).
        /// </summary>
        /// <returns> If error, returns False.</returns>
        public static bool Paste()
        {
            dynamic desc3 = EvvezoPSWrapper.GetActionDescriptor();

            // Anti-aliasing is set to none so pasted edges stay hard rather than blended.
            desc3.PutEnumerated(
                (int)EvvezoPSWrapper.App.StringIDToTypeID("antiAlias"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("antiAliasType"),
                (int)EvvezoPSWrapper.App.StringIDToTypeID("antiAliasNone"));
            
            try
            {
                // No dialogs are shown, so the paste never waits for input. Only a COMException
                // becomes false; other exceptions still propagate.
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("paste"), desc3, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException)
            {
                // Return if error
                return false;
            }

            return true;
        }
    }
}
