/*
 * Applies a directional drop shadow to a Photoshop layer by building ExtendScript text and running
 * it through the application's DoJavaScript. Both public overloads end in SetLayerFX, and the
 * second one renames a layer first. SetLayerFX prefixes a call carrying the direction's name and
 * number to the function text from SetLayerFXJS. That text bakes in the instance's m_GUID,
 * m_Distance, m_Blur and m_Curve, targets the layer named 'ao' + direction number + m_GUID, and
 * sets a black drop shadow whose angle follows the direction. SetLayerFXJSCustomParams returns the
 * same function, but takes those four values as parameters instead.
 */
using System;
using System.Globalization;

namespace NDO.AmbientOcclusion
{
    public partial class AmbientOcclusionObject
    {
        #region Methods
        /// <summary>
        /// Applies the shadow to the layer whose name is already 'ao' + the direction's integer
        /// value + m_GUID; no layer is renamed.
        /// </summary>
        public void SetDirectionalShadow(EShadowDirection _shadowDirection)
        {
            SetLayerFX(_shadowDirection);
        }

        /// <summary>
        /// Renames a layer, then applies the shadow, using the same name lookup as the
        /// single-argument overload.
        /// </summary>
        public void SetDirectionalShadow(EShadowDirection _shadowDirection, string _oldLayerName, string _newLayerName)
        {
            // The rename has to run first, because the script finds its layer only by the name
            // 'ao' + direction number + m_GUID. A layer that carries that name only after the
            // rename would not be found if the effect step ran earlier.
            PhotoshopCustomFunctions.SetLayerName(_oldLayerName, _newLayerName);
            SetLayerFX(_shadowDirection);
        }

        /// <summary>
        /// Returns the function text with the layer suffix, shadow distance, blur and contour name
        /// as call arguments instead of text spliced in from fields. A caller must therefore pass
        /// them, quoted where needed, in the call it prepends. The function's name is SetLayerFX,
        /// so it cannot share one script with SetLayerFXJS.
        /// </summary>
        private string SetLayerFXJSCustomParams()
        {
            return
            (@"
                function SetLayerFX(_direction, _directionValue, _gUID, _distance, _blur, _curve)
                {
                    var angle = 0;
                    var shadowColorR = 0;
                    var shadowColorG = 0;
                    var shadowColorB = 0;

                    switch (_direction)
                    {
                        case 'Up':
                            angle = -90;
                            shadowColorR = 0;
                            shadowColorG = 0;
                            shadowColorB = 0;
                            break;
                        case 'Down':
                            angle = 90;
                            shadowColorR = 0;
                            shadowColorG = 0;
                            shadowColorB = 0;
                            break;
                        case 'Right':
                            angle = 0;
                            shadowColorR = 0;
                            shadowColorG = 0;
                            shadowColorB = 0;
                            break;
                        case 'Left':
                            angle = 180;
                            shadowColorR = 0;
                            shadowColorG = 0;
                            shadowColorB = 0;
                            m_bFillColor = false;
                            break;
                    }

                    var m_Dsc1 = new ActionDescriptor();
                    var m_Ref1 = new ActionReference();
                    m_Ref1.putName(stringIDToTypeID('layer'), 'ao' + _directionValue + _gUID);
                    m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                    var m_Dsc2 = new ActionDescriptor();
                    m_Dsc2.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), 100);
                    m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                    var m_Dsc3 = new ActionDescriptor();
                    m_Dsc3.putUnitDouble(stringIDToTypeID('globalLightingAngle'), stringIDToTypeID('angleUnit'), 0);
                    m_Dsc3.putUnitDouble(stringIDToTypeID('globalAltitude'), stringIDToTypeID('angleUnit'), 0);
                    m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), 100);

                    var m_Dsc4 = new ActionDescriptor();
                    m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                    m_Dsc4.putEnumerated(stringIDToTypeID('highlightMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('overlay'));
                    var m_Dsc5 = new ActionDescriptor();
                    m_Dsc5.putDouble(stringIDToTypeID('red'), shadowColorR);
                    m_Dsc5.putDouble(stringIDToTypeID('green'), shadowColorG);
                    m_Dsc5.putDouble(stringIDToTypeID('blue'), shadowColorB);
                    m_Dsc4.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc5);
                    m_Dsc4.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), 100);
                    m_Dsc4.putBoolean(stringIDToTypeID('useGlobalAngle'), false);

                    m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), angle);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('distance'), stringIDToTypeID('pixelsUnit'), _distance);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('chokeMatte'), stringIDToTypeID('pixelsUnit'), 0);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), _blur);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('noise'), stringIDToTypeID('pixelsUnit'), 0);
                    m_Dsc4.putBoolean(charIDToTypeID('AntA'), true);

                    var m_Dsc6 = new ActionDescriptor();
                    m_Dsc6.putString(stringIDToTypeID('name'), _curve);
                    m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc6);
                    m_Dsc4.putBoolean(stringIDToTypeID('layerConceals'), true);
                    m_Dsc3.putObject(stringIDToTypeID('dropShadow'), stringIDToTypeID('dropShadow'), m_Dsc4);

                    m_Dsc2.putObject(stringIDToTypeID('layerEffects'), stringIDToTypeID('layerEffects'), m_Dsc3);
                    m_Dsc1.putObject(stringIDToTypeID('to'), stringIDToTypeID('layer'), m_Dsc2);

                    try
                    {
                        executeAction(stringIDToTypeID('set'), m_Dsc1, DialogModes.NO);
                        return true;
                    }
                    catch (e)
                    {
                        return false;
                    }
                }");
        }

        /// <summary>
        /// Builds the script whose call SetLayerFX prepends. The direction name picks the light
        /// angle: Up gives -90, Down 90, Right 0 and Left 180, and any other name keeps 0; the
        /// shadow colour is black in every case. Layer opacity is set to 100 and fill opacity to 0,
        /// so only the effect shows. Choke and noise are 0, the angle is local rather than global,
        /// and layerConceals is set. executeAction runs with DialogModes.NO, and the function
        /// returns false instead of throwing when 'set' fails.
        /// </summary>
        private string SetLayerFXJS()
        {
            // Field values are spliced into the text at call time, so each call reflects the
            // current m_GUID, m_Distance, m_Blur and m_Curve. Distance and blur use the invariant
            // culture so that a value such as 2.5 is written as 2.5. Under a comma culture it
            // would become 2,5, which JavaScript reads as an extra argument. The curve name is
            // escaped because it sits inside a single-quoted JavaScript literal.
            return
            (@"
                function SetLayerFX(_direction, _directionValue)
                {
                    var angle = 0;
                    var shadowColorR = 0;
                    var shadowColorG = 0;
                    var shadowColorB = 0;

                    switch (_direction)
                    {
                        case 'Up':
                            angle = -90;
                            shadowColorR = 0;
                            shadowColorG = 0;
                            shadowColorB = 0;
                            break;
                        case 'Down':
                            angle = 90;
                            shadowColorR = 0;
                            shadowColorG = 0;
                            shadowColorB = 0;
                            break;
                        case 'Right':
                            angle = 0;
                            shadowColorR = 0;
                            shadowColorG = 0;
                            shadowColorB = 0;
                            break;
                        case 'Left':
                            angle = 180;
                            shadowColorR = 0;
                            shadowColorG = 0;
                            shadowColorB = 0;
                            m_bFillColor = false;
                            break;
                    }

                    var m_Dsc1 = new ActionDescriptor();
                    var m_Ref1 = new ActionReference();
                    m_Ref1.putName(stringIDToTypeID('layer'), 'ao' + _directionValue + '" + m_GUID + @"');
                    m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                    var m_Dsc2 = new ActionDescriptor();
                    m_Dsc2.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), 100);
                    m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                    var m_Dsc3 = new ActionDescriptor();
                    m_Dsc3.putUnitDouble(stringIDToTypeID('globalLightingAngle'), stringIDToTypeID('angleUnit'), 0);
                    m_Dsc3.putUnitDouble(stringIDToTypeID('globalAltitude'), stringIDToTypeID('angleUnit'), 0);
                    m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), 100);

                    var m_Dsc4 = new ActionDescriptor();
                    m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                    m_Dsc4.putEnumerated(stringIDToTypeID('highlightMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('overlay'));
                    var m_Dsc5 = new ActionDescriptor();
                    m_Dsc5.putDouble(stringIDToTypeID('red'), shadowColorR);
                    m_Dsc5.putDouble(stringIDToTypeID('green'), shadowColorG);
                    m_Dsc5.putDouble(stringIDToTypeID('blue'), shadowColorB);
                    m_Dsc4.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc5);
                    m_Dsc4.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), 100);
                    m_Dsc4.putBoolean(stringIDToTypeID('useGlobalAngle'), false);

                    m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), angle);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('distance'), stringIDToTypeID('pixelsUnit'), " + m_Distance.ToString(CultureInfo.InvariantCulture) + @");
                    m_Dsc4.putUnitDouble(stringIDToTypeID('chokeMatte'), stringIDToTypeID('pixelsUnit'), 0);
                    m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), " + m_Blur.ToString(CultureInfo.InvariantCulture) + @");
                    m_Dsc4.putUnitDouble(stringIDToTypeID('noise'), stringIDToTypeID('pixelsUnit'), 0);
                    m_Dsc4.putBoolean(charIDToTypeID('AntA'), true);

                    var m_Dsc6 = new ActionDescriptor();
                    m_Dsc6.putString(stringIDToTypeID('name'), '" + EscapeJSString(m_Curve) + @"');
                    m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc6);
                    m_Dsc4.putBoolean(stringIDToTypeID('layerConceals'), true);
                    m_Dsc3.putObject(stringIDToTypeID('dropShadow'), stringIDToTypeID('dropShadow'), m_Dsc4);

                    m_Dsc2.putObject(stringIDToTypeID('layerEffects'), stringIDToTypeID('layerEffects'), m_Dsc3);
                    m_Dsc1.putObject(stringIDToTypeID('to'), stringIDToTypeID('layer'), m_Dsc2);

                    try
                    {
                        executeAction(stringIDToTypeID('set'), m_Dsc1, DialogModes.NO);
                        return true;
                    }
                    catch (e)
                    {
                        return false;
                    }
                }");
        }

        /// <summary>
        /// Makes a string fit inside a single-quoted JavaScript literal. For example, a'b becomes
        /// a\'b, and a line break becomes the two characters \n.
        /// </summary>
        private static string EscapeJSString(string _value)
        {
            // A null result, once concatenated into the script, adds nothing, so a null curve name
            // becomes the empty literal ''.
            if (_value == null)
                return null;

            // Backslashes are doubled first. If they were doubled later, the backslashes added for
            // quotes and line breaks would be doubled as well, and a'b would wrongly come out as
            // a\\'b.
            return _value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        /// <summary>
        /// Sends one script to the host that calls SetLayerFX and then defines it. Function
        /// declarations are hoisted in JavaScript, so the call placed in front of the definition
        /// still works. App is late-bound through dynamic, so a host without DoJavaScript fails
        /// only at run time. The script's true or false result is discarded.
        /// </summary>
        private void SetLayerFX(EShadowDirection _direction)
        {
            // If, for example, Left had the underlying value 3, the script would begin
            // "SetLayerFX('Left', 3); ". The name selects the angle, and the number forms the
            // target layer name 'ao3' + m_GUID.
            string tExecuteJS = "SetLayerFX('" + _direction.ToString() + "', " + (int)_direction + "); " + SetLayerFXJS();

            ((dynamic)App).DoJavaScript(tExecuteJS, null, null);
        }
        #endregion Methods
    }
}
