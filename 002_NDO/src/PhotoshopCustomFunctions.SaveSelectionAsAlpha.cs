using UILibrary;
namespace NDO
{
    using System.Runtime.Versioning;
    using System.Windows.Interop;

    // These functions per their names run custom photoshop Java scripts and can return
    // the output of the scripts as well.
    public partial class PhotoshopCustomFunctions
    {
        // Saves the active selection as a new alpha channel and returns that channel.
        public static dynamic SaveSelectionAsAlpha() {
            dynamic desc4 = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic ref5 = UILibrary.EvvezoPSWrapper.GetActionReference();

            // Reference the current selection channel
            ref5.PutProperty((int)App.StringIDToTypeID("channel"), (int)App.StringIDToTypeID("selection"));

            // The "null" key holds the target the duplicate action operates on.
            desc4.PutReference((int)App.StringIDToTypeID("null"), ref5);

            // Duplicate the selection as a new channel of the current document, without dialogs (3)
            App.ExecuteAction((int)App.StringIDToTypeID("duplicate"), desc4, (int)EPsDialogModes.psDisplayNoDialogs);
            // The duplicate is appended as the last channel, and the document's channel collection
            // is 1-based, so Count indexes the channel just created.
            return App.ActiveDocument.Channels[App.ActiveDocument.Channels.Count];

        }

    }
}
