/*
 * Reads the pattern-fill layer effect of a layer, giving its opacity as material intensity and its
 * blend mode as material blend. The remaining layer properties come from the shorter
 * GetLayerProperties overload, which runs after the effect lookup.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using UILibrary;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using MessageBox = System.Windows.MessageBox;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxImage = System.Windows.MessageBoxImage;
using MessageBoxResult = System.Windows.MessageBoxResult;
using TextBox = System.Windows.Controls.TextBox;
using UserControl = System.Windows.Controls.UserControl;
using System.Windows.Threading;

namespace DDO
{
    public partial class MainWindow
    {
        private void GetLayerProperties(dynamic _actionDescripor, out double _opacity, out double _fillOpacity, out bool _visible, out string _blend, dynamic _innerLayerReference, out double _materialIntensity, out string _materialBlend, out int _id)
        {
            // These defaults are kept when the layer has no layer effects, no pattern fill, a
            // disabled pattern fill, or when a descriptor lookup throws a COMException.
            var materialIntensity = 50.0;
            var materialBlend = "linearLight";

            try
            {
                // The effect data is read from _innerLayerReference, not from _actionDescripor.
                var layerDescriptor = this.App.ExecuteActionGet(_innerLayerReference);
                var effectRef = layerDescriptor.GetObjectValue((int)EvvezoPSWrapper.App.StringIDToTypeID("layerEffects"));

                if (effectRef != null)
                {
                    var patternSourceDescriptor = effectRef.GetObjectValue((int)EvvezoPSWrapper.App.StringIDToTypeID("patternFill"));

                    if (patternSourceDescriptor != null)
                    {
                        if (patternSourceDescriptor.GetBoolean((int)EvvezoPSWrapper.App.StringIDToTypeID("enabled")))
                        {
                            // Math.Round uses round-half-to-even here, so 37.6 becomes 38 and 62.5
                            // becomes 62.
                            materialIntensity = Math.Round(patternSourceDescriptor.GetUnitDoubleValue((int)EvvezoPSWrapper.App.StringIDToTypeID("opacity")));
                            // The mode comes back as a type ID and is turned back into its string
                            // ID.
                            materialBlend =
                                this.App.TypeIDToStringID(patternSourceDescriptor.GetEnumerationValue((int)EvvezoPSWrapper.App.StringIDToTypeID("mode")));
                        }
                    }
                }
            }
            catch (COMException)
            {
                //No pattern on selected layer
            }

            // These are set after the try block so both out values are assigned even when the
            // lookup fails.
            _materialIntensity = materialIntensity;
            _materialBlend = materialBlend;

            GetLayerProperties(_actionDescripor, out _opacity, out _fillOpacity, out _visible, out _blend, out _id);
        }
    }
}
