/*
 * A WPF user control whose handlers drive Photoshop to start a normal on the active document,
 * either the first one or another one inside an existing NORMAL group. A layer named by a single
 * space marks that normals already exist. CreateNormalFromUncontained does the preparation and
 * finishing as flattened JSX scripts, each run as one history step. Button_Click does the same
 * preparation through the dynamic Photoshop wrapper object. Both briefly force the
 * AutoCreateNormal setting on while a NormalObject is built, then reload the UI and refresh the
 * "Normal" previewer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System;
using UILibrary;
using System.Linq;
using NDO.Normal;
using System.IO;
using System.Windows.Media.Media3D;
using System.Text.RegularExpressions;

/// <summary>
/// Logique d'interaction pour UncontainedView.xaml
/// </summary>
namespace NDO
{
    public partial class UncontainedView : UserControl
    {
        public UncontainedView()
        {
            InitializeComponent();
        }

        private void MenuItem_File_NewDocument(object sender, MouseButtonEventArgs e)
        {
            // Only one DocumentWindow may be open at a time, so a second request does nothing.
            if (CWindowFunctions.IsWindowOpen<DocumentWindow>())
            {
                return;
            }

            // The setting chooses between the shared NewDocument helper and showing the window
            // directly and attaching it to Photoshop.
            if (Properties.Settings.Default.CreateDocumentViewVisibility)
            {
                CWindowFunctions.NewDocument("New NDO normal");
            }
            else
            {
                DocumentWindow form = new DocumentWindow();
                form.Show();
                CommonFunctions.AttachToPhotoshop(form);
            }
        }

        // Preampble without default normal
        private void CreateNormalFromUncontained(object sender, RoutedEventArgs e)
        {
            // The root type comes from the main window's data context. It goes into the script as
            // a string and into NormalObject. For Selection, PathOpen and PathClosed roots, a
            // background layer is left as it is.
            ERootType type = (CWindowFunctions.mainWindow.DataContext as Layer).RootType;

            // Prepare for fake group
            String jsx =
                @"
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
            }

            function setContourFile(filePath) {
	            var dsc1 = new ActionDescriptor();
	            var ref1 = new ActionReference();
	            ref1.putProperty( stringIDToTypeID( 'property' ), stringIDToTypeID( 'shapeCurveType' ) );
	            ref1.putEnumerated( stringIDToTypeID( 'application' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	            dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	            dsc1.putPath( stringIDToTypeID( 'to' ), filePath );
	
	            try {
		            executeAction( stringIDToTypeID( 'set' ), dsc1, DialogModes.NO );
		            return true;
	            } catch(e) {
		            return false;
	            }
            }

            var underlyingRoot = '" + type.ToString() + @"';
            var normalScalerExists = LayerExists(' ');
            var aD = activeDocument;
            var aL = aD.activeLayer;
            var convertBackground = (aL.isBackgroundLayer && underlyingRoot != 'Selection' && underlyingRoot != 'PathOpen' && underlyingRoot != 'PathClosed') ? true : false;

            var layerSet;

            if(normalScalerExists)
            {
                if(convertBackground) aL.isBackgroundLayer = false;
                aL.move(aD.layerSets['NORMAL'].layers[0], ElementPlacement.PLACEAFTER);
            }
            else
            {
                setContourFile(new File( '" + CommonFunctions.FixPath(EvvezoPSWrapper.GetScriptRoot()) +
                @"/Contours/standard.shc'));
                if(aD.mode == DocumentMode.GRAYSCALE) aD.changeMode(ChangeMode.RGB);

                if(aL.typename != 'LayerSet')
                {
                    if(convertBackground)
                    {
                        aL.isBackgroundLayer = false;
                        layerSet = GroupSelected('Creating normal');
                    }

                    aD.activeLayer = aL;
                }
            }
            ";

            // Newlines, carriage returns and tabs become spaces so the script fits on one line
            // inside the double-quoted argument of suspendHistory. This only works because the
            // script itself uses single quotes only. All its changes become one undo step named
            // "Prepare normal creation".
            String jsx1 = "activeDocument.suspendHistory(\"Prepare normal creation\",\"" + Regex.Replace(jsx, "[\n\r\t]", " ") + "\");";

            var app = EvvezoPSWrapper.App;
            // The preparation must finish before NormalObject is built, because the new normal
            // relies on the moved or converted active layer.
            CommonFunctions.RunInvisibleJSXInstruction("", jsx1, true, false, false, "Preparing...", 30);

            //Create the normal!
            bool previousAuto = Properties.Settings.Default.AutoCreateNormal;
            // The previous value is saved first and restored right after construction, so the
            // forced value lasts only for this one NormalObject.
            Properties.Settings.Default.AutoCreateNormal = true;
            NormalObject path = new NormalObject(type);
            Properties.Settings.Default.AutoCreateNormal = previousAuto;

            // Now apply the Scaler system remove it from the stack
            jsx = PhotoshopCustomFunctions.CreateScalerJS() +
            @"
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

            CreateScaler();
            " +
            CWindowFunctions.SetNormalChannelsJS(false);

            // Remove History
            jsx1 = "activeDocument.suspendHistory(\"Create NDO group\",\"" + Regex.Replace(jsx, "[\n\r\t]", " ") + "\");";

            // The second script defines the scaler helpers, calls CreateScaler, and then sets the
            // normal channels, all as one undo step named "Create NDO group". Unlike Button_Click,
            // this runs whether or not normals existed beforehand.
            CommonFunctions.RunInvisibleJSXInstruction("", jsx1, true, false, false, "Finalizing...", 30);
            // The UI is reloaded before the previewer reads the active document, so both reflect
            // the new normal.
            CWindowFunctions.ReloadUI();
            CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", true, false);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);

            // Members are resolved at run time on this dynamic object, so a misspelled property or
            // method fails only when that line executes.
            dynamic app = EvvezoPSWrapper.App;
            ERootType type = (CWindowFunctions.mainWindow.DataContext as Layer).RootType;

            // Store important information to handle edge cases
            bool normalsExist = PhotoshopCustomFunctions.LayerExists(" ");
            // This holds a group only when a background layer was converted in the first-normal
            // branch. It stays null otherwise.
            dynamic group = null;


            // Existing normals mean a NORMAL group is present, so the active layer is placed
            // inside that group rather than getting a fresh setup.
            if(normalsExist)
            {
                // Make sure this layer is not the background
                dynamic layer = app.ActiveDocument.ActiveLayer;
                if (layer.IsBackgroundLayer && type != ERootType.Selection && type != ERootType.PathOpen && type != ERootType.PathClosed)
                {
                    // Clearing the background flag turns the background into an ordinary layer
                    // that can be moved in the stack.
                    layer.IsBackgroundLayer = false;
                }
                // Move after the top layer of the NORMAL group
                layer.MoveAfter(app.ActiveDocument.LayerSets["NORMAL"].Layers[1]);
            }
            else
            {
                // First normal in the document: the default contour file is set, a grayscale
                // document is converted, and the active layer is prepared.
                CNormalCommon.SetDefaultContourFile();

                // Convert grayscale document to RGB
                dynamic doc = app.ActiveDocument;
                if ((int)doc.Mode == 1) doc.ChangeMode(2, null);

                // Convert underlying layer
                dynamic underLayer = doc.ActiveLayer;
                // Only art layers are converted and grouped; layer sets and other layer kinds are
                // left untouched.
                if ((int)underLayer.LayerType == (int)EPsLayerType.psArtLayer)
                {
                    if (underLayer.IsBackgroundLayer && type != ERootType.Selection && type != ERootType.PathOpen && type != ERootType.PathClosed)
                    {
                        underLayer.IsBackgroundLayer = false;
                        // The unlocked background layer is wrapped in a new group called "Creating
                        // normal". That group is made active later, before the scaler is created.
                        group = PhotoshopCustomFunctions.GroupSelected("Creating normal", 0d, "normal");
                    }
                }

                // Restore the underlying layer as active layer
                doc.ActiveLayer = underLayer;
            }

            bool previousAuto = Properties.Settings.Default.AutoCreateNormal;
            Properties.Settings.Default.AutoCreateNormal = true;
            NormalObject path;
            // The finally block restores the setting even if the NormalObject constructor throws.
            try
            {
                path = new NormalObject(type);
            }
            finally
            {
                Properties.Settings.Default.AutoCreateNormal = previousAuto;
            }

            // The scaler is created only for the first normal. If a group was made, it becomes the
            // active layer first.
            if (!normalsExist)
            {
                if(group != null) app.ActiveDocument.ActiveLayer = group;
                CNormalScaler.CreateScaler();
            }
            // The UI reload comes before the previewer refresh, so the previewer reads the
            // document after the new normal is in place.
            CWindowFunctions.ReloadUI();
            CNormalCommon.UpdatePreviewerFromActiveDocument("Normal", true, false);
        }

        private void Refresh_Click(object sender, RoutedEventArgs e)
        {
            // This refreshes only the previewer, using the forced update and its own flags. No
            // Photoshop layers are changed.
            CNormalCommon.ForceUpdatePreviewerFromActiveDocument("Normal", false, true);
        }
    }
}
