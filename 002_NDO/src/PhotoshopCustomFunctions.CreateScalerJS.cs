/*
 * Supplies Photoshop scripting for building a layer stack and for opening a file. CreateScalerJS
 * returns a fixed ExtendScript source whose CreateScaler function, once run inside Photoshop,
 * groups the selected layers under 'NORMAL' and adds a grey solid fill layer with a channel mixer
 * layer above it. If the document has never been saved, the script also saves it to a random
 * folder under the user data folder and records a previewer path in a runtime file. OpenFile opens
 * a path directly through action manager calls made from C#. The two methods share no state and
 * need no call order.
 */
using System;
using System.Linq;
using UILibrary;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Returns the same literal on every call. The text only declares functions and calls none
        /// at top level, so loading it changes nothing until CreateScaler is invoked. CreateScaler
        /// does its setup only when no layer named with a single space exists; that is the name it
        /// gives the mixer, so a second run on the same document does nothing. It clears background
        /// status first, since a background layer cannot be moved. It converts grayscale documents
        /// to RGB before building colour layers. It then groups, adds the fill, adds the mixer, and
        /// moves the original layer directly above the fill.
        /// </summary>
        public static string CreateScalerJS()
        {
            // Every make helper swallows its own error and still returns
            // activeDocument.activeLayer, so a failed creation hands back whichever layer was
            // active before. DeleteLayerMask with apply false discards the new layer's mask
            // instead of merging it into pixels. getRandomLetter scales Math.random() by 25 and
            // rounds, giving indices 0 to 25. getGUID joins four letter pairs with up to three
            // optional ' - ' separators, for example 'aB - cdEfgH'. In CreateScaler, reading
            // fullName throws for an unsaved document. Only in that case does it save a copy under
            // a fresh random folder and write the previewer path into currentProject.dat.
            return @"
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

                    return activeDocument.activeLayer;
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

                function AddChannelMixerLayer(name, red, green, blue, constant) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putClass( stringIDToTypeID( 'adjustmentLayer' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                var dsc2 = new ActionDescriptor();
	                dsc2.putString( stringIDToTypeID( 'name' ), name );
	                var dsc3 = new ActionDescriptor();
	                dsc3.putEnumerated( stringIDToTypeID( 'presetKind' ), stringIDToTypeID( 'presetKindType' ), stringIDToTypeID( 'presetKindCustom' ) );
	                var dsc4 = new ActionDescriptor();
	                dsc4.putUnitDouble( stringIDToTypeID( 'red' ), stringIDToTypeID( 'percentUnit' ), red );
	                dsc3.putObject( stringIDToTypeID( 'red' ), stringIDToTypeID( 'channelMatrix' ), dsc4 );
	                var dsc5 = new ActionDescriptor();
	                dsc5.putUnitDouble( charIDToTypeID( 'Grn ' ), charIDToTypeID( '#Prc' ), green );
	                dsc3.putObject( stringIDToTypeID( 'green' ), stringIDToTypeID( 'channelMatrix' ), dsc5 );
	                var dsc6 = new ActionDescriptor();
	                dsc6.putUnitDouble( charIDToTypeID( 'Bl  ' ), charIDToTypeID( '#Prc' ), blue );
                    dsc6.putUnitDouble( stringIDToTypeID( 'constant' ), stringIDToTypeID( 'percentUnit' ), constant );
	                dsc3.putObject( stringIDToTypeID( 'blue' ), stringIDToTypeID( 'channelMatrix' ), dsc6 );
	                dsc2.putObject( stringIDToTypeID( 'type' ), stringIDToTypeID( 'channelMixer' ), dsc3 );
	                dsc1.putObject( stringIDToTypeID( 'using' ), stringIDToTypeID( 'adjustmentLayer' ), dsc2 );
	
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

                function UngroupLayers() 
                {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	
	                try {
		                executeAction( stringIDToTypeID( 'ungroupLayersEvent' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                function SelectLayerByName(name) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putName( stringIDToTypeID( 'layer' ), name );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putBoolean( stringIDToTypeID( 'makeVisible' ), false );
	
	                try {
		                executeAction( stringIDToTypeID( 'select' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

function getRandomLetter()
{
	var alphabet = ['a','b','c','d','e','f','g','h','i','j','k','l','m','n','o','p','q','r','s','t','u','v','w','x','y','z'];
	var randomLetter = alphabet[Math.round(Math.random()*(26 - 1))];
	var randomCasedLetter = Math.round(Math.random()) == 1 ? randomLetter : randomLetter.toUpperCase();
	
	return randomCasedLetter;
}


function getGUID()
{
	return getRandomLetter()+getRandomLetter() + (Math.round(Math.random()) == 1 ? ' - ' : '') + getRandomLetter()+getRandomLetter() + (Math.round(Math.random()) == 1 ? ' - ' : '') + getRandomLetter()+getRandomLetter() + (Math.round(Math.random()) == 1 ? ' - ' : '') + getRandomLetter()+getRandomLetter() ;
}

function getRuntimePath(runtimetype)
{
	var runtimePath = Folder.userData.fsName + '/Evvezo SUITE/' + runtimetype + 'runtime';

    if (!Folder(runtimePath).exists)
    {
        Folder(runtimePath).create();
    }

    return runtimePath;
}

        function CreateScaler()
                {
                    var scalerName = 'NORMAL';
                    var headerName = ' ';
                    var footerName = '  ';

                    if(!LayerExists(headerName))
                    {
                        var activeDoc = activeDocument;
                        var activeLayer = activeDoc.activeLayer;
                    
                        if(activeLayer.typename != 'LayerSet')
                        {
                            if(activeLayer.isBackgroundLayer)
                                activeLayer.isBackgroundLayer = false;
                        }

                        if(activeDoc.mode == DocumentMode.GRAYSCALE) 
                        {
                            var desc = new ActionDescriptor();
                            desc.putClass(charIDToTypeID('T   '), charIDToTypeID('RGBM'));
                            executeAction(stringIDToTypeID('convertMode'), desc, DialogModes.NO);
                        }

                        GroupSelected(scalerName);
                        var footer = AddSolidColorLayer(footerName, 128, 128, 128);
                        DeleteLayerMask(false);
                        var header = AddChannelMixerLayer(headerName, 100, 100, 100, 50);
                        DeleteLayerMask(false);
                    
                        activeDoc.activeLayer = activeLayer;
                        activeLayer.move(footer, ElementPlacement.PLACEBEFORE);
                        if (SelectLayerByName('Creating normal'))
                        {
                            UngroupLayers();
                            activeDoc.activeLayer = activeDoc.layerSets[scalerName].layerSets[0];
                        }

 try
{
    var path = activeDoc.fullName.fsName;
}
catch(e)
{
    var tempFolderPath = new Folder(Folder.userData.fsName + '/previewer/' + getGUID());
    var tempFolder = new Folder(tempFolderPath);
    tempFolder.create();

    var saveFile = new File(tempFolderPath + '/BaseMaterial [Normal].psd');
    var saveOptions = new PhotoshopSaveOptions();
    activeDoc.saveAs(saveFile, saveOptions, false, Extension.LOWERCASE);

    var previewerPath = tempFolderPath + '/previewer';
    Folder(previewerPath).create();

    var projectFile = File(getRuntimePath('script') + '/currentProject.dat');
    projectFile.open('w');
    projectFile.write(previewerPath);
    projectFile.close();

        }
                    }
                }";
        }

        /// <summary>
        /// Opens the document at _path through an action descriptor rather than a DOM open call.
        /// Returns true when the action completes and false when it throws for whatever reason, so
        /// callers get no error detail.
        /// </summary>
        public static bool OpenFile(string _path)
        {
            // The descriptor carries the single argument of the open action.
            var desc = EvvezoPSWrapper.GetActionDescriptor();
            // The path goes under the 'null' key, the same target key the script's helpers use for
            // their references. _path is passed on as given, with no existence check here.
            desc.PutPath((int)App.StringIDToTypeID("null"), _path);
            try
            {
                // Dialogs are suppressed so the open does not stop to wait for user input. The
                // casts turn the type IDs and the enum into the int parameters this ExecuteAction
                // call takes.
                App.ExecuteAction((int)App.StringIDToTypeID("open"), desc, (int)EPsDialogModes.psDisplayNoDialogs);
                // Reached only when ExecuteAction returns without throwing.
                return true;
            }
            catch (Exception)
            {
                      // Every exception type lands here, so any failure is reported only as false.
                      return false;
            }

        }
        }
    }
