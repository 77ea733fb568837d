/*
 * Builds JavaScript for the host application's action API that gives one named layer a bevel
 * effect. The effect's highlight and shadow colors and its light angle follow a direction (Top,
 * Bottom, Right, Left or Front) and an edit mode. SetDirectionalBevelJS writes the object's
 * current fields into the script text as literals, passing string fields through EscapeJsString.
 * SetDirectionalBevelJSCustomParams writes the same function but takes every setting as an
 * argument. SetDirectionalBevel puts a call for one direction in front of the generated function
 * and sends it to App.DoJavaScript. ApplyMultiNormalPropertiesJS only returns a five-direction
 * script.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;

namespace NDO
{
    public partial class NormalObject
    {
		#region AppFunctions
		
		/// <summary>
		/// Makes a C# string fit inside a single-quoted JavaScript literal in the generated script.
		/// It is applied to the string fields m_BevelCurveType and m_Curve, but not to numbers,
		/// booleans or the edit mode name.
		/// </summary>
		private static string EscapeJsString(string _value)
		{
			// Null stays null. Concatenating a null string in C# adds nothing, so the JavaScript
			// literal then comes out as two bare quotes.
			if (_value == null) return null;
			// The backslash replacement must run first. Run later, it would double the backslashes
			// just added for quotes and line breaks. The quote is escaped because every value sits
			// between single quotes, and CR and LF are escaped because a raw line break ends a
			// JavaScript string literal. For example, a value of a'b becomes a\'b.
			return _value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}
		
		/// <summary>
		/// Returns the text of the JavaScript function SetDirectionalBevel(_direction,
		/// _directionValue, _multiNormal) with this object's settings fixed into it when the string
		/// is built. Enum fields are cast to int, so the script gets their numeric values. Booleans
		/// go through ToString().ToLower() because C# prints True and False, while JavaScript needs
		/// true and false. m_EditMode.ToString() is placed inside a quoted comparison, so which
		/// edit-mode branch runs is already decided by the field's value at build time.
		/// </summary>
		private string SetDirectionalBevelJS()
		{
			// Inside the script, a missing _multiNormal becomes false, and then the layer's fill
			// opacity is set to 0. The Front case sets blue to m_ZFactor times 25, because 255 /
			// 10 is integer division in C# (for example, 4 gives 100). An edit mode other than
			// Normal or Sculpt leaves every color and angle at 0 and adds no solid fill. The layer
			// name is _directionValue followed by m_GUID. For a stroke bevel, the expression
			// m_Size + 10 is evaluated in JavaScript, so a size of 5 gives a 15-pixel frame at 0
			// opacity. The function returns false only if executeAction throws.
			return @"
            function SetDirectionalBevel(_direction, _directionValue, _multiNormal)
            {
                if(_multiNormal == undefined) _multiNormal = false;
                var m_HColor_X = 0;
                var m_HColor_Y = 0;
                var m_HColor_Z = 0;
                var m_SColor_X = 0;
                var m_SColor_Y = 0;
                var m_SColor_Z = 0;
                var m_Angle = 0;
                var m_Altitude = 0;
                var m_bFillColor = false;

                if ('" + m_EditMode.ToString() + @"' == 'Normal')
                {
                    switch (_direction)
                    {
                        case 'Top':
                            m_HColor_X = 128;
                            m_HColor_Y = 255;
                            m_HColor_Z = 128;
                            m_Angle = 90;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Bottom':
                            m_HColor_X = 128;
                            m_HColor_Y = 0;
                            m_HColor_Z = 128;
                            m_Angle = -90;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Right':
                            m_HColor_X = 255;
                            m_HColor_Y = 128;
                            m_HColor_Z = 128;
                            m_Angle = 0;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Left':
                            m_HColor_X = 0;
                            m_HColor_Y = 128;
                            m_HColor_Z = 128;
                            m_Angle = 180;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Front':
                            m_SColor_X = 128;
                            m_SColor_Y = 128;
                            m_SColor_Z = 0;
                            m_Angle = 90;
                            m_Altitude = 90;
                            m_bFillColor = true;
                            m_HColor_Z = " + this.m_ZFactor * (255 / 10) + @";
                            break;
                    }
                }
                else if ('" + this.m_EditMode.ToString() + @"' == 'Sculpt')
                {
                    m_HColor_X = 0;
                    m_HColor_Y = 255;
                    m_HColor_Z = 42;
                    m_SColor_X = 146;
                    m_SColor_Y = 0;
                    m_SColor_Z = 72;
                    m_Angle = 122;
                    m_Altitude = 16;
                    m_bFillColor = true;
                }

                var m_Dsc1 = new ActionDescriptor();
                var m_Ref1 = new ActionReference();
                m_Ref1.putName(stringIDToTypeID('layer'), _directionValue + '" + m_GUID + @"');
                m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                var m_Dsc2 = new ActionDescriptor();
                m_Dsc2.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), 100);
                if(!_multiNormal) m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                var m_Dsc3 = new ActionDescriptor();
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalLightingAngle'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalAltitude'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), " + this.m_Scale + @");
                var m_Dsc4 = new ActionDescriptor();
                m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                m_Dsc4.putEnumerated(stringIDToTypeID('highlightMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('overlay'));
                var m_Dsc5 = new ActionDescriptor();
                m_Dsc5.putDouble(stringIDToTypeID('red'), m_HColor_X);
                m_Dsc5.putDouble(stringIDToTypeID('green'), m_HColor_Y);
                m_Dsc5.putDouble(stringIDToTypeID('blue'), m_HColor_Z);
                m_Dsc4.putObject(stringIDToTypeID('highlightColor'), stringIDToTypeID('RGBColor'), m_Dsc5);
                m_Dsc4.putUnitDouble(charIDToTypeID('hglO'), charIDToTypeID('#Prc'), " + this.m_Contrast + @");
                m_Dsc4.putEnumerated(stringIDToTypeID('shadowMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                var m_Dsc6 = new ActionDescriptor();
                m_Dsc6.putDouble(stringIDToTypeID('red'), m_SColor_X);
                m_Dsc6.putDouble(stringIDToTypeID('green'), m_SColor_Y);
                m_Dsc6.putDouble(stringIDToTypeID('blue'), m_SColor_Z);
                m_Dsc4.putObject(stringIDToTypeID('shadowColor'), stringIDToTypeID('RGBColor'), m_Dsc6);
                m_Dsc4.putUnitDouble(charIDToTypeID('sdwO'), charIDToTypeID('#Prc'), " + this.m_Contrast + @");
                m_Dsc4.putEnumerated(stringIDToTypeID('bevelTechnique'), stringIDToTypeID('bevelTechnique'), " + (int)m_Shape + @");

                var isStrokeBevel = (" + (int)m_Bevel + @" == " + (int)EBevelType.BevelInnerStroke + @" || " + (int)m_Bevel + @" == " + (int)EBevelType.BevelOuterStroke + @" || " + (int)m_Bevel + @" == " + (int)EBevelType.BevelCenterStroke + @");

                if (isStrokeBevel)
                {
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), stringIDToTypeID('strokeEmboss'));
                }
                else
                {
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), " + (int)m_Bevel + @");
                }

                m_Dsc4.putBoolean(charIDToTypeID('uglg'), false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), m_Angle);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAltitude'), stringIDToTypeID('angleUnit'), m_Altitude);
                m_Dsc4.putUnitDouble(charIDToTypeID('srgR'), charIDToTypeID('#Prc'), " + this.m_Depth + @");
                m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), " + this.m_Size + @");
                m_Dsc4.putEnumerated(stringIDToTypeID('bevelDirection'), stringIDToTypeID('bevelEmbossStampStyle'), " + (int)m_Slant + @");
                var m_Dsc7 = new ActionDescriptor();
                m_Dsc7.putString(stringIDToTypeID('name'), '" + EscapeJsString(m_BevelCurveType) + @"');
                m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc7);
                m_Dsc4.putBoolean(stringIDToTypeID('antialiasGloss'), " + this.m_bAntiAliasGloss.ToString().ToLower() + @");
                m_Dsc4.putUnitDouble(stringIDToTypeID('softness'), stringIDToTypeID('pixelsUnit'), " + this.m_Softness + @");
                m_Dsc4.putBoolean(stringIDToTypeID('useShape'), " + this.m_bUseContour.ToString().ToLower() + @");

                var m_Dsc8 = new ActionDescriptor();

                if ('" + EscapeJsString(this.m_Curve) + @"' == 'Custom')
                {
                    m_Dsc8.putString(charIDToTypeID('Nm  '), '" + EscapeJsString(this.m_Curve) + @"');
                }
                else
                {
                    m_Dsc8.putString(charIDToTypeID('Nm  '), '" + EscapeJsString(this.m_Curve) + @"');
                }

                m_Dsc4.putObject(stringIDToTypeID('mappingShape'), stringIDToTypeID('shapeCurveType'), m_Dsc8);

                m_Dsc4.putBoolean(charIDToTypeID('AntA'), (" + this.m_AntiAlias + @" == 1) ? true : false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('inputRange'), stringIDToTypeID('percentUnit'), " + this.m_Falloff + @");
                m_Dsc4.putBoolean(stringIDToTypeID('useTexture'), " + this.m_bUseBump.ToString().ToLower() + @");
                m_Dsc3.putObject(stringIDToTypeID('bevelEmboss'), stringIDToTypeID('bevelEmboss'), m_Dsc4);

                if (m_bFillColor)
                {
                    var m_Dsc9 = new ActionDescriptor();
                    m_Dsc9.putBoolean(charIDToTypeID('enab'), m_bFillColor);
                    m_Dsc9.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc9.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), " + this.m_PlaneFill + @");
                    var m_Dsc10 = new ActionDescriptor();
                    m_Dsc10.putDouble(stringIDToTypeID('red'), 128);
                    m_Dsc10.putDouble(charIDToTypeID('Grn '), 128);
                    m_Dsc10.putDouble(stringIDToTypeID('blue'), 128);
                    m_Dsc9.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc10);
                    m_Dsc3.putObject(stringIDToTypeID('solidFill'), stringIDToTypeID('solidFill'), m_Dsc9);
                }

                var m_bStroke = isStrokeBevel;
                if (m_bStroke)
                {
                    var m_Dsc15 = new ActionDescriptor();
                    m_Dsc15.putBoolean(charIDToTypeID('enab'), m_bStroke);
                    m_Dsc15.putEnumerated(stringIDToTypeID('style'), stringIDToTypeID('frameStyle'), " + (int)m_Bevel + @");
                    m_Dsc15.putEnumerated(stringIDToTypeID('paintType'), stringIDToTypeID('frameFill'), stringIDToTypeID('solidColor'));
                    m_Dsc15.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc15.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), 0);
                    m_Dsc15.putUnitDouble(charIDToTypeID('Sz  '), charIDToTypeID('#Pxl'), " + this.m_Size + @" + 10);
                    var m_Dsc16 = new ActionDescriptor();
                    m_Dsc16.putDouble(charIDToTypeID('Rd  '), 128);
                    m_Dsc16.putDouble(charIDToTypeID('Grn '), 128);
                    m_Dsc16.putDouble(charIDToTypeID('Bl  '), 128);
                    m_Dsc15.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc16);
                    m_Dsc3.putObject(stringIDToTypeID('frameFX'), stringIDToTypeID('frameFX'), m_Dsc15);
                }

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
            }";
		}
		
		/// <summary>
		/// Returns a second version of the SetDirectionalBevel JavaScript function in which every
		/// setting is a parameter rather than a value fixed into the text. The only values still
		/// fixed are the three stroke EBevelType numbers. Both generators declare a function with
		/// the same name. If both texts end up in one script, the later function declaration
		/// replaces the earlier one. The caller has to pass the values in the form the script
		/// compares: _editMode as the string 'Normal' or 'Sculpt', _bevel as a number, _antiAlias
		/// as 1 for on, and booleans as JavaScript booleans.
		/// </summary>
		private string SetDirectionalBevelJSCustomParams()
		{
			// This version has no _multiNormal parameter, so it always sets fill opacity to 0. Its
			// Front blue channel is computed in JavaScript, where 255/10 is 25.5, so a _zFactor of
			// 4 gives 102. _curveType and _curve are placed into the descriptors exactly as
			// passed. A stroke bevel is detected when _bevel equals one of the three stroke enum
			// values. It then sets the bevel style to strokeEmboss and adds a frame effect of
			// _size + 10 pixels at 0 opacity with the same _bevel style. The Front and Sculpt
			// cases also add a gray (128,128,128) solid fill whose opacity is _planeFill.
			return @"
            function SetDirectionalBevel(_direction, _directionValue, _gUID, _editMode, _scale, _contrast, _shape, _bevel, _depth, _size, _slant, _curveType, _antiAliasGloss, _softness, _useContour, _curve, _antiAlias, _fallOff, _useBump, _planeFill, _zFactor)
            {
                var m_HColor_X = 0;
                var m_HColor_Y = 0;
                var m_HColor_Z = 0;
                var m_SColor_X = 0;
                var m_SColor_Y = 0;
                var m_SColor_Z = 0;
                var m_Angle = 0;
                var m_Altitude = 0;
                var m_bFillColor = false;

                if (_editMode == 'Normal')
                {
                    switch (_direction)
                    {
                        case 'Top':
                            m_HColor_X = 128;
                            m_HColor_Y = 255;
                            m_HColor_Z = 128;
                            m_Angle = 90;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Bottom':
                            m_HColor_X = 128;
                            m_HColor_Y = 0;
                            m_HColor_Z = 128;
                            m_Angle = -90;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Right':
                            m_HColor_X = 255;
                            m_HColor_Y = 128;
                            m_HColor_Z = 128;
                            m_Angle = 0;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Left':
                            m_HColor_X = 0;
                            m_HColor_Y = 128;
                            m_HColor_Z = 128;
                            m_Angle = 180;
                            m_Altitude = 0;
                            m_bFillColor = false;
                            break;
                        case 'Front':
                            m_SColor_X = 128;
                            m_SColor_Y = 128;
                            m_SColor_Z = 0;
                            m_Angle = 90;
                            m_Altitude = 90;
                            m_bFillColor = true;
                            m_HColor_Z = _zFactor * (255/10);
                            break;
                    }
                }
                else if (_editMode == 'Sculpt')
                {
                    m_HColor_X = 0;
                    m_HColor_Y = 255;
                    m_HColor_Z = 42;
                    m_SColor_X = 146;
                    m_SColor_Y = 0;
                    m_SColor_Z = 72;
                    m_Angle = 122;
                    m_Altitude = 16;
                    m_bFillColor = true;
                }

                var m_Dsc1 = new ActionDescriptor();
                var m_Ref1 = new ActionReference();
                m_Ref1.putName(stringIDToTypeID('layer'), _directionValue + _gUID);
                m_Dsc1.putReference(stringIDToTypeID('null'), m_Ref1);
                var m_Dsc2 = new ActionDescriptor();
                m_Dsc2.putUnitDouble(stringIDToTypeID('opacity'), stringIDToTypeID('percentUnit'), 100);
                m_Dsc2.putUnitDouble(stringIDToTypeID('fillOpacity'), stringIDToTypeID('percentUnit'), 0);
                var m_Dsc3 = new ActionDescriptor();
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalLightingAngle'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(stringIDToTypeID('globalAltitude'), stringIDToTypeID('angleUnit'), 0);
                m_Dsc3.putUnitDouble(charIDToTypeID('Scl '), charIDToTypeID('#Prc'), _scale);
                var m_Dsc4 = new ActionDescriptor();
                m_Dsc4.putBoolean(stringIDToTypeID('enabled'), true);
                m_Dsc4.putEnumerated(stringIDToTypeID('highlightMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('overlay'));
                var m_Dsc5 = new ActionDescriptor();
                m_Dsc5.putDouble(stringIDToTypeID('red'), m_HColor_X);
                m_Dsc5.putDouble(stringIDToTypeID('green'), m_HColor_Y);
                m_Dsc5.putDouble(stringIDToTypeID('blue'), m_HColor_Z);
                m_Dsc4.putObject(stringIDToTypeID('highlightColor'), stringIDToTypeID('RGBColor'), m_Dsc5);
                m_Dsc4.putUnitDouble(charIDToTypeID('hglO'), charIDToTypeID('#Prc'), _contrast);
                m_Dsc4.putEnumerated(stringIDToTypeID('shadowMode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                var m_Dsc6 = new ActionDescriptor();
                m_Dsc6.putDouble(stringIDToTypeID('red'), m_SColor_X);
                m_Dsc6.putDouble(stringIDToTypeID('green'), m_SColor_Y);
                m_Dsc6.putDouble(stringIDToTypeID('blue'), m_SColor_Z);
                m_Dsc4.putObject(stringIDToTypeID('shadowColor'), stringIDToTypeID('RGBColor'), m_Dsc6);
                m_Dsc4.putUnitDouble(charIDToTypeID('sdwO'), charIDToTypeID('#Prc'), _contrast);
                m_Dsc4.putEnumerated(stringIDToTypeID('bevelTechnique'), stringIDToTypeID('bevelTechnique'), _shape);

                var isStrokeBevel = (_bevel == " + (int)EBevelType.BevelInnerStroke + @" || _bevel == " + (int)EBevelType.BevelOuterStroke + @" || _bevel == " + (int)EBevelType.BevelCenterStroke + @");
                if (isStrokeBevel)
                {
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), stringIDToTypeID('strokeEmboss'));
                }
                else
                {
                    m_Dsc4.putEnumerated(stringIDToTypeID('bevelStyle'), stringIDToTypeID('bevelEmbossStyle'), _bevel);
                }

                m_Dsc4.putBoolean(charIDToTypeID('uglg'), false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAngle'), stringIDToTypeID('angleUnit'), m_Angle);
                m_Dsc4.putUnitDouble(stringIDToTypeID('localLightingAltitude'), stringIDToTypeID('angleUnit'), m_Altitude);
                m_Dsc4.putUnitDouble(charIDToTypeID('srgR'), charIDToTypeID('#Prc'), _depth);
                m_Dsc4.putUnitDouble(stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), _size);
                m_Dsc4.putEnumerated(stringIDToTypeID('bevelDirection'), stringIDToTypeID('bevelEmbossStampStyle'), _slant);
                var m_Dsc7 = new ActionDescriptor();
                m_Dsc7.putString(stringIDToTypeID('name'), _curveType);
                m_Dsc4.putObject(stringIDToTypeID('transferSpec'), stringIDToTypeID('shapeCurveType'), m_Dsc7);
                m_Dsc4.putBoolean(stringIDToTypeID('antialiasGloss'), _antiAliasGloss);
                m_Dsc4.putUnitDouble(stringIDToTypeID('softness'), stringIDToTypeID('pixelsUnit'), _softness);
                m_Dsc4.putBoolean(stringIDToTypeID('useShape'), _useContour);

                var m_Dsc8 = new ActionDescriptor();

                if (_curve == 'Custom')
                {
                    m_Dsc8.putString(charIDToTypeID('Nm  '), _curve);
                }
                else
                {
                    m_Dsc8.putString(charIDToTypeID('Nm  '), _curve);
                }

                m_Dsc4.putObject(stringIDToTypeID('mappingShape'), stringIDToTypeID('shapeCurveType'), m_Dsc8);

                m_Dsc4.putBoolean(charIDToTypeID('AntA'), (_antiAlias == 1) ? true : false);
                m_Dsc4.putUnitDouble(stringIDToTypeID('inputRange'), stringIDToTypeID('percentUnit'), _fallOff);
                m_Dsc4.putBoolean(stringIDToTypeID('useTexture'), _useBump);
                m_Dsc3.putObject(stringIDToTypeID('bevelEmboss'), stringIDToTypeID('bevelEmboss'), m_Dsc4);

                if (m_bFillColor)
                {
                    var m_Dsc9 = new ActionDescriptor();
                    m_Dsc9.putBoolean(charIDToTypeID('enab'), m_bFillColor);
                    m_Dsc9.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc9.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), _planeFill);
                    var m_Dsc10 = new ActionDescriptor();
                    m_Dsc10.putDouble(stringIDToTypeID('red'), 128);
                    m_Dsc10.putDouble(charIDToTypeID('Grn '), 128);
                    m_Dsc10.putDouble(stringIDToTypeID('blue'), 128);
                    m_Dsc9.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc10);
                    m_Dsc3.putObject(stringIDToTypeID('solidFill'), stringIDToTypeID('solidFill'), m_Dsc9);
                }

                var m_bStroke = isStrokeBevel;
                if (m_bStroke)
                {
                    var m_Dsc15 = new ActionDescriptor();
                    m_Dsc15.putBoolean(charIDToTypeID('enab'), m_bStroke);
                    m_Dsc15.putEnumerated(stringIDToTypeID('style'), stringIDToTypeID('frameStyle'), _bevel);
                    m_Dsc15.putEnumerated(stringIDToTypeID('paintType'), stringIDToTypeID('frameFill'), stringIDToTypeID('solidColor'));
                    m_Dsc15.putEnumerated(stringIDToTypeID('mode'), stringIDToTypeID('blendMode'), stringIDToTypeID('normal'));
                    m_Dsc15.putUnitDouble(charIDToTypeID('Opct'), charIDToTypeID('#Prc'), 0);
                    m_Dsc15.putUnitDouble(charIDToTypeID('Sz  '), charIDToTypeID('#Pxl'), _size + 10);
                    var m_Dsc16 = new ActionDescriptor();
                    m_Dsc16.putDouble(charIDToTypeID('Rd  '), 128);
                    m_Dsc16.putDouble(charIDToTypeID('Grn '), 128);
                    m_Dsc16.putDouble(charIDToTypeID('Bl  '), 128);
                    m_Dsc15.putObject(stringIDToTypeID('color'), stringIDToTypeID('RGBColor'), m_Dsc16);
                    m_Dsc3.putObject(stringIDToTypeID('frameFX'), stringIDToTypeID('frameFX'), m_Dsc15);
                }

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
            }";
		}
		
		/// <summary>
		/// Sends one script to the host through a late-bound DoJavaScript call and ignores its
		/// result. The script puts the call in front of the function definition. This works because
		/// JavaScript hoists function declarations, so the function can be called before its text
		/// appears. The direction's enum name becomes _direction and its int value becomes
		/// _directionValue. For example, Top would produce SetDirectionalBevel('Top', n) with n its
		/// underlying number. _multiNormal is left out, so it defaults to false and the layer's
		/// fill opacity is set to 0.
		/// </summary>
		private void SetDirectionalBevel(ENormalDirection _direction)
		{
			((dynamic)App).DoJavaScript("SetDirectionalBevel('" + _direction + "', " + (int)_direction + "); " + SetDirectionalBevelJS(), null, null);
		}
		
		/// <summary>
		/// Only builds and returns a script that bevels five layers in turn. The caller decides
		/// when to run it. Each call passes true for _multiNormal, so the layer's fill opacity is
		/// left unchanged, while opacity is still set to 100.
		/// </summary>
		private string ApplyMultiNormalPropertiesJS()
		{
			// The calls use fixed direction values: Front 4, Left 3, Right 2, Bottom 1 and Top 0.
			// Each addresses the layer named by that number followed by m_GUID, for example 4 +
			// m_GUID for Front. The calls run in the order written and come before the hoisted
			// function definition that is appended after them. Each call's true or false result is
			// discarded.
			return "SetDirectionalBevel('Front', 4, true); SetDirectionalBevel('Left', 3, true); SetDirectionalBevel('Right', 2, true); SetDirectionalBevel('Bottom', 1, true); SetDirectionalBevel('Top', 0, true); " + SetDirectionalBevelJS();
		}
		
		#endregion
	}
}
