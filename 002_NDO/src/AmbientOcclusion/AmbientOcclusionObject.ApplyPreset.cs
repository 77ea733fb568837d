/*
 * Applies an ambient-occlusion preset loaded from an XML file. A root element named
 * AmbientOcclusionGroup holds several presets, and each becomes its own layer set inside a new
 * group. Any other root is one preset, read by SetAOProperties and applied by ApplyAOProperties.
 * ApplyPreset builds the whole group as one script and runs it through
 * CommonFunctions.RunInvisibleJSXInstruction, while ApplyPreset2 builds the group through wrapper
 * object calls, one preset at a time. Both call Initialize first if m_AOLayerSet is null.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using UILibrary;
using System.Text;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace NDO.AmbientOcclusion
{
    public partial class AmbientOcclusionObject
    {
        public void ApplyPreset(string _presetPath)
        {
            // Initialize runs only once, when m_AOLayerSet is still null; later calls reuse the
            // existing layer set.
            if (m_AOLayerSet == null) 
                Initialize();

            // XElement.Load throws on a missing file or bad XML, and nothing here catches it.
            XElement aoPresets = XElement.Load(_presetPath);

            // The root name alone decides the path: AmbientOcclusionGroup builds a group of layer
            // sets, and any other root is read as one preset.
            if(aoPresets.Name.ToString() == "AmbientOcclusionGroup") //has more than layer
            {
                // The script's tail makes a layer section from the current selection, named by the
                // root's Name attribute, and then restores the layer that was active before. If
                // that attribute is missing, .Value throws before any script runs.
                string aoLayers =
                        SetLayerFXJSCustomParams() +
                        @"
                        function GroupSelected(name)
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
	                        dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'layerSection' ), dsc2 );
	
	                        try {
		                        executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                        } catch(e) {}
                        }

                        function Duplicate(name) 
                        {
	                        var dsc1 = new ActionDescriptor();
	                        var ref1 = new ActionReference();
	                        ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                        dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                        dsc1.putString( stringIDToTypeID( 'name' ), name );
	                        dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	                        try {
		                        executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
	                        } catch(e) {}

                            return activeDocument.activeLayer;
	                    }

                        function SetBlendMode(mode) {
	                        var dsc1 = new ActionDescriptor();
	                        var ref1 = new ActionReference();
	                        ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                        dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                        var dsc2 = new ActionDescriptor();
	                        dsc2.putEnumerated( stringIDToTypeID( 'mode' ), stringIDToTypeID( 'blendMode' ), stringIDToTypeID( mode ) );
	                        dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                        try {
		                        executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                        return true;
	                        } catch(e) {
		                        return false;
	                        }
                        }

                        function SetLayerName(fromName, toName) {
	                        var dsc1 = new ActionDescriptor();
	                        var ref1 = new ActionReference();
	                        ref1.putName( stringIDToTypeID( 'layer' ), fromName );
	                        dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                        var dsc2 = new ActionDescriptor();
	                        dsc2.putString( stringIDToTypeID( 'name' ), toName );
	                        dsc1.putObject( stringIDToTypeID( 'to' ), stringIDToTypeID( 'layer' ), dsc2 );
	
	                        try {
		                        executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		                        return true;
	                        } catch(e) {
		                        return false;
	                        }
                        }

                        var activeLayer = activeDocument.activeLayer;
                        var group = GroupSelected('" + EscapeForNestedJSString(aoPresets.Attribute("Name").Value) + @"');
                        activeDocument.activeLayer = activeLayer;
                    ";

                // i tells the first child preset from the rest. The first one sets up the existing
                // active layer set, and each later one works on a duplicate of it.
                int i = 0;
                foreach (XElement aoPreset in aoPresets.Elements())
                {
                    // sId is new for each preset. It makes the duplicate's temporary name and the
                    // sublayer names ao0 to ao3 unique.
                    string sId = (string)ShortGuid.NewGuid();
                    // Builds the shared argument list id, distance, blur, curve. For example,
                    // Distance "12.5", Blur "3" and Curve "soft" give "'<sId>',12.5,3,'soft'".
                    // Passing the numbers through double.Parse and back with InvariantCulture
                    // makes sure they are numbers with a dot decimal. A missing or non-numeric
                    // element throws before the script is built.
                    string aoProperties = "'" + sId + "'," + double.Parse((string)aoPreset.Element("Distance"), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + "," + double.Parse((string)aoPreset.Element("Blur"), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + ",'" + EscapeForNestedJSString((string)aoPreset.Element("Curve")) + @"'";
                    string aoName = EscapeForNestedJSString((string)aoPreset.Element("Name"));
                    // The first preset applies the four directions (Up 0, Down 1, Right 2, Left 3)
                    // to the current layer set and renames it to the preset name.
                    if (i == 0)
                    {
                        aoLayers += @"
                                SetLayerFX('Up', 0, " + aoProperties + @"); 
                                SetLayerFX('Down', 1, " + aoProperties + @"); 
                                SetLayerFX('Right', 2, " + aoProperties + @");
                                SetLayerFX('Left', 3, " + aoProperties + @"); 
                                
                                activeLayer.name = '" + aoName + @"';
                            ";
                    }
                    else {
                        // Each later preset duplicates the active layer set and gives the copy the
                        // preset name. It then renames each of its four children and applies one
                        // direction to each. Child index 3 gets direction 0 (Up), down to child 0,
                        // which gets 3 (Left). The version test runs in C# and is inlined as true
                        // or false. Only the true branch makes each child active before setting
                        // its FX, and then it makes the set active again.
                        aoLayers += @"
                                activeLayer = Duplicate('" + aoName + @"' + '" + sId + @"');
                                activeLayer.name = '" + aoName + @"';

                                if(" + (EvvezoPSWrapper.Version >= 13).ToString().ToLower() + @")
                                {
                                    var aD = activeDocument;
                                    aD.activeLayer = activeLayer.layers[3];
                                    SetLayerName(activeLayer.layers[3].name, 'ao' + 0 + '" + sId + @"');
                                    SetLayerFX('Up', 0, " + aoProperties + @");
                                    aD.activeLayer = activeLayer.layers[2]; 
                                    SetLayerName(activeLayer.layers[2].name, 'ao' + 1 + '" + sId + @"');
                                    SetLayerFX('Down', 1, " + aoProperties + @");
                                    aD.activeLayer = activeLayer.layers[1]; 
                                    SetLayerName(activeLayer.layers[1].name, 'ao' + 2 + '" + sId + @"');
                                    SetLayerFX('Right', 2, " + aoProperties + @");
                                    aD.activeLayer = activeLayer.layers[0];
                                    SetLayerName(activeLayer.layers[0].name, 'ao' + 3 + '" + sId + @"');
                                    SetLayerFX('Left', 3, " + aoProperties + @");
                                    aD.activeLayer = activeLayer; 
                                } 
                                else
                                {
                                    SetLayerName(activeLayer.layers[3].name, 'ao' + 0 + '" + sId + @"');
                                    SetLayerFX('Up', 0, " + aoProperties + @"); 
                                    SetLayerName(activeLayer.layers[2].name, 'ao' + 1 + '" + sId + @"');
                                    SetLayerFX('Down', 1, " + aoProperties + @"); 
                                    SetLayerName(activeLayer.layers[1].name, 'ao' + 2 + '" + sId + @"');
                                    SetLayerFX('Right', 2, " + aoProperties + @");
                                    SetLayerName(activeLayer.layers[0].name, 'ao' + 3 + '" + sId + @"');
                                    SetLayerFX('Left', 3, " + aoProperties + @"); 
                                }
                            ";
                    }
                    // Opacity and blend mode are set on activeLayer for every preset. SetBlendMode
                    // acts on the target layer, so it needs the set to be active at this point.
                    aoLayers += @"
                            activeLayer.opacity = " + double.Parse((string)aoPreset.Element("Opacity"), CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture) + @";
                            SetBlendMode('" + EscapeForNestedJSString((string)aoPreset.Element("Blend")) + @"');
                        ";
                    // After the first pass, every later preset takes the duplicate path.
                    i++;
                }
                // Selects the parent of the last layer set when the script ends.
                aoLayers += @"activeDocument.activeLayer = activeLayer.parent;";

                // Tabs and line breaks become spaces so the script fits inside one double-quoted
                // argument to suspendHistory. This gives a single history step named "Apply AO
                // preset". Because of this second layer of quoting, EscapeForNestedJSString
                // doubles its backslashes.
                string javascriptCode = "activeDocument.suspendHistory(\"Apply AO preset\",\"" + Regex.Replace(aoLayers, @"[\n\r\t]", " ") + "\");";
                CommonFunctions.RunInvisibleJSXInstruction("", javascriptCode, true, true, true, "Generating AO...", 30);

            } else {
                // In the single-preset case the root element itself holds the preset fields.
                SetAOProperties(aoPresets);
                ApplyAOProperties();
            }
        }

        // The generated script is itself embedded in a double-quoted string, so
        // escapes are written with a doubled backslash to survive both parses.
        private static string EscapeForNestedJSString(string value)
        {
            // A null value, such as a missing XML element, turns into an empty string literal in
            // the script.
            if (value == null)
                return "";

            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char c in value)
            {
                if (char.IsLetterOrDigit(c) || c == ' ' || c == '_' || c == '-' || c == '.')
                    sb.Append(c);
                else
                    sb.Append("\\\\u").Append(((int)c).ToString("x4"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Does the same job as ApplyPreset, but through the wrapper's object calls, one preset at
        /// a time, instead of as one script. In the group case it shows a Done dialog at the end.
        /// </summary>
        public void ApplyPreset2(string _presetPath)
        {
            if (m_AOLayerSet == null)
                Initialize();

            XElement aoPresets = XElement.Load(_presetPath);
            // isGroup is 1 only when the root is named AmbientOcclusionGroup.
            int isGroup = (aoPresets.Name.ToString() == "AmbientOcclusionGroup") ? 1 : 0;
            object groupLayerSet = null;
            if (isGroup == 1)
            {
                // CAmbientOcclusionScaler stays hidden while the group is built and is shown again
                // once the group is done.
                CAmbientOcclusionScaler.Hide();
                // The active layer is saved before grouping and set back afterward, so the first
                // preset works on that layer set.
                object activeLayer = this.App.ActiveDocument.ActiveLayer;
                groupLayerSet = PhotoshopCustomFunctions.GroupSelected(aoPresets.Attribute("Name").Value);

                this.App.ActiveDocument.ActiveLayer = activeLayer;
                int i = 0;
                foreach (XElement aoPreset in aoPresets.Elements())
                {
                    if (i == 0)
                    {                        
                        // SetAOProperties fills m_Name, m_Opacity and m_Blend, which are then
                        // copied onto m_AOLayerSet before the effect is applied.
                        SetAOProperties(aoPreset);
                        m_AOLayerSet.Name = m_Name;
                        m_AOLayerSet.Opacity= m_Opacity;
                        m_AOLayerSet.BlendMode = m_Blend;
                        ApplyAOProperties();
                    }
                    else
                    {
                        // The properties are loaded before Duplicate(true) runs. After it, the
                        // opacity and blend values go to m_AOLayerSet.
                        SetAOProperties(aoPreset);
                        Duplicate(true);
                        m_AOLayerSet.Opacity = m_Opacity;
                        m_AOLayerSet.BlendMode = m_Blend;
                    }

                    i++;
                }

                // Ends with the group returned by GroupSelected as the active layer.
                this.App.ActiveDocument.ActiveLayer = groupLayerSet;
                CAmbientOcclusionScaler.Show();
                // This dialog shows only in the group case.
                new CEHModalDialog("Done!", "Presets", false).ShowDialog();
            }
            else
            {
                // In the single-preset case the root element is the preset itself, as in
                // ApplyPreset.
                SetAOProperties(aoPresets);
                ApplyAOProperties();
            }
        }
    }
}
