/*
 * Applies a preset XML file to this normal object, either by setting one normal's properties or by
 * generating and running a Photoshop script that rebuilds a group of normals. ApplyPreset loads
 * the file and widens the Dilation setting for the run. It adds root-layer creation script when no
 * normal exists, or leaves Zip or Sculpt mode, then branches on the root element's name. A
 * NormalGroup root becomes one JavaScript string: helper functions, a setup block, one block per
 * child preset and a closing block, run as a single history step. Any other root goes through
 * SetNormalProperties and then ApplyNormalProperties. EscapePresetJSString and PresetNumber keep
 * preset text and numbers from breaking the generated script.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using NDO;

using UILibrary;

namespace NDO
{
	public partial class NormalObject
	{
		/// <summary>
		/// A root named NormalGroup is treated as a set of normal definitions, one per child
		/// element; any other root is read as a single normal definition. Load failures, missing
		/// elements and unparsable values throw out of this method.
		/// </summary>
		public void ApplyPreset(string _presetPath)
		{
			XElement _preset = XElement.Load(_presetPath);

			// Dilation is temporarily set to the largest integer Size among the preset's children
			// (a single-normal preset's own Size) and restored at the end. The value starts at 0,
			// so zero or negative sizes leave it at 0.
			int originalDilation = Properties.Settings.Default.Dilation;
			int maxSize = 0;
			int size = 0;
			// For a NormalLayer root the root itself is scanned; for any other root, each child
			// is. Size goes through int.Parse, so it must be a whole number: sizes 3, 12 and 7
			// give a Dilation of 12, while "12.5" or a missing Size throws.
			foreach (XElement elem in _preset.Name == "NormalLayer" ? new[] { _preset } : _preset.Elements())
			{
				size = int.Parse((string)elem.Element("Size"));

				if (size > maxSize)
				{
					maxSize = size;
				}
			}
			Properties.Settings.Default.Dilation = maxSize;

			string script = string.Empty;

			#region create normal layers if necessary
			// With no normal yet, a new GUID, Normal edit mode and the name "Photonormal" are set,
			// and script for the root layer and its normal group is added first. The group script
			// below reads that GUID through m_GUID.
			if (m_Normal == null)
			{
				m_RootType = ERootType.MelraNorNormals;
				m_GUID = ShortGuid.NewGuid();
				m_EditMode = EEditMode.Normal;
				m_Name = "Photonormal";
				script += Normal.CNormalRoot.GenerateRootLayerJS(m_RootType, m_EditMode, m_GUID) +
						 Normal.CNormalGroup.GenerateJS(m_RootType, m_EditMode, 100, "normal", m_GUID, m_Name, true);
			}
			else if (m_EditMode == EEditMode.Zip)
			{
				// An existing normal in Zip or Sculpt mode is taken out of that mode before the
				// preset is applied.
				ExitZipMode();
			}
			else if (m_EditMode == EEditMode.Sculpt)
			{
				ExitSculptMode();
			}
			#region build preset script
			#region ApplyScaler
			// Group and other stuff require a scaler 
			if (_preset.Name.ToString() == "NormalGroup")
			{
				// Each helper wraps a Photoshop Action Manager call and catches its errors,
				// returning true or false or the active layer, so one failed step does not stop
				// the script. The setup block hides the scalers and takes the active layer as the
				// base normal. It replaces that layer's sixth child (index 5) with a copy of the
				// layer named "4"+GUID (JavaScript 4 + 'abc' gives '4abc'). The copy is renamed
				// with its first 'Normal' turned into 'Zip', has its style disabled and gets fill
				// 0. The block then opens an empty preset group at opacity 0.
				script += @"function ToggleNormalScalers(action) {
	var dsc1 = new ActionDescriptor();
	var lst1 = new ActionList();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), ' ' );
	ref1.putName( stringIDToTypeID( 'layer' ), '  ' );
	lst1.putReference( ref1 );
	dsc1.putList( stringIDToTypeID( 'null' ), lst1 );
	
	try {
		executeAction( stringIDToTypeID( action ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function DuplicateByName(inName, outName)
{
    var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), inName );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	dsc1.putString( stringIDToTypeID( 'name' ), outName );
	dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	try {
		executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
	} catch(e) {
	}

    return activeDocument.activeLayer;
}

function ClearLayerStyle()
{
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	try {
		executeAction( stringIDToTypeID( 'disableLayerStyle' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function SendBackward(name) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), name );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var ref2 = new ActionReference();
	ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'previous' ) );
	dsc1.putReference( stringIDToTypeID( 'to' ), ref2 );
	
	try {
		executeAction( stringIDToTypeID( 'move' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function MakeGroup(name, opacity, blendMode) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putClass( stringIDToTypeID( 'layerSection' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putString( stringIDToTypeID( 'name' ), name );
	dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
    dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( blendMode ) );
	dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	} catch(e) {
	}

    return activeDocument.activeLayer;
}

function AddLayerAndName(name) {
	var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putClass( stringIDToTypeID( 'layer' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var dsc2 = new ActionDescriptor();
	dsc2.putString( stringIDToTypeID( 'name' ), name );
	dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function HideLayerStyle()
{
    var dsc1 = new ActionDescriptor();
	var lst1 = new ActionList();
	var ref1 = new ActionReference();
	ref1.putClass( stringIDToTypeID( 'layerEffects' ) );
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	lst1.putReference( ref1 );
	dsc1.putList( stringIDToTypeID( 'null' ), lst1 );
	
	try {
		executeAction( stringIDToTypeID( 'hide' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function ApplyMerged() {
	var dsc1 = new ActionDescriptor();
	var dsc2 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putEnumerated( stringIDToTypeID( 'channel' ), stringIDToTypeID( 'channel' ), stringIDToTypeID( 'RGB' ) );
	ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'merged' ) );
	dsc2.putReference( stringIDToTypeID( 'to' ), ref1 );
	dsc1.putObject( stringIDToTypeID( 'with' ), stringIDToTypeID( 'calculation' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'applyImageEvent' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function SelectContinuous(name)
{
    var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putName( stringIDToTypeID( 'layer' ), name );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	dsc1.putEnumerated( stringIDToTypeID( 'selectionModifier' ), stringIDToTypeID( 'selectionModifierType' ), stringIDToTypeID( 'addToSelectionContinuous' ) );
	dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );
	
	try {
		executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
		return true;
	} catch(e) {
		return false;
	}
}

function BlendModeEnumToStringID(blendMode)
{
    try
    {
        if (blendMode == BlendMode.NORMAL) return 'normal';
        else if (blendMode == BlendMode.OVERLAY) return 'overlay';
        else if (blendMode == BlendMode.SOFTLIGHT) return 'softLight';
        else if (blendMode == BlendMode.HARDLIGHT) return 'hardLight';
        else if (blendMode == BlendMode.VIVIDLIGHT) return 'vividLight';
        else if (blendMode == BlendMode.LINEARLIGHT) return 'linearLight';
        else return 'normal';
    }
    catch (e) { return blendMode.toString(); }
}

function GroupSelectedExtra(name, opacity, blendmode)
{
    var dsc1 = new ActionDescriptor();
	var ref1 = new ActionReference();
	ref1.putClass( stringIDToTypeID( 'layerSection' ) );
	dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	var ref2 = new ActionReference();
	ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	dsc1.putReference( stringIDToTypeID( 'from' ), ref2 );
	var dsc2 = new ActionDescriptor();
	dsc2.putString( stringIDToTypeID( 'name' ), name );
	dsc2.putUnitDouble( stringIDToTypeID( 'opacity' ), stringIDToTypeID( 'percentUnit' ), opacity );
	dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( blendmode ) );
	dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	try {
		executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	} catch(e) {}

    return activeDocument.activeLayer;
}" + SetDirectionalBevelJSCustomParams() + @"ToggleNormalScalers('hide');

                    var baseGUID = '" + m_GUID + @"';
                    var baseNormal = activeDocument.activeLayer;
                    var baseRootLayer = baseNormal.layers[5];
                    var baseRootLayerName = baseRootLayer.name.replace('Normal', 'Zip');
                    baseRootLayer.remove();
                    var baseLastNormalElementName = 4 + baseGUID;
                    baseRootLayer = DuplicateByName(baseLastNormalElementName, baseRootLayerName);
                    SendBackward(baseRootLayerName);
                    ClearLayerStyle();
                    baseRootLayer.fillOpacity = 0;
                    activeDocument.activeLayer = baseNormal;
                    var presetGroup = MakeGroup('" + EscapePresetJSString(_preset.Attribute("Name").Value) + @"', 0, 'normal');

                    var newGUID, newRootLayer, newRootLayerName;
                ";

				foreach (XElement elem in _preset.Elements())
				{
					// Each child gets its own GUID, which names its copied root layer and its new
					// bevel layer.
					ShortGuid m_NewGUID = ShortGuid.NewGuid();
					// The argument order must match SetDirectionalBevel's parameters after side,
					// index and GUID. Enum names are matched ignoring case and written as
					// integers. The curve type 'Linear' and the true flags are fixed, as in
					// SetNormalProperties.
					string directionalBevelParameters = "'Normal'," +
						PresetNumber(elem, "Scale") + "," +
						PresetNumber(elem, "Contrast") + "," +
						(int)(EShape)Enum.Parse(typeof(EShape), (string)elem.Element("Shape"), true) + "," +
						(int)(EBevel)Enum.Parse(typeof(EBevel), (string)elem.Element("Bevel"), true) + "," +
						PresetNumber(elem, "Depth") + "," +
						PresetNumber(elem, "Size") + "," +
						(int)(ESlant)Enum.Parse(typeof(ESlant), (string)elem.Element("Slant"), true) + ",'Linear',true," +
						PresetNumber(elem, "Softness") + ",true,'" +
						EscapePresetJSString((string)elem.Element("Curve")) + "'," +
						PresetNumber(elem, "AntiAlias") + "," +
						PresetNumber(elem, "Falloff") + ",true," +
						PresetNumber(elem, "PlaneFill") + "," +
						PresetNumber(elem, "ZFactor");

					// The block copies the base root layer into the preset group under the new
					// GUID. It draws the front bevel into a new layer "4"+newGUID, hides its style
					// and sets fill 100. It then renders the same parameters into the base
					// normal's five side layers (indices 4 to 0) and stamps the merged result with
					// ApplyMerged. Finally it groups the layers from the active one through the
					// new root layer, using the child's name, opacity and blend mode.
					script += @"
                        newGUID = '" + m_NewGUID + @"';
                        
                        newRootLayer = activeDocument.activeLayer = baseRootLayer.duplicate(presetGroup, ElementPlacement.PLACEATBEGINNING);
                        newRootLayerName = baseRootLayerName.replace(baseGUID, newGUID);
                        newRootLayer.name = newRootLayerName;

                        AddLayerAndName(4 + newGUID);
                        SetDirectionalBevel('Front', 4, newGUID, " + directionalBevelParameters + @");
                        HideLayerStyle();
                        activeDocument.activeLayer.fillOpacity = 100;

                        SetDirectionalBevel('Front', 4, '" + m_GUID + "'," + directionalBevelParameters + @"); 
                        SetDirectionalBevel('Left', 3, '" + m_GUID + "'," + directionalBevelParameters + @"); 
                        SetDirectionalBevel('Right', 2, '" + m_GUID + "'," + directionalBevelParameters + @");
                        SetDirectionalBevel('Bottom', 1, '" + m_GUID + "'," + directionalBevelParameters + @");
                        SetDirectionalBevel('Top', 0, '" + m_GUID + "'," + directionalBevelParameters + @"); 

                        ApplyMerged();
                        SelectContinuous(newRootLayerName);
                        GroupSelectedExtra('" + EscapePresetJSString((string)elem.Element("Name")) + "', " + PresetNumber(elem, "Opacity") + ", '" + PhotoshopCustomFunctions.BlendModeEnumToStringID((EPsBlendMode)Enum.Parse(typeof(EPsBlendMode), (string)elem.Element("Blend"), true)) + @"');
                    ";
				}
				// After all children, the base normal is deleted, the scalers are shown again, and
				// the preset group is selected, raised to full opacity and given a scaler. The
				// scaler and normal-channel script text is appended after that call.
				script += @"
                    baseNormal.remove();
                    ToggleNormalScalers('show');
                    activeDocument.activeLayer = presetGroup;
                    presetGroup.opacity = 100;
                    CreateScaler();
                " + PhotoshopCustomFunctions.CreateScalerJS() + CWindowFunctions.SetNormalChannelsJS(false);

				// Tabs and line breaks become spaces because the whole script sits inside one
				// double-quoted JavaScript string, where raw line breaks are not allowed.
				// suspendHistory records the run as one "Apply preset" history step.
				string tempScript = "activeDocument.suspendHistory(\"Apply preset\",\"" + Regex.Replace(script, @"[\n\r\t]", " ") + "\");";
				CommonFunctions.RunInvisibleJSXInstruction("", tempScript, true, true, true, "Applying Preset...", 30);
			}
			#endregion
			else
			{
				// A single normal's values are copied into the fields first, and
				// ApplyNormalProperties then works from those fields.
				SetNormalProperties(_preset);
				ApplyNormalProperties();
			}
			#endregion
			#endregion

			// Restored after either branch, so the widened value only affects this preset run.
			Properties.Settings.Default.Dilation = originalDilation;
		}

		// Encodes a preset value for a single-quoted literal in the group script, which is
		// itself passed as a double-quoted string to suspendHistory, so escapes are doubled.
		private static string EscapePresetJSString(string _value)
		{
			// A null value, as from a missing Name or Curve element, becomes an empty literal.
			if (_value == null)
				return string.Empty;
			StringBuilder sb = new StringBuilder(_value.Length);
			foreach (char c in _value)
			{
				if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
					sb.Append(c);
				else
					sb.Append("\\\\u").Append(((int)c).ToString("x4"));
			}
			return sb.ToString();
		}

		// Reads a preset number and writes it with a '.' decimal point, whatever the locale, so it
		// stays one script argument.
		private static string PresetNumber(XElement _elem, string _name)
		{
			// The default parse also accepts thousands separators and exponents, so "1,500" is
			// written as 1500 and "2e1" as 20; a missing element throws.
			return double.Parse((string)_elem.Element(_name), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Copies one normal definition into the fields that ApplyNormalProperties reads and
		/// switches the object to Normal edit mode. Numbers are read with en-US formatting, so a
		/// '.' decimal point is expected whatever the machine's locale. Enum names match ignoring
		/// case. A missing element or unknown name throws part way through, with the earlier fields
		/// already changed.
		/// </summary>
		private void SetNormalProperties(XElement _xElement)
		{
			XElement _NormalLayers = _xElement;

			m_EditMode = EEditMode.Normal;
			m_Name = (string)_NormalLayers.Element("Name");
			m_Blend = (EPsBlendMode)Enum.Parse(typeof(EPsBlendMode), (string)_NormalLayers.Element("Blend"), true);
			m_Opacity = double.Parse((string)_NormalLayers.Element("Opacity"), new CultureInfo("en-US"));
			m_Scale = double.Parse((string)_NormalLayers.Element("Scale"), new CultureInfo("en-US"));
			m_Shape = (EShape)Enum.Parse(typeof(EShape), (string)_NormalLayers.Element("Shape"), true);
			m_Bevel = (EBevel)Enum.Parse(typeof(EBevel), (string)_NormalLayers.Element("Bevel"), true);
			m_Depth = double.Parse((string)_NormalLayers.Element("Depth"), new CultureInfo("en-US"));
			m_Contrast = double.Parse((string)_NormalLayers.Element("Contrast"), new CultureInfo("en-US"));
			m_Size = double.Parse((string)_NormalLayers.Element("Size"), new CultureInfo("en-US"));
			m_Slant = (ESlant)Enum.Parse(typeof(ESlant), (string)_NormalLayers.Element("Slant"), true);
			m_BevelCurveType = "Linear"; // Never changes
			m_bAntiAliasGloss = true;  // Always anti-alias gloss 
			m_Softness = double.Parse((string)_NormalLayers.Element("Softness"), new CultureInfo("en-US"));
			m_bUseContour = true; // Always use contour (if there's no contour you don't need to specify a curve
			// The curve text is stored as read, and a missing Curve element leaves it null.
			m_Curve = (string)_NormalLayers.Element("Curve");
			m_AntiAlias = double.Parse((string)_NormalLayers.Element("AntiAlias"), new CultureInfo("en-US"));
			m_Falloff = double.Parse((string)_NormalLayers.Element("Falloff"), new CultureInfo("en-US"));
			m_bUseBump = false; // n/a
			m_PlaneFill = double.Parse((string)_NormalLayers.Element("PlaneFill"), new CultureInfo("en-US"));
			m_ZFactor = double.Parse((string)_NormalLayers.Element("ZFactor"), new CultureInfo("en-US"));
		}
	}
}
