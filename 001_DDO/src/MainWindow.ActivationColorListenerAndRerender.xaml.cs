/*
 * Ties the main window to the running Photoshop session in three ways. When the window gains focus
 * and the active document is a material's mask or ID file, it opens the matching " [...]" working
 * document beside it, preferring the one tracked by lastDocumentID. A file watcher on
 * colorSelection.dat turns each eyedropper write into one of two actions: a MaterialBrowser lookup
 * of the nearest material ID color from Project.xml, or an AddID call on a MaterialMaskIDMapper.
 * Re-render and re-import make the mask file writable, run a hidden JSX script, then set it
 * read-only again; the remaining handlers open BaseCreator modally or forward to DuplicateLayer.
 */
using System;
using System.IO;
using System.Xml;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using UILibrary;
using System.Drawing;
using System.Windows.Input;

namespace DDO
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Runs each time the window gains focus, and every failure, including Photoshop calls, is
        /// swallowed so activation never throws. It stops early when m_ActivationEnabled is off or
        /// no documents are open.
        /// </summary>
        private void Window_Activated(object sender, EventArgs e)
        {
            try
            {
                if (!m_ActivationEnabled)
                    return;

                var launchBaseCreator = false;
                var app = EvvezoPSWrapper.App;
                if (PhotoshopCustomFunctions.GetDocumentNames().Count == 0)
                    return;

                dynamic document = app.ActiveDocument;
                string documentName = document.Name;
                
                // Names without " [" are treated as candidate mask or ID files; names that contain
                // it are left alone.
                if (documentName.LastIndexOf(" [") == -1)
                {
                    // The lookup and Open run on the UI thread through a synchronous
                    // Dispatcher.Invoke.
                    Dispatcher.Invoke(new Action(() =>
                    {
                        if (documentName.Contains("_Mask.psd") || documentName.Contains("_IDs.psd")
                        || documentName.Contains("_Mask.psb") || documentName.Contains("_IDs.psb"))
                        {
                            // The material name is everything before the last underscore. For
                            // example, "Oak_Panel_Mask.psd" gives "Oak_Panel", and siblings are
                            // then searched with the pattern "Oak_Panel [*" in the document's
                            // folder.
                            int index = documentName.LastIndexOf("_");
                            if (index != -1)
                            {
                                var currMaterial = documentName.Substring(0, index);

                                string[] dirResults;
                                try
                                {
                                    // If the folder can't be listed, nothing is opened.
                                    dirResults = Directory.GetFiles(document.Path, currMaterial + " [*");
                                }
                                catch
                                {
                                    return;
                                }

                                string oldDocName = "";
                                try
                                {
                                    // The name of the previously tracked document decides among
                                    // several matches. If that lookup fails, the name stays empty
                                    // and the first match wins.
                                    if (lastDocumentID != -1)
                                        oldDocName = PhotoshopCustomFunctions.GetNameByItemID(lastDocumentID);
                                }
                                catch { }

                                if (dirResults.Count() > 0)
                                {
                                    var newResult = dirResults[0];   //first match by default
                                    // Later matches override earlier ones, so if several equal
                                    // oldDocName the last of them is chosen.
                                    foreach (var result in dirResults)
                                    {
                                        if (Path.GetFileName(result) == oldDocName)
                                            newResult = result;
                                    }
                                    EvvezoPSWrapper.App.Open(newResult);

                                    // The active document is read again after Open, which makes
                                    // the newly opened file active.
                                    document = app.ActiveDocument;
                                    documentName = document.Name;
                                }
                                else
                                    launchBaseCreator = true;
                            }
                            else
                                launchBaseCreator = true;
                        }
                        else
                            launchBaseCreator = true;
                    }));
                }
            }
            catch { }
        }

        #region "Eyedroper Data-set"

        /// <summary>
        /// Creates the watcher for colorSelection.dat in the runtime "ui" folder and enables it at
        /// the end, so it must run before any eyedropper pick is handled. Changed fires on a worker
        /// thread, so all UI and Photoshop work is posted to the Dispatcher.
        /// </summary>
        private void InitializeColorListener()
        {
            var colorSelectionPath = CommonFunctions.GetRuntimePath("ui") + @"\colorSelection.dat";
            m_ColorWatcher = new FileSystemWatcher();
            m_ColorWatcher.Path = System.IO.Path.GetDirectoryName(colorSelectionPath);
            m_ColorWatcher.Filter = System.IO.Path.GetFileName(colorSelectionPath);

            m_ColorWatcher.Changed += new FileSystemEventHandler((s, ex) =>
            {
                try
                {
                    // Events are turned off at once because a single write can raise several
                    // Changed events. The finally block re-enables them only after the posted work
                    // ends, even when that work throws.
                    m_ColorWatcher.EnableRaisingEvents = false;

                    Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                    {
                        try
                        {
                            base.Activate(); //first try to activate this app
                            CommonFunctions.ActivatePreviewer(); //now active the previewer so we can re-activate this app after
                            base.Activate(); //now re-activate this app

                            m_ColorWatcher.EnableRaisingEvents = false;

                            var shouldProceed = true;
                            // While any TextureMaskCreator window is open, the pick is ignored
                            // entirely.
                            foreach (Window aWindow in Application.Current.Windows)
                            {
                                if (aWindow is TextureMaskCreator)
                                {
                                    shouldProceed = false;
                                    break;
                                }
                            }

                            if (shouldProceed)
                            {
                                base.Activate(); //first try to activate this app

                                string hex;
                                bool isMaterialIDs, zoomToSelectedIDs, variationSearch;
                                // The file holds four lines: a color in HTML form, then three
                                // flags that count as set only when the line is exactly "true".
                                // The color is brightened with gamma 1.1 and its "#" is stripped,
                                // leaving six hex digits.
                                using (TextReader tr = new StreamReader(colorSelectionPath))
                                {
                                hex = GetGammaCorrectedHex(tr.ReadLine(), 1.1).Replace("#", "");
                                isMaterialIDs = tr.ReadLine() == "true";
                                zoomToSelectedIDs = tr.ReadLine() == "true";
                                variationSearch = tr.ReadLine() == "true";
                                }
                                
                                //if material id pipeline, then we look up the material of the currently selected color
                                if ((isMaterialIDs && variationSearch) || isMaterialIDs)
                                {
                                    //check if the material browser is already open, if it is move on, we bring it into focus
                                    var usesMaterialBrowser = false;
                                    // If a MaterialBrowser is already open, it is only focused and
                                    // no new lookup is made; otherwise GetMaterialID finds the
                                    // material and opens a browser.
                                    foreach (Window aWindow in Application.Current.Windows)
                                    {
                                        if (aWindow is MaterialBrowser)
                                        {
                                            usesMaterialBrowser = true;
                                            aWindow.Activate(); //bring the material browser into focus
                                        }
                                    }

                                    if (!usesMaterialBrowser)
                                        GetMaterialID(hex);
                                }
                                else //if texture mask creator pipeline, append texture to texture mask list with option to select for initial adjustments as well as zoom to the active material before we render
                                {
                                    // The last open MaterialMaskIDMapper found is used. If none is
                                    // open, a temporary one is built for the active layer, shown,
                                    // given the ID and closed again.
                                    MaterialMaskIDMapper currMaterialMaskIDMapper = null;
                                    foreach (Window aWindow in Application.Current.Windows)
                                    {
                                        if (aWindow is MaterialMaskIDMapper)
                                        {
                                            currMaterialMaskIDMapper = aWindow as MaterialMaskIDMapper;
                                            currMaterialMaskIDMapper.Activate(); //bring the mask ID mapper into focus
                                        }
                                    }

                                    var mapperWasOpen = currMaterialMaskIDMapper != null;
                                    if (!mapperWasOpen)
                                    {
                                        var maptype = DDOStyles.GetMapTypeFromActiveDocument();
                                        // The active layer counts as a layer mask when its
                                        // layer-section type is a group start.
                                        bool isLayerMask = (PhotoshopCustomFunctions.GetLayerType(PhotoshopCustomFunctions.GetItemIndexOfActiveLayer(), (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection")) == "layerSectionStart");
                                        // In 3D paint mode, the stored ActiveLayer setting
                                        // replaces Photoshop's active layer name.
                                        var activeLayer = Properties.Settings.Default.Is3DPaintMode ? Properties.Settings.Default.ActiveLayer : PhotoshopCustomFunctions.GetActiveLayerName();
                                        currMaterialMaskIDMapper = new MaterialMaskIDMapper(false, activeLayer, maptype, true, isLayerMask, 0d);
                                        
                                        currMaterialMaskIDMapper.Show();
                                    }

                                    currMaterialMaskIDMapper.AddID(hex, zoomToSelectedIDs);

                                    if (!mapperWasOpen)
                                        currMaterialMaskIDMapper.Close();
                                }
                            }
                        }
                        catch (Exception ex1) { }
                        finally
                        {
                            m_ColorWatcher.EnableRaisingEvents = true;
                        }
                    }));
                }
                catch (Exception ex2) { }
            });

            m_ColorWatcher.EnableRaisingEvents = true;
        }

        /// <summary>
        /// Takes the active document's title up to the last " [" as a material name and looks it up
        /// under Materials in the folder's Project.xml. It snaps hex to the nearest ColorID in that
        /// material's Alphas and opens a MaterialBrowser for the matching alpha. A title without "
        /// [" or any failure, such as a missing Project.xml, ends silently with nothing opened.
        /// </summary>
        private void GetMaterialID(string hex)
        {
            try
            {
                XmlNode closestRangeNode = null;

                dynamic document = EvvezoPSWrapper.App.ActiveDocument;
                string savepath = document.Path;
                string docTitle = document.Name;

                string path = Directory.GetFiles(savepath, "Project.xml")[0];
                string xmlString = File.ReadAllText(path);
                XmlDocument doc = new XmlDocument { InnerXml = xmlString };

                XmlNode root = doc.FirstChild;

                int index = docTitle.LastIndexOf(" [");
                if (index != -1)
                {
                    var matName = docTitle.Substring(0, index);
                    XmlNode material = root.SelectSingleNode("Materials").SelectSingleNode(matName);
                    
                    foreach (XmlNode node in material.ChildNodes)
                    {
                        if (node.LocalName == "Alphas")
                        {
                            // Both the picked color and each ColorID are converted through XYZ
                            // into CIE Lab, so nearness is plain Euclidean distance in Lab rather
                            // than in RGB.
                            System.Windows.Media.Color color = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF" + hex);
                            double[] XYZ = BasecolorSeparator.RGBToXYZ(color.R, color.G, color.B);
                            double[] LAB = BasecolorSeparator.XYZToLAB(XYZ[0], XYZ[1], XYZ[2]);
                            double lInput = LAB[0];
                            double aInput = LAB[1];
                            double bInput = LAB[2];

                            // Only alphas closer than 255 Lab units can be chosen, and a tie keeps
                            // the earlier alpha because the test is strictly less-than. If none is
                            // that close, closestRangeNode stays null, reading its attribute
                            // throws, and the outer catch ends the method with no browser.
                            double previousDistance = 255;
                            foreach (XmlNode alpha in node.ChildNodes)
                            {
                                System.Windows.Media.Color alphaColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF" + alpha.Attributes["ColorID"].Value);
                                double[] XYZColor = BasecolorSeparator.RGBToXYZ(alphaColor.R, alphaColor.G, alphaColor.B);
                                double[] LABColor = BasecolorSeparator.XYZToLAB(XYZColor[0], XYZColor[1], XYZColor[2]);
                                double l = LABColor[0];
                                double a = LABColor[1];
                                double b = LABColor[2];

                                double tmpLight = lInput - l;
                                double tmpA = aInput - a;
                                double tmpB = bInput - b;
                                double d = Math.Sqrt(Math.Pow(tmpLight, 2) + Math.Pow(tmpA, 2) + Math.Pow(tmpB, 2));

                                if (d < previousDistance)
                                {
                                    previousDistance = d;
                                    closestRangeNode = alpha;
                                }
                            }

                            //set color to this new hex...
                            hex = closestRangeNode.Attributes["ColorID"].Value;
                        }
                    }

                    // This second pass compares the snapped hex case-insensitively and opens a
                    // browser for the first alpha with that ColorID, then returns.
                    foreach (XmlNode node in material.ChildNodes)
                    {
                        if (node.LocalName == "Alphas")
                        {
                            foreach (XmlNode alpha in node.ChildNodes)
                            {
                                if (alpha.Attributes["ColorID"].Value.ToLower() == hex.ToLower())
                                {
                                    var variation = "";
                                    var variationAttribute = alpha.Attributes["Variation"];
                                    if (variationAttribute != null)
                                        variation = variationAttribute.Value;

                                    // Variation defaults to an empty string when the attribute is
                                    // absent. Holding Alt at this moment passes false as the last
                                    // argument.
                                    var materialBrowser = new MaterialBrowser(0, alpha.Attributes["PhysicalID"].Value, alpha.Attributes["ColorID"].Value, variation, !((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt));
                                    materialBrowser.Show();
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Applies the same gamma curve to each channel and returns "#RRGGBB" in uppercase hex.
        /// </summary>
        private string GetGammaCorrectedHex(string hex, double gamma)
        {
            System.Drawing.Color color = System.Drawing.ColorTranslator.FromHtml(hex);

            byte R = GetGammaCorrectedColor(color.R, gamma);
            byte G = GetGammaCorrectedColor(color.G, gamma);
            byte B = GetGammaCorrectedColor(color.B, gamma);

            return "#" + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
        }

        /// <summary>
        /// Computes 255 × (c/255)^(1/gamma) plus 0.5, then truncates. With gamma 1.1, 128 gives
        /// about 136.77, so 136; 0 and 255 map to themselves, and Math.Min keeps the result within
        /// a byte.
        /// </summary>
        byte GetGammaCorrectedColor(int color, double gamma)
        {
            return (byte)(Math.Min(255, (int)(255.0 * Math.Pow(color / 255.0, 1.0 / gamma) + 0.5)));
        }
        #endregion

        #region "Re-render Assets"
        /// <summary>
        /// Closes every previewer and clears the read-only flag on the material's mask file. It
        /// then runs CreateBaseInput from GenerateEverything.jsx, passing fullResolution as a
        /// lowercase "true" or "false" literal, and finally sets the mask back to read-only. When
        /// both .psd and .psb exist, only the .psd is touched.
        /// </summary>
        private void Rerender(bool fullResolution)
        {
            try
            {
                CommonFunctions.KillAllPreviewerInstances();
                string docPath = App.ActiveDocument.Path;

                string mat = DDOStyles.GetMaterialFromActiveDocument();
                string maskPath = docPath + mat + "_Mask";

                if (File.Exists(maskPath + ".psd"))
                    File.SetAttributes(maskPath + ".psd", FileAttributes.Normal | FileAttributes.Archive);
                else if (File.Exists(maskPath + ".psb"))
                    File.SetAttributes(maskPath + ".psb", FileAttributes.Normal | FileAttributes.Archive);

                // If the script call throws, control jumps to the catch, so the mask stays
                // writable and "Done!" is not shown.
                CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "CreateBaseInput(null, null, null, null, null, null, null, true, " + fullResolution.ToString().ToLower() + ", false);", true, true, true, "Re-rendering...", 30);

                if (File.Exists(maskPath + ".psd"))
                    File.SetAttributes(maskPath + ".psd", FileAttributes.ReadOnly | FileAttributes.Archive);
                else if (File.Exists(maskPath + ".psb"))
                    File.SetAttributes(maskPath + ".psb", FileAttributes.ReadOnly | FileAttributes.Archive);

                // Progress reaches 100 only after the mask has been locked again.
                CommonFunctions.ShowProgress(100, "Done!");
            }
            catch { }
        }

        /// <summary>
        /// Re-import passes false, while Rerender_Click passes true for full resolution.
        /// </summary>
        private void Reimport_Click(object sender, RoutedEventArgs e)
        {
            Rerender(false);
        }

        private void Rerender_Click(object sender, RoutedEventArgs e)
        {
            Rerender(true);
        }
        #endregion

        /// <summary>
        /// The main window stays hidden while BaseCreator runs modally. Errors from the dialog are
        /// swallowed, and the window is shown again either way.
        /// </summary>
        private void ImportNewInputClick(object sender, RoutedEventArgs e)
        {
            Hide();
            var baseCreator = new BaseCreator(true);
            try
            {
                baseCreator.ShowDialog();
            }
            catch (Exception) { }
            Show();
        }
        
        /// <summary>
        /// Forwards straight to DuplicateLayer with no checks of its own.
        /// </summary>
        private void Duplicate_Click(object sender, RoutedEventArgs e)
        {
            DuplicateLayer();
        }
    }
}
