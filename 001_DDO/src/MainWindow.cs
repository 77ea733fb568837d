using System;
using System.Windows;
using System.Xml.Serialization;

namespace DDO
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reads one layer's settings from a dynamic descriptor into out parameters; each key name
        /// is converted to a type ID before lookup.
        /// </summary>
        private void GetLayerProperties(dynamic _actionDescripor, out double _opacity, out double _fillOpacity, out bool _visible, out string _blend, out int _id)
        {
            
            _id = _actionDescripor.GetInteger((int)UILibrary.EvvezoPSWrapper.App.CharIDToTypeID("LyrI"));
           
            // Scales a percentage to 0–255 and rounds it, e.g. 50 gives 127.5, which Math.Round
            // makes 128.
            _opacity = Math.Round(_actionDescripor.GetDouble((int)UILibrary.EvvezoPSWrapper.App.StringIDToTypeID("opacity")) * 255 / 100);
            // Uses the same percent-to-255 scaling as opacity.
            _fillOpacity = Math.Round(_actionDescripor.GetDouble((int)UILibrary.EvvezoPSWrapper.App.StringIDToTypeID("fillOpacity")) * 255 / 100);
            _visible = _actionDescripor.GetBoolean((int)UILibrary.EvvezoPSWrapper.App.StringIDToTypeID("visible"));

            // Converts the enumeration value's type ID back into its string ID.
            _blend = App.TypeIDToStringID(_actionDescripor.GetEnumerationValue((int)UILibrary.EvvezoPSWrapper.App.CharIDToTypeID("Md  ")));


        }
    }
}
