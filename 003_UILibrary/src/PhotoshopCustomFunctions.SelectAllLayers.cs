using System.Linq;
using System.Xml.Serialization;
using System.Windows;
using System.Windows.Controls;
using System.Web.Configuration;
using System.Web.Script.Serialization;
using System.Web;
using System.Runtime.InteropServices;


namespace UILibrary
{
    /// <summary>
    /// This class has custom functions for Photoshop
    /// Most EvvezoPSWrapper has direct translation from ScriptingListener.plugin and action descriptor code generated through Evvezo implementation script.
    /// Some functions - don't, since we're unable to use the specific functions with the add-in architecture, and have to manually code the workarounds.  
    /// I put those functions related to these issues in this class for clarity and organization.
    /// </summary>
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Selects all the layers.  Returns true if execution was successful. Returns false otherwise.
        /// 
        /// algorithm from http://www.ps-scripts.com/f/viewtopic.php?t=1346
        /// 
        /// 
        /// function selectAllLayers() {
        ///var ref = new ActionReference();
        ///ref.putEnumerated( charIDToTypeID('Lyr '), charIDToTypeID('Ordn'), charIDToTypeID('Trgt') );
        ///var desc = new ActionDescriptor();
        ///desc.putReference( charIDToTypeID( "null" ), ref );
        /// try { executeAction( stringIDToTypeID( "selectAllLayers" ), desc, DialogModes.NO ); } catch(e){}
        ///}
        ///
        /// 
        /// </summary>
        /// <returns></returns>
        public static bool SelectAllLayers()
        {
            dynamic descriptor = EvvezoPSWrapper.GetActionDescriptor();

            dynamic referencer = EvvezoPSWrapper.GetActionReference();
            // The reference names the target (active) layer through its ordinal, which is the
            // object the selectAllLayers event starts from.
            referencer.putEnumerated((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), (int)EvvezoPSWrapper.App.CharIDToTypeID("Ordn"), (int)EvvezoPSWrapper.App.CharIDToTypeID("Trgt"));
            // The action manager uses the "null" key for the object an event acts on, so the
            // reference must be attached before the action runs.
            descriptor.putReference((int)EvvezoPSWrapper.App.CharIDToTypeID("null"), referencer);
            // Only the action itself is guarded. COM errors raised while building the descriptor
            // and reference, and any non-COM exception, still reach the caller.
            try
            {
                EvvezoPSWrapper.App.ExecuteAction((int)EvvezoPSWrapper.App.StringIDToTypeID("selectAllLayers"), descriptor, (int)EPsDialogModes.psDisplayNoDialogs);  // DialogMode.DISPLAY_NO_DIALOG
                return (true);
            }
            catch (System.Runtime.InteropServices.COMException)  // Adobe returns E_FAIL if you exited out of the dialog through X or Cancel.  So we consume it.
            {
                return false;
            }

        }

    }
}
