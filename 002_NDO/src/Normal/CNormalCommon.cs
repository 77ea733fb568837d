/*
 * Drives Photoshop from C# for the normal-map tools, partly through the scripting object model
 * behind a lazily cached dynamic App and partly by handing ExtendScript text to UILibrary runners.
 * The helpers duplicate the selected layer into four copies with GUID-suffixed names, point the
 * application's contour setting at a file, and test whether the active layer sits inside a NORMAL
 * or OCCLUSION group. They also refresh the previewer or 3D painter and enter or leave paint mode.
 * Settings flags gate the refresh paths, and layer names are escaped before being embedded in
 * script text.
 */
namespace NDO.Normal
{
    using System.Windows;
    
    using System.Linq.Expressions;
    using System;
    using System.Runtime.CompilerServices;
    using Microsoft.CSharp.RuntimeBinder;
    using UILibrary;
    
    internal static class CNormalCommon
    {
        #region Photoshop Wrapper
        /// <summary>
        /// Filled on the first read of App and reused after that, so the wrapper's application
        /// object is fetched only once.
        /// </summary>
        private static dynamic m_App;
        private static dynamic App
        {
            get
            {
                if (m_App == null)
                {
                    m_App = UILibrary.EvvezoPSWrapper.App;
                }
                return m_App;
            }
        }
        #endregion
        
        public static void DuplicateNormalElements(ShortGuid _gUID)
        {
            // The script defines Duplicate, which duplicates the targeted layer under a new name
            // and returns true or false for success, then runs it for i from 3 down to 0. The GUID
            // text is spliced into the literal, so for a GUID g the names are "3g", "2g", "1g" and
            // "0g", in that order.
            string copyScript =
                @"

                function Duplicate(name) {
	                var dsc1 = new ActionDescriptor();
	                var ref1 = new ActionReference();
	                ref1.putEnumerated( stringIDToTypeID( 'layer' ), stringIDToTypeID( 'ordinal' ), stringIDToTypeID( 'targetEnum' ) );
	                dsc1.putReference( stringIDToTypeID( 'null' ), ref1 );
	                dsc1.putString( stringIDToTypeID( 'name' ), name );
	                dsc1.putInteger( stringIDToTypeID( 'version' ), 2 );
	
	                try {
		                executeAction( stringIDToTypeID( 'duplicate' ), dsc1, DialogModes.NO );
		                return true;
	                } catch(e) {
		                return false;
	                }
                }

                for (var i = 3; i >= 0; i--) Duplicate(i + '" + _gUID + @"', 2);";

            UILibrary.CommonFunctions.RunInvisibleJSXInstruction("", copyScript, true, false, false, "Preparing...", 30);
        }

        public static void DuplicateNormalElements2(ShortGuid _gUID)
        {
            // Produces the same four names, in the same descending order, as the script version,
            // but makes each duplication a separate call from C#.
            for (int i = 3; i >= 0; i--)
            {
                PhotoshopCustomFunctions.Duplicate(i + _gUID, 2);
            }
        }

        public static void SetDefaultContourFile()
        {
            //strings used
            string contourLocation = UILibrary.EvvezoPSWrapper.GetScriptRoot() + "\\Contours\\standard.shc";
            // The reference and descriptor built below target the application's shapeCurveType
            // property and set it to standard.shc in the Contours folder under the script root.
            dynamic actionDescriptor = UILibrary.EvvezoPSWrapper.GetActionDescriptor();
            dynamic actionReference = UILibrary.EvvezoPSWrapper.GetActionReference();

            //run action
            actionReference.PutProperty(App.StringIDToTypeID("property"), App.StringIDToTypeID("shapeCurveType"));
            actionReference.PutEnumerated(App.StringIDToTypeID("application"), App.StringIDToTypeID("ordinal"), App.StringIDToTypeID("targetEnum"));
            actionDescriptor.PutReference(App.StringIDToTypeID("null"), actionReference);
            actionDescriptor.PutPath(App.StringIDToTypeID("to"), contourLocation);
            
            // A COM failure from the set action is caught and ignored, so the method returns
            // normally even if the contour was not applied.
            try
            {
                App.ExecuteAction(App.StringIDToTypeID("set"), actionDescriptor, (int)EPsDialogModes.psDisplayNoDialogs);
            }
            catch (System.Runtime.InteropServices.COMException e)
            { }
        }

        /// <summary>
        /// Checks the active layer and then up to four of its ancestors, and returns true at the
        /// first one that is a layer set named exactly NORMAL or OCCLUSION. For example, if the
        /// active layer's Parent.Parent.Parent is a NORMAL group, the fourth check matches. Any COM
        /// or runtime-binder exception raised while reading these properties makes the result false
        /// instead of propagating.
        /// </summary>
        public static bool IsContainedWithinNormalGroup()
        {
            bool _result;

            //active layer of the active document
            var _activeLayer = App.ActiveDocument.ActiveLayer;

            try
            {
                //check if active layer is a normal function itself
                if ((int)_activeLayer.LayerType == (int)EPsLayerType.psLayerSet &&
                    (_activeLayer.Name == "NORMAL" || _activeLayer.Name == "OCCLUSION"))
                {
                    _result = true;
                }
                else
                {
                    //check if active layer is child of any normal function
                    if ((int)_activeLayer.Parent.LayerType == (int)EPsLayerType.psLayerSet &&
                        (_activeLayer.Parent.Name == "NORMAL" || _activeLayer.Parent.Name == "OCCLUSION"))
                    {
                        _result = true;
                    }
                    else
                    {
                        if ((int)_activeLayer.Parent.Parent.LayerType == (int)EPsLayerType.psLayerSet &&
                            (_activeLayer.Parent.Parent.Name == "NORMAL" || _activeLayer.Parent.Parent.Name == "OCCLUSION"))
                        {
                            _result = true;
                        }
                        else
                        {
                            if ((int)_activeLayer.Parent.Parent.Parent.LayerType == (int)EPsLayerType.psLayerSet &&
                                (_activeLayer.Parent.Parent.Parent.Name == "NORMAL" || _activeLayer.Parent.Parent.Parent.Name == "OCCLUSION"))
                            {
                                _result = true;
                            }
                            else
                            {
                                if ((int)_activeLayer.Parent.Parent.Parent.Parent.LayerType == (int)EPsLayerType.psLayerSet &&
                                    (_activeLayer.Parent.Parent.Parent.Parent.Name == "NORMAL" || _activeLayer.Parent.Parent.Parent.Parent.Name == "OCCLUSION"))
                                {
                                    _result = true;
                                }
                                else
                                {
                                    _result = false;
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException e) { _result = false; }
            catch (Microsoft.CSharp.RuntimeBinder.RuntimeBinderException e) { _result = false; }

            return _result;
        }

        #region SphereNormal modifications
        /// <summary>
        /// Does nothing unless both RedrawOnTweak and PreviewerIsVisible are set. When
        /// import3DPaintLayer is true and 3D paint mode is on, it refreshes the painter and returns
        /// without propagating the active document.
        /// </summary>
        public static void UpdatePreviewerFromActiveDocument(string mapType = "Normal", bool waitUntilDone = false, bool import3DPaintLayer = false)
        {
            if (UILibrary.Properties.Settings.Default.RedrawOnTweak && UILibrary.Properties.Settings.Default.PreviewerIsVisible)
            {
                if(import3DPaintLayer && NDO.Properties.Settings.Default.Is3DPaintMode)
                {
                    Update3DPainter();
                    return;
                }

                UILibrary.CommonFunctions.RunJSXInstructionPassive("#include funcLib/BaseFunctions.jsx", "PropagateActiveToPreviewer();", waitUntilDone);
            }
        }

        /// <summary>
        /// Because the normal update does nothing while the previewer is hidden, this runs it and
        /// then, only in that hidden case, asks the main window through a dynamic call to run its
        /// force-check method.
        /// </summary>
        public static void ForceUpdatePreviewerFromActiveDocument(string mapType, bool waitUntilDone, bool import3DPaintLayer)
        {
            UpdatePreviewerFromActiveDocument(mapType, waitUntilDone, import3DPaintLayer);

            //force refresh marmoset
            if (!UILibrary.Properties.Settings.Default.PreviewerIsVisible)
            {
                dynamic _mainMarmosetWindow = System.Windows.Application.Current.MainWindow;
                _mainMarmosetWindow.ForceCheckMarmoset();
            }
        }

        /// <summary>
        /// Calls ImpulseClipboardCopy in NDOPainter.jsx; the update path uses this instead of
        /// propagation when 3D paint mode is on.
        /// </summary>
        public static void Update3DPainter()
        {
            //send message to ndo painter
            UILibrary.CommonFunctions.DoJavaScript("NDOPainter.jsx", "ImpulseClipboardCopy();", "Refresh", false);
        }
        #endregion

        #region NDO Paint Mode
        /// <summary>
        /// Forces the same main-window check as the forced update when the previewer is hidden,
        /// before running EnterNDOPaintMode from NDOPainter.jsx.
        /// </summary>
        public static void EnterNDOPaintMode()
        {
            if (!UILibrary.Properties.Settings.Default.PreviewerIsVisible)
            {
                dynamic _mainMarmosetWindow = System.Windows.Application.Current.MainWindow;
                _mainMarmosetWindow.ForceCheckMarmoset();
            }

            UILibrary.CommonFunctions.DoJavaScript("NDOPainter.jsx", "EnterNDOPaintMode();", "Refreshing...", false);
        }

        public static void ExitNDOPaintMode()
        {
            // The active layer's name is placed inside a single-quoted script literal, so it is
            // escaped first; a name such as It's is sent as It\'s.
            UILibrary.CommonFunctions.DoJavaScript("NDOPainter.jsx", "ExitNDOPaintMode('" + EscapeScriptString(UILibrary.PhotoshopCustomFunctions.GetActiveLayerName()) + "');", "Exit paint mode", false);
        }

        private static string EscapeScriptString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Backslashes are doubled before anything else, because doing it later would also
            // double the backslashes added for quotes and line breaks. Null or empty input comes
            // back unchanged. Example: a\b'c becomes a\\b\'c.
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }
        #endregion
    }
}
