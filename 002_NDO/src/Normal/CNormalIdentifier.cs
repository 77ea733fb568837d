/*
 * Works out which layer or group a new normal layer should be attached to, based on the active
 * layer and the requested root type, and may change the host document's layers along the way. A
 * group (layerSectionStart) is handled in one branch, and a plain layer in another that looks at
 * its parent group. For the Roughness, Specular and Metallic root types with auto-create enabled,
 * a layer is added and null is returned. For Albedo inside a group, a generated script gives the
 * group's child layers a new ID. Otherwise the parent group, or null, is returned.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using NDO.Properties;
using UILibrary;

namespace NDO.Normal
{
    internal class CNormalIdentifier
    {
        /// <summary>
        /// Filled from the wrapper the first time App is read, and returned from this cache after
        /// that.
        /// </summary>
        private static dynamic m_App;

        private static object App
        {
            get
            {
                if (m_App == null)
                {
                    m_App = EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }

        public static object GetNormal(ERootType _rootType, Layer _activeLayer)
        {
            if (_activeLayer == null || _activeLayer.Name == "")
            {
                // A missing or unnamed layer is replaced so the later reads of LayerType, Name and
                // LastLayerName have an object to work on.
                _activeLayer = new Layer(true);
            }
            // Despite its name, this holds the document's active layer (possibly a group), not the
            // application.
            dynamic app = EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
            bool isRoot = _rootType == ERootType.Roughness || _rootType == ERootType.Specular ||
                          _rootType == ERootType.Metallic;

            if (_activeLayer.LayerType == "layerSectionStart")
            {
                if ((isRoot) && (Settings.Default.AutoCreateNormal))
                {
                    dynamic layer = PhotoshopCustomFunctions.AddLayer();

                    // True when the newly added layer was created inside the active group.
                    dynamic vReturn = layer.Parent == app;
                    if (vReturn && _activeLayer.LastLayerName.Contains("rootType="))
                    {
                        layer.MoveBefore(app);
                        PhotoshopCustomFunctions.CloseGroup(app);
                        EvvezoPSWrapper.App.ActiveDocument.ActiveLayer = layer;
                    }
                    return (null);
                }
                if (_rootType == ERootType.Albedo)
                {
                    var name = _activeLayer.LastLayerName;
                    var substring1 = "gUID=[";
                    // Takes the text between "gUID=[" and the next "];", e.g. "a gUID=[abc]; "
                    // gives "abc".
                    var UID = name.Substring(name.IndexOf(substring1) + substring1.Length);
                    UID = UID.Substring(0, UID.IndexOf("];"));

                    var newUID = ShortGuid.NewGuid();
                    var newUIDString = newUID.ToString();

                    // A name that already ends in "; " skips the rewrite.
                    if (!name.EndsWith("; "))
                    {
                        // The old ID is passed as character codes so that quotes in it cannot
                        // break the script text. For each child layer, the script cuts the name at
                        // its last "; " and swaps the old ID for the new one.
                        var script = 
@"
var uid = String.fromCharCode(" + string.Join(",", UID.Select(c => (int)c)) + @");
var newuid = '" + newUIDString + @"';

var layerSet = activeDocument.activeLayer;
var layers = layerSet.layers;

for(var i = 0; i < layers.length; i++)
{
    var oldName = layers[i].name;
    var newName = oldName.substring(0, oldName.lastIndexOf('; '));
    newName = newName.replace(uid, newuid);

    if(" 
+ (EvvezoPSWrapper.Version >= 13).ToString().ToLower() + @")
    {
        layers[i].name = newName;
    }
    else SetLayerName(oldName, newName);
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
";
                        // Tabs and line breaks become spaces so the script can sit inside the
                        // quoted string given to suspendHistory.
                        var scriptSmall = Regex.Replace(script, "[\n\r\t]", " ");

                        string Call = "activeDocument.suspendHistory(\"Clean duplicate\",\"" + scriptSmall + "\");";

                        // When the version text starts with "9", the raw script runs without the
                        // suspendHistory wrapper.
                        EvvezoPSWrapper.App.DoJavaScript((EvvezoPSWrapper.Version.ToString().StartsWith("9")) ? script : Call, null, null);
                    }

                    return (app);
                }
                return (null);
            }

            // layer parent
            dynamic ts = app.Parent;

            // current layer name
            string name0 = _activeLayer.Name;
            // Set when the last layer in the parent's collection has a name containing
            // "rootType=". A COMException leaves it false.
            bool flag = false;
            try
            {
                if (ts.Layers[ts.Layers.Count].Name.Contains("rootType="))
                {
                    flag = true;
                }
            }
            catch (COMException)
            {
            }
            try
            {
                if ((isRoot) && Settings.Default.AutoCreateNormal)
                {
                    if (flag)
                    {
                        PhotoshopCustomFunctions.CloseGroup(ts);
                    }
                    if (EvvezoPSWrapper.App.ActiveDocument.ArtLayers.Count > 1)
                    {
                        PhotoshopCustomFunctions.AddLayer();
                    }
                    return (null);
                }
                // Names that are a single space, start with the digits 0 to 4, or contain
                // "rootType=" return the parent only when the flag is set.
                if ((name0 == " " || name0[0] == '0' || name0[0] == '1' || name0[0] == '2' 
                    || name0[0] == '3' || name0[0] == '4' || name0.Contains("rootType=")))
                {
                    return (flag ? ts : null);
                }
                if (flag && (Settings.Default.AutoCreateNormal))
                {
                    // Moves the active layer out in front of its group, closes the group and
                    // selects the layer again.
                    app.MoveBefore(ts);
                    PhotoshopCustomFunctions.CloseGroup(ts);
                    EvvezoPSWrapper.App.ActiveDocument.ActiveLayer = app;
                }
                return (null);
            }
            catch (Exception)
            {
            }
            return null;
        }
    }
}
