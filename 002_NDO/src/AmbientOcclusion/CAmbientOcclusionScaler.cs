/*
 * Builds a working document for ambient occlusion by copying the active document, putting its
 * layer in a group named by m_Name and placing a solid white layer under it. CreateScaler
 * assembles an ExtendScript program as a C# string and runs it through CommonFunctions inside one
 * suspendHistory call, so all steps form a single history state. CreateScaler2 does similar steps
 * over COM through PhotoshopCustomFunctions and returns the duplicate result. Both paths do
 * nothing when the active document already has a layer named "white". Hide and Show change the
 * group's opacity, and App caches the application object on first use.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using NDO;
using UILibrary;
using System.IO;
using System.Windows;

namespace NDO.AmbientOcclusion
{
    class CAmbientOcclusionScaler
    {
        /// <summary>
        /// Group name shared by both build paths and by Hide and Show, which find the group through
        /// this name.
        /// </summary>
        private static string m_Name = "OCCLUSION";
        /// <summary>
        /// Starts null and is filled the first time the App property is read, then reused.
        /// </summary>
        private static dynamic m_App = null;

        /// <summary>
        /// Builds the script text at call time, so the current IsTileable and Dilation settings are
        /// spliced in as literals. IsTileable is lowercased to become the script literal true or
        /// false, and Dilation becomes the radius argument of tileLayer.
        /// </summary>
        public static void CreateScaler()
        {
            // If the document name contains " [", the part before the last " [" is used as the
            // material name and the copy is saved beside the source: "Brick [Normal].psd" gives
            // "Brick [AO].psd". Otherwise adPath stays empty and the copy is not saved. tileLayer
            // only runs when the active layer covers the whole canvas. It doubles the canvas,
            // merges wrap-around copies offset by the width and then by the width and height, and
            // crops the centre grown by radius on each side: 1024x1024 with radius 16 crops
            // [496,496,1552,1552], giving 1056x1056.
            string script = @"
                function LayerExists(name)
                {
                    ref = new ActionReference();
                    ref.putName(stringIDToTypeID('layer'), name);

                    try
                    {
                        name = executeActionGet(ref).getString(stringIDToTypeID('name'));
                        return true;
                    }
                    catch (e)
                    {
                        return false;
                    }
                }

                function DuplicateToNewDocument(document, name, merged) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'document' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( document ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	                dsc1.putBoolean( stringIDToTypeID( 'merged' ), merged );
	
	                try {
		                executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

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

                function AddSolidColorLayer(name, r, g, b)
                {
                    var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'contentLayer' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
                    dsc2.putString( stringIDToTypeID( 'name' ), name );
	                var dsc3 = new ActionDescriptor();
	                var dsc4 = new ActionDescriptor();
	                dsc4.putDouble( stringIDToTypeID( 'red' ), r );
	                dsc4.putDouble( stringIDToTypeID( 'green' ), g );
	                dsc4.putDouble( charIDToTypeID( 'Bl  ' ), b );
	                dsc3.putObject( stringIDToTypeID( 'color' ), stringIDToTypeID( 'RGBColor' ), dsc4 );
	                dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'solidColorLayer' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'contentLayer' ), dsc2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
	                } catch(e) {
	                }

                    return activeDocument.activeLayer;
                }

                function DeleteLayerMask(apply)
                {
                    var dsc1 = new ActionDescriptor();
                    var ref1 = new ActionReference();
                    ref1.putEnumerated(stringIDToTypeID('channel'), stringIDToTypeID('channel'), stringIDToTypeID('mask'));
                    dsc1.putReference(stringIDToTypeID('null'), ref1);
                    dsc1.putBoolean(stringIDToTypeID('apply'), apply);

                    try
                    {
                        executeAction(stringIDToTypeID('delete'), dsc1, DialogModes.NO);
                        return true;
                    }
                    catch ( e )
                    {
                        return false;
                    }
                }

                function DuplicateLayerToNewDocument() {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'document' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var ref2 = new ActionReference();
	                ref2.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'using' ), ref2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'make' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function IsSizeOfDocument()
                {
	                try
	                {
		                var aD = activeDocument;
		                var bounds = aD.activeLayer.bounds;
		                var width = aD.width;
		                var height = aD.height;

		                if (bounds[0] != 0 || bounds[1] != 0 || bounds[2] != width || bounds[3] != height)
		                {
			                return false;
		                }
		                else return true;
	                }
	                catch (e)
	                {
		                return false;
	                }
                }

                function tileLayer(radius, newDoc) 
                {
                    if(!IsSizeOfDocument()) return;

                    if(newDoc)
                    {
                        DuplicateLayerToNewDocument();
                    }

                    var aD = activeDocument;
					var layer = aD.activeLayer;
					var width = aD.width;
					var height = aD.height;
					
					layer.isBackgroundLayer = false;
					aD.resizeCanvas(width*2, height*2);
					
					var tiler = layer.duplicate(aD, ElementPlacement.PLACEATBEGINNING);
					tiler.applyOffset(width,  0, OffsetUndefinedAreas.WRAPAROUND);
					
					layer = tiler.merge();
					tiler = layer.duplicate(aD, ElementPlacement.PLACEATBEGINNING);
					tiler.applyOffset(width,  height, OffsetUndefinedAreas.WRAPAROUND);
					layer = tiler.merge();
					
					activeDocument.crop ([(width/2)-radius,(height/2)-radius,(width*1.5)+radius,(height*1.5)+radius]);
                }
                
                function CreateScaler()
                {  
                    var adName = activeDocument.name;
                    var adPath = '';
                    var isNDOMade = adName.lastIndexOf(' [') != -1;
                    var documentName;

                    if(isNDOMade)
                    {
                        var materialName = adName.substr(0, adName.lastIndexOf(' ['));
                        documentName = materialName + ' [AO].psd';
                        adPath = Folder(activeDocument.path + '/' + documentName).fsName;
                    }
                    else documentName = 'Ambient Occlusion Document';

                    var footerName = 'white';

                    if(!LayerExists(footerName))
                    {
                        var document;

                        DuplicateToNewDocument('first', documentName, true);
                        document = activeDocument;
                        (document.artLayers.add()).remove();
                        var aL = document.activeLayer;" + CWindowFunctions.SetNormalChannelsJS(true) + @"
                        if(aL.isBackgroundLayer)
                            aL.isBackgroundLayer = false;

                        if(" + NDO.Properties.Settings.Default.IsTileable.ToString().ToLower() + @")
                        {
                            tileLayer(" + NDO.Properties.Settings.Default.Dilation + @", false);
                        }
                        
                        var ContextFilename = document.info.instructions;
                        var activeLayer = document.activeLayer;

                        GroupSelected('" + m_Name + @"');
                        var footer = AddSolidColorLayer(footerName, 255, 255, 255);
                        DeleteLayerMask(false);

                        document.activeLayer = activeLayer;
                        activeLayer.move(footer, ElementPlacement.PLACEBEFORE);

                        if(adPath != '')
                        {
	                        var m_Dsc1 = new ActionDescriptor();
	                        var m_Dsc2 = new ActionDescriptor();
	                        m_Dsc2.putBoolean( stringIDToTypeID( 'maximizeCompatibility' ), false );
                            m_Dsc1.putObject(stringIDToTypeID('as'), stringIDToTypeID('photoshop35Format'), m_Dsc2);
                            m_Dsc1.putPath(stringIDToTypeID('in'), new File(adPath));

                            try
                            {
                                executeAction(stringIDToTypeID('save'), m_Dsc1, DialogModes.NO);
                            }
                            catch (e)
                            {

                            }
                        }
                    }
                }

                CreateScaler();
                ";

            // The script is placed inside a double-quoted argument of suspendHistory, so newlines,
            // carriage returns and tabs become spaces to keep that string on one line. This is
            // also why the script uses single quotes. A // comment added to the script would
            // comment out everything after it once flattened.
            string command = "activeDocument.suspendHistory(\"Create AO group\",\"" + System.Text.RegularExpressions.Regex.Replace(script, @"[\n\r\t]", " ") + "\");";
            // Hands the wrapped command to the shared runner with the "Preparing..." label. The
            // remaining flags and the number are passed through unchanged.
            CommonFunctions.RunInvisibleJSXInstruction("", command, true, false, false, "Preparing...", 30);
        }

        /// <summary>
        /// Returns whatever DuplicateToNewDocument returns, or null when a "white" layer already
        /// exists and nothing is built.
        /// </summary>
        public static dynamic CreateScaler2()
        {
            dynamic d = null;

            // The ShortGuid suffix gives each copy a distinct name, so repeated runs don't produce
            // same-named documents.
            var documentName = "Ambient Occlusion document " + (string)ShortGuid.NewGuid();
            var footerName = "white";

            if (!PhotoshopCustomFunctions.LayerExists(footerName))
            {
                d = PhotoshopCustomFunctions.DuplicateToNewDocument("first", documentName, true);

                // Keeps the layer that is active right after duplication. AddSolidColorLayer makes
                // the new fill layer active, so this reference is needed later to select and move
                // the original back.
                dynamic activeLayer = App.ActiveDocument.ActiveLayer;

                try
                {
                    if (App.ActiveDocument.ActiveLayer.IsBackgroundLayer)
                    {
                        App.ActiveDocument.ActiveLayer.IsBackgroundLayer = false;
                    }
                } catch (COMException)
                {
                    // throws a COM exception if the document doesn't have a background layer
                }
                // Must come before Hide, because Hide finds the group by m_Name and the group only
                // exists after this call.
                PhotoshopCustomFunctions.GroupSelected(m_Name);
                // Sets the group's opacity to 0 while the footer is added and layers are moved.
                // Show at the end sets it back to 100.
                Hide();
                
                var footer = PhotoshopCustomFunctions.AddSolidColorLayer(footerName, 255, 255, 255);
                // Removes the mask on the newly made fill layer without applying it to the layer.
                PhotoshopCustomFunctions.DeleteLayerMask(false);


                App.ActiveDocument.ActiveLayer = activeLayer;
                // Puts the original layer before the white footer, so the white layer ends up
                // beneath it.
                activeLayer.MoveBefore(footer);

                // When the kept layer is named "Creating normal", the layers are ungrouped again
                // before the group is shown.
                if (activeLayer.Name == "Creating normal")
                {
                    PhotoshopCustomFunctions.UngroupLayers();
                }
                Show();
                
            }

            return d;
        }

        /// <summary>
        /// Any COMException from the opacity call is ignored, so the build goes on even when the
        /// opacity cannot be set.
        /// </summary>
        public static void Hide()
        {
            try
            {
                PhotoshopCustomFunctions.SetOpacityOfLayer(0, m_Name);
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// Counterpart of Hide, setting the group's opacity back to 100. Any COMException is
        /// ignored in the same way.
        /// </summary>
        public static void Show()
        {
            try
            {
                PhotoshopCustomFunctions.SetOpacityOfLayer(100, m_Name);
            }
            catch (COMException)
            {
            }
        }

        /// <summary>
        /// Reads EvvezoPSWrapper.App only while the cache is null. Later reads return the cached
        /// object, even if the wrapper's value has changed.
        /// </summary>
        static dynamic App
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
    }
}
