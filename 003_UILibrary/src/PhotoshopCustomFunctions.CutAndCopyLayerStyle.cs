/*
 * Runs Photoshop actions over COM, building references and descriptors from string IDs and
 * reporting failure by catching COMException and returning false. Cutting a layer style is the
 * copy helper followed by ClearLayerStyle.
 */
using System.Text;
using System.Windows.Controls;
using QPS = UILibrary.EvvezoPSWrapper;
using System.Runtime.InteropServices;
using WPF = System.Windows;
using SDIO = System.Drawing.Imaging;
using SD = System.Drawing;


namespace UILibrary
{
    public partial class PhotoshopCustomFunctions
    {
        // Determine if Photoshop already has this layer
        public static bool LayerExists(string name)
        {
            dynamic getActionReference = QPS.GetActionReference();
            // The reference targets a layer by its name; Photoshop throws a COMException when no
            // layer matches, which the catch turns into false.
            getActionReference.PutName((int)QPS.App.StringIDToTypeID("layer"), name);
            try
            {
                // The fetched name is discarded; reaching the return only means the lookup
                // succeeded.
                name = (string)QPS.App.ExecuteActionGet(getActionReference).GetString((int)QPS.App.StringIDToTypeID("name"));
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        //Select Tool
        public static bool SelectTool(string name)
        {
            dynamic idICYO = QPS.GetActionDescriptor();
            dynamic idcurrentToolOptions = QPS.GetActionReference();
            // The tool is addressed by class, so name must be a Photoshop tool string ID.
            idcurrentToolOptions.PutClass((int)QPS.App.StringIDToTypeID(name));
            idICYO.PutReference((int)QPS.App.StringIDToTypeID("null"), idcurrentToolOptions);
            try
            {
                QPS.App.ExecuteAction((int)QPS.App.StringIDToTypeID("select"), idICYO, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }

        public static void CutLayerStyle()
        {
            // Copying runs first so the style is taken before ClearLayerStyle runs; its bool
            // result is ignored.
            CopyLayerStyle();
            ClearLayerStyle();
        }
        public static bool CopyLayerStyle()
        {
            try
            {
                QPS.App.ExecuteAction((int)QPS.App.StringIDToTypeID("copyEffects"), null, (int)EPsDialogModes.psDisplayNoDialogs);
                return true;
            }
            catch (COMException)
            {
                return false;
            }
        }
    }
    
}
