/*
 * Turns one input texture map, whose kind is given as Cavity, Height or Normal, into each output
 * map named in a list, working on the active Photoshop document through the wrapper's App object.
 * ConvertInput walks the list in order and resets the active document to a saved starting document
 * before each item. It then dispatches on the item name to helpers that build height, normal,
 * ambient occlusion, diffuse, specular or cavity documents, and refreshes the matching preview.
 * Several branches check other names in the same list to skip or reuse work, and user settings are
 * changed around helper calls and restored afterwards. ToggleOpenGL sends a generated script to
 * the host and reports whether it ran without throwing.
 */
using System;
using System.Linq;
using System.Windows;

namespace NDO
{
    public partial class PhotoshopCustomFunctions
    {
        /// <summary>
        /// Builds an action script whose only variable part is the boolean, and runs it through
        /// App.DoJavaScript. The result is false if that call throws and true otherwise; nothing is
        /// read back from the host.
        /// </summary>
        public static bool ToggleOpenGL(bool toggle)
        {
            // jsName holds the whole script text, not a name. The boolean is lowercased so the
            // script sees a JavaScript literal: toggle = true gives "True", which becomes "true",
            // and the line reads putBoolean( idopenglEnabled, true ).
            string jsName = @"
                var idsetd = charIDToTypeID( 'setd' );
                var desc3 = new ActionDescriptor();
                var idnull = charIDToTypeID( 'null' );
                var ref2 = new ActionReference();
                var idPrpr = charIDToTypeID( 'Prpr' );
                var idCchP = charIDToTypeID( 'CchP' );
                ref2.putProperty( idPrpr, idCchP );
                var idcapp = charIDToTypeID( 'capp' );
                var idOrdn = charIDToTypeID( 'Ordn' );
                var idTrgt = charIDToTypeID( 'Trgt' );
                ref2.putEnumerated( idcapp, idOrdn, idTrgt );
                desc3.putReference( idnull, ref2 );
                var idT = charIDToTypeID( 'T   ' );
                var desc4 = new ActionDescriptor();
                var idMmrU = charIDToTypeID( 'MmrU' );
                var idPrc = charIDToTypeID( '#Prc' );
                desc4.putUnitDouble( idMmrU, idPrc, 58.000000 );
                var idopenglEnabled = stringIDToTypeID( 'openglEnabled' );
                desc4.putBoolean( idopenglEnabled, " + toggle.ToString().ToLower() + @" );
                var idCchP = charIDToTypeID( 'CchP' );
                desc3.putObject( idT, idCchP, desc4 );
                executeAction( idsetd, desc3, DialogModes.NO );
            ";

            // Any exception is caught and reported only as false, so callers cannot tell one
            // failure from another.
            try
            {
                App.DoJavaScript(jsName);
            }
            catch(Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Items run in list order, and names the switch does not match are ignored. An inputType
        /// not tested in a case still reaches that case's preview update, except in ConvertToHAR,
        /// ConvertToD and ConvertToS, whose updates sit inside conditions.
        /// </summary>
        public static void ConvertInput(string inputType, System.Collections.ArrayList itemNames)
        {
            // Starting document for every item. It is replaced once ConvertToN has run, so later
            // items start from the document that conversion left active.
            var previewerFromDocName = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
            // Set by the Cavity and Height branches of "ConvertToN". The Cavity branches of
            // "ConvertToD" and "ConvertToS" reuse it when "ConvertToN" is listed, so that item
            // must come earlier in the list.
            dynamic documentBeforeChanges = null;
            foreach (String item in itemNames)
            {
                // Each item starts from this saved document, whichever document the previous item
                // left active.
                UILibrary.EvvezoPSWrapper.App.ActiveDocument = previewerFromDocName;
                switch (item)
                {
                    case "ConvertToN":
                        // The user's ShowBWDialog value is saved, forced to false for the
                        // conversion, and restored once either branch finishes.
                        bool ShowBWDialog = Properties.Settings.Default.ShowBWDialog;
                        Properties.Settings.Default.ShowBWDialog = false;
                        if (inputType == "Cavity")
                        {
                            NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject("Cavity", true, Properties.Settings.Default.SixteenBit, false, 
                                Properties.Settings.Default.TweakingCurve);
                            // Recorded after the HeightObject constructor runs, so later cases
                            // switch back to the document active at this point instead of building
                            // a height again.
                            documentBeforeChanges = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                            // IsTileable is held false only around HeightToNormal and then
                            // restored, the same pattern CavityToNormal uses.
                            bool isTileable = Properties.Settings.Default.IsTileable;
                            Properties.Settings.Default.IsTileable = false;
                            HeightToNormal();
                            Properties.Settings.Default.IsTileable = isTileable;
                        }
                        else if (inputType == "Height")
                        {
                            documentBeforeChanges = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                            HeightToNormal();
                        }
                        Properties.Settings.Default.ShowBWDialog = ShowBWDialog;
                        NDO.Normal.CNormalCommon.ForceUpdatePreviewerFromActiveDocument("Normal", true, false);
                        // After the normal preview is refreshed, the now-active document becomes
                        // the starting point for every later item.
                        previewerFromDocName = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                        break;
                    case "ConvertToAO":
                        if (inputType == "Cavity")
                        {
                            // When ConvertToN is listed this branch does not make its own normal
                            // map. Otherwise CavityToNormal produces one before the ambient
                            // occlusion object is built.
                            if (!itemNames.Contains("ConvertToN"))
                            {
                                CavityToNormal();
                            }
                            NDO.AmbientOcclusion.AmbientOcclusionObject theAmbientOcclusionObject = new NDO.AmbientOcclusion.AmbientOcclusionObject(true);
                        }
                        else if (inputType == "Height")
                        {
                            // A layer named HEIGHT selects HeightToAO. Without it the flat-height
                            // path runs.
                            if(LayerExists("HEIGHT"))
                            {
                                HeightToAO();
                            }
                            else
                            {
                                FlatHeightToAO();
                            }
                        }
                        else if (inputType == "Normal")
                        {
                            NDO.AmbientOcclusion.AmbientOcclusionObject theAmbientOcclusionObject = new NDO.AmbientOcclusion.AmbientOcclusionObject(true);
                        }
                        UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("AO", true);
                        break;
                    case "ConvertToHAR":
                        // Diffuse and specular requests build a height map on their way. A
                        // separate height is made only when neither of them is listed.
                        if (!itemNames.Contains("ConvertToS") && !itemNames.Contains("ConvertToD"))
                        {
                            // Reuses the document recorded by ConvertToN when that case has
                            // already run, and otherwise builds a height from a Cavity or Normal
                            // input. A Height input with nothing recorded keeps the current
                            // document as is.
                            if (documentBeforeChanges != null)
                            {
                                UILibrary.EvvezoPSWrapper.App.ActiveDocument = documentBeforeChanges;
                            }
                            else if (inputType == "Cavity")
                            {
                                NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject("Cavity", true, Properties.Settings.Default.SixteenBit, true,
                                    Properties.Settings.Default.TweakingCurve);
                            }
                            else if (inputType == "Normal")
                            {
                                NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject("Normal", true, Properties.Settings.Default.SixteenBit, true,
                                    Properties.Settings.Default.TweakingCurve);
                            }
                            // For a derived height the DisplacementView slider on the main window
                            // is reset to 0. A Height input leaves the slider unchanged.
                            if (inputType != "Height")
                            {
                                (CWindowFunctions.mainWindow.FindName("DisplacementView") as DisplacementView).DisplacementSlider.Value = 0f;
                            }
                            UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Height", true);
                        }
                        break;
                    case "ConvertToHHS":
                        // Only a Normal input does work here: it resets the contour file to its
                        // default, then builds a HeightObject with the parameterless constructor.
                        if (inputType == "Normal")
                        {
                            Normal.CNormalCommon.SetDefaultContourFile();
                            NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject();
                        }
                        UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Height", true);
                        break;
                    case "ConvertToD":
                        // When ConvertToS is also listed this case does nothing, because the
                        // specular case makes the diffuse document on its way and can show its
                        // preview.
                        if (!itemNames.Contains("ConvertToS"))
                        {
                            if (inputType == "Cavity")
                            {
                                if (!itemNames.Contains("ConvertToN"))
                                {
                                    // Without a normal request, the height is built directly from
                                    // the cavity. With one, the next branch switches to the
                                    // document ConvertToN recorded.
                                    NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject("Cavity", true, Properties.Settings.Default.SixteenBit,
                                        false, Properties.Settings.Default.TweakingCurve);
                                }
                                else
                                {
                                    UILibrary.EvvezoPSWrapper.App.ActiveDocument = documentBeforeChanges;
                                }
                            }
                            else if (inputType == "Normal")
                            {
                                NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject("Normal", true, Properties.Settings.Default.SixteenBit,
                                    false, Properties.Settings.Default.TweakingCurve);
                            }
                            if (inputType != "Height")
                            {
                                // The height gets its own preview only when a height map was
                                // requested and intermediate maps are kept. ConvertToHAR does no
                                // work whenever D or S is listed, so that preview comes from here.
                                if (itemNames.Contains("ConvertToHAR") && Properties.Settings.Default.KeepIntermediateMaps)
                                {
                                    UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Height", true);
                                }
                            }
                            // Captured before the diffuse conversion changes the active document,
                            // so this height document can be closed afterwards.
                            dynamic heightDocument = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                            if (LayerExists("HEIGHT"))
                            {
                                HeightToDiffuse();
                            }
                            else
                            {
                                FlatHeightToDiffuse();
                            }
                            // Unless intermediate maps are kept, the height document is closed
                            // once the diffuse map exists.
                            if (!Properties.Settings.Default.KeepIntermediateMaps)
                            {
                                heightDocument.Close(2);
                            }
                            UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Albedo", true);
                        }
                        break;
                    case "ConvertToS":
                        // Follows the ConvertToD steps up to the diffuse map, then duplicates the
                        // diffuse result into a new document named Specular and converts that
                        // copy.
                        if (inputType == "Cavity")
                        {
                            if (!itemNames.Contains("ConvertToN"))
                            {
                                NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject("Cavity", true, Properties.Settings.Default.SixteenBit,
                                    false, Properties.Settings.Default.TweakingCurve);
                            }
                            else
                            {
                                UILibrary.EvvezoPSWrapper.App.ActiveDocument = documentBeforeChanges;
                            }
                        }
                        else if (inputType == "Normal")
                        {
                            NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject("Normal", true, Properties.Settings.Default.SixteenBit,
                                false, Properties.Settings.Default.TweakingCurve);
                        }
                        if (inputType != "Height")
                        {
                            if (itemNames.Contains("ConvertToHAR") && Properties.Settings.Default.KeepIntermediateMaps)
                            {
                                UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Height", true);
                            }
                        }
                        dynamic sourceHeightDocument = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                        if (LayerExists("HEIGHT"))
                        {
                            HeightToDiffuse();
                        }
                        else
                        {
                            FlatHeightToDiffuse();
                        }
                        if (!Properties.Settings.Default.KeepIntermediateMaps)
                        {
                            sourceHeightDocument.Close(2);
                        }
                        // Inside this case itemNames always contains ConvertToS, so this shows the
                        // diffuse preview only when ConvertToD was also requested and intermediate
                        // maps are kept. ConvertToD skipped its own work in that situation.
                        if (itemNames.Contains("ConvertToS") && itemNames.Contains("ConvertToD") && Properties.Settings.Default.KeepIntermediateMaps)
                        {
                            UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Albedo", true);
                        }
                        // Captured before duplication, so the copy goes through DiffuseToSpecular
                        // and the diffuse original can be closed if intermediates are not kept.
                        dynamic diffuseDocument = UILibrary.EvvezoPSWrapper.App.ActiveDocument;
                        DuplicateToNewDocument("first", "Specular", false);
                        DiffuseToSpecular();
                        if (!Properties.Settings.Default.KeepIntermediateMaps)
                        {
                            diffuseDocument.Close(2);
                        }
                        UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Specular", true);
                        break;
                    case "ConvertToC":
                        // A Height input goes through FlatHeightToCavity and a Normal input builds
                        // a CavityObject. A Cavity input only refreshes the preview, which is
                        // shown under the Albedo name.
                        if (inputType == "Height")
                        {
                            FlatHeightToCavity(3);
                        }
                        else if (inputType == "Normal")
                        {
                            NDO.Cavity.CavityObject theCavityObject = new NDO.Cavity.CavityObject();
                        }
                        UILibrary.CommonFunctions.UpdatePreviewerFromActiveDocument("Albedo", true);
                        break;
                }
            }
        }

        /// <summary>
        /// Repeats the Cavity steps of ConvertToN without recording the height document or changing
        /// ShowBWDialog. ConvertToAO uses it when no normal map is requested.
        /// </summary>
        public static void CavityToNormal()
        {
            NDO.Height.HeightObject theHeightObject = new NDO.Height.HeightObject("Cavity", true, Properties.Settings.Default.SixteenBit, false,
                Properties.Settings.Default.TweakingCurve);
            bool isTileable = Properties.Settings.Default.IsTileable;
            Properties.Settings.Default.IsTileable = false;
            HeightToNormal();
            Properties.Settings.Default.IsTileable = isTileable;
        }
    }
}
