/*
 * Exposes a layer's cached flags, handles, name and opacity values, and drives the host
 * application through late-bound action descriptors to rename or select the layer. Both commands
 * target the stored layer reference under the "null" key and run with dialogs suppressed. Setting
 * the name updates the cached field before the rename command is sent.
 */
using System.Runtime.InteropServices;
using UILibrary;

namespace NDO
{
    public partial class Layer
    {
        public bool IsNormal { get { return m_bIsNormal; } }
        public bool IsAmbientOcclusion { get { return m_bIsAmbientOcclusion; } }

        public object Descriptor
        {
            get { return m_LayerDescriptor; }
        }

        public object Reference
        {
            get { return m_LayerReference; }
        }

        public string Name
        {
            get { return m_Name; }
            set 
            {
                m_Name = value; 
                // Runs after the cached field changes, so a rename the host rejects leaves m_Name
                // and the host's layer name different.
                SetName(value);
            }
        }

        public double LayerOpacity
        {
            get { return m_Opacity; }
            // Opacity setters only change the cached value; no command reaches the host.
            set { m_Opacity = value; }
        }

        public double LayerFillOpacity
        {
            get { return m_FillOpacity; }
            set { m_FillOpacity = value; }
        }

        public void MakeActive()
        {
            dynamic _app = EvvezoPSWrapper.App;
            dynamic _descriptor = EvvezoPSWrapper.GetActionDescriptor();
            _descriptor.PutReference((int)_app.StringIDToTypeID("null"), m_LayerReference);
            _descriptor.PutBoolean((int)_app.CharIDToTypeID("MkVs"), false);
            try
            {
                // Any exception from the select command is discarded, and the UI reload below
                // still runs.
                _app.ExecuteAction((int)_app.CharIDToTypeID("slct"), _descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch{ };
            CWindowFunctions.ReloadUI();
        }

        void SetName(string _name)
        {   
            try
            {
                dynamic _app = EvvezoPSWrapper.App;
                dynamic _descriptor = EvvezoPSWrapper.GetActionDescriptor();
                _descriptor.PutReference((int)_app.StringIDToTypeID("null"), m_LayerReference);
                dynamic _renameDescriptor = EvvezoPSWrapper.GetActionDescriptor();
                _renameDescriptor.PutString((int)_app.StringIDToTypeID("name"), _name);
                int _toObj = (int)_app.StringIDToTypeID("to");
                int _toType = (int)_app.StringIDToTypeID("layer");
                // The new name is nested under "to" as a "layer" object, so the "set" action
                // applies it to the referenced layer.
                _descriptor.PutObject(_toObj, _toType, _renameDescriptor);
                int _setId = (int)_app.StringIDToTypeID("set");
                // Only COMException is swallowed here; other exceptions reach the Name setter's
                // caller.
                _app.ExecuteAction(_setId, _descriptor, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (COMException)
            {
            };
        }
    }
}
