/*
 * Builds a Layer from the application's currently targeted layer. It gets the app and an action
 * reference from the wrapper, aims the reference at the target layer, and runs it to get that
 * layer's descriptor. The section type, name, opacities and visibility are copied into fields,
 * then Traverse runs, and the window's data context may be set.
 */
using System;
using System.Windows;


using System.Text;
using System.Windows.Controls;






using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.CSharp.RuntimeBinder;
using UILibrary;


namespace NDO
{
    public partial class Layer
    {

        public Layer(Boolean _setDataContext)
        {
            dynamic app = null;
            try
            {
                app = UILibrary.EvvezoPSWrapper.App;
                m_LayerReference = UILibrary.EvvezoPSWrapper.GetActionReference();
                ((dynamic)m_LayerReference).PutEnumerated((Int32)app.StringIDToTypeID("layer"), (Int32)app.StringIDToTypeID("ordinal"), (Int32)app.StringIDToTypeID("targetEnum"));
                m_LayerDescriptor = app.ExecuteActionGet(m_LayerReference);
            }
            catch (Exception e)
            {
                // If the app or descriptor cannot be obtained, the constructor leaves every field
                // at its default and skips Traverse and the data-context step.
                return;
            }

            // Any failed read skips the remaining reads in this block, leaving those fields unset,
            // but Traverse still runs.
            try
            {
                m_LayerType = app.TypeIDToStringID(m_LayerDescriptor.GetEnumerationValue((Int32)app.StringIDToTypeID("layerSection")));

                m_Name = (String)m_LayerDescriptor.GetString((Int32)app.CharIDToTypeID("Nm  "));

                // Converts a percentage to a 0–255 scale: 50 gives 127.5, which Math.Round's
                // default to-even rounding turns into 128.
                m_Opacity = Math.Round(m_LayerDescriptor.GetDouble((Int32)app.StringIDToTypeID("opacity")) * 255 / 100);

                m_FillOpacity = Math.Round(m_LayerDescriptor.GetDouble((Int32)app.StringIDToTypeID("fillOpacity")) * 255 / 100);

                m_Visible = (Boolean)m_LayerDescriptor.GetBoolean((Int32)app.StringIDToTypeID("visible"));
            }
            catch (Exception e)
            {
            }

            try
            {
                Traverse();
            }
            catch (Exception e)
            {
            }

            // This instance becomes the window's data context only when the caller asks for it,
            // and any failure is ignored.
            if (_setDataContext && this != null) { try { mainWindow.DataContext = this; } catch (Exception e) { } }
        }
    }
}
