/*
 * Builds the layer list for the active Photoshop document on a background worker thread, walking
 * layers by index from `index` down to 1 and reading each layer's action descriptor. A running
 * `groupDepth` counter turns the flat start/content/end markers into a top-level list: top-level
 * groups and plain layers become `Layer` objects, and each group's direct content layers are
 * counted into its `Length`. Material settings for a layer come from a `Project.xml` beside the
 * document, looked up by the bracketed ID at the end of the layer name. A `FileSystemWatcher` in
 * `td` watches that file, and its `Changed` handler is kept in a static field so each call
 * replaces the old one. Each finished entry is handed to the `LayerList` dispatcher through a
 * callback on the shared scope objects, with a final callback after the walk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using UILibrary;

namespace DDO
{
	/// <summary>
	/// Interaction logic for MainWindow.xaml
	/// </summary>
	public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector
	{
		private sealed partial class dd
		{
			/// <summary>
			/// Static so it outlives each call; it holds the handler now attached to
			/// `td.m_ProjectWatcher`, so the next load can detach it before attaching a new one.
			/// </summary>
			private static System.IO.FileSystemEventHandler m_ProjectChangedHandler;

			/// <summary>
			/// Load informations of all layers of the active document
			/// </summary>
			internal void LoadAllLayersToList(object sender, DoWorkEventArgs args)
			{
				// Any exception, including a failed `int.Parse` or a missing required XML
				// attribute, ends the whole load here silently, and the final `scope.tm` callback
				// is then never run.
				try
				{
					// One `de` instance is shared by the whole walk and by the dispatcher
					// callbacks, which read its `name`, `layer`, `path` and `listIndex`.
					de scope = new de();
					scope.tf = this;
					int layerSectionId = (int)EvvezoPSWrapper.App.StringIDToTypeID("layerSection");

					// When the document has a background layer, `index` is lowered by one extra
					// step before the walk starts.
					if (PhotoshopCustomFunctions.DocumentHasBackground())
						index--;

					scope.path = "";
					XmlDocument xmlDocument = new XmlDocument();
					// With no resolver, external DTDs and entities referenced by `Project.xml` are
					// not fetched.
					xmlDocument.XmlResolver = null;
					try
					{
						scope.path = Path.GetDirectoryName(PhotoshopCustomFunctions.GetActiveDocumentFullName()) + "\\";
						// Without a `Project.xml`, `xmlDocument` stays empty and every layer keeps
						// the default material values.
						if (File.Exists(scope.path + "Project.xml"))
						{
							// The watcher is created only once. The project file is copied to the
							// runtime `ui` folder only at that moment, and only when it holds more
							// than 16 characters.
							if (td.m_ProjectWatcher == null)
							{
								td.m_ProjectWatcher = new System.IO.FileSystemWatcher();
								var destFileName = CommonFunctions.GetRuntimePath("ui") + "\\" + "CurrenProject.xml";
								var fileText = File.ReadAllText(scope.path + "Project.xml");
								if (fileText.Length > 16)
								{
									File.WriteAllText(destFileName, fileText);
								}
							}
							td.m_ProjectWatcher.Path = Path.GetDirectoryName(scope.path);
							td.m_ProjectWatcher.Filter = Path.GetFileName("Project.xml");
							td.m_ProjectWatcher.EnableRaisingEvents = true;
							// The previous handler is detached first, so repeated loads leave
							// exactly one `Changed` handler on the watcher.
							if (m_ProjectChangedHandler != null)
								td.m_ProjectWatcher.Changed -= m_ProjectChangedHandler;
							m_ProjectChangedHandler = new System.IO.FileSystemEventHandler(scope.ti);
							td.m_ProjectWatcher.Changed += m_ProjectChangedHandler;
							xmlDocument.InnerXml = File.ReadAllText(scope.path + "Project.xml");
						}
					}
					catch
					{
						// On any I/O or XML failure the path is cleared; layers then get an empty
						// path and default material data.
						scope.path = "";
					}

					int groupDepth = 0;
					scope.listIndex = 0;
					scope.layer = null;
					int groupLayerCount = 0;
					string materialID = "";
					string materialWardID = "";
					string materialAssetPath = "";
					int texelDensityOffset = 0;
					int rotation = 0;
					int offsetX = 0;
					int offsetY = 0;
					double maskIntensity = 50.0;
					string maskBlendMode = "linearLight";
					string idMaskColorD = "#00808080";
					string idMaskColorS = "";
					string runtimeMaterialFolder = CommonFunctions.GetScriptRoot() + "\\presets\\Materials\\";
					string sharedMaterialFolder = UILibrary.Properties.Settings.Default.SharedFolder + "\\presets\\Materials\\";
					// Every descriptor read is kept so that an end marker can look back at the
					// layer just before it. `descriptorCount` always equals `descriptors.Count`.
					List<dynamic> descriptors = new List<dynamic>();
					int descriptorCount = 0;
					bool done = false;

					double opacity = 0;
					double fillOpacity = 0;
					bool visible = false;
					string blendMode = null;
					int layerID = 0;

					while (!done)
					{
						// The material fields are reset on each pass, so a layer without a
						// bracketed ID never inherits the previous layer's values.
						index--;
						materialID = "";
						materialWardID = "";
						materialAssetPath = "";
						texelDensityOffset = 0;
						rotation = 0;
						offsetX = 0;
						offsetY = 0;
						maskIntensity = 50.0;
						maskBlendMode = "linearLight";
						idMaskColorD = "#00808080";
						idMaskColorS = "";
						// Reaching index 0 ends the walk even if no closing end marker at depth 0
						// was seen.
						if (index == 0)
						{
							break;
						}

						dynamic reference = EvvezoPSWrapper.GetActionReference();
						reference.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), index);
						dynamic descriptor = td.App.ExecuteActionGet(reference);
						descriptors.Add(descriptor);
						descriptorCount++;
						string sectionType = td.App.TypeIDToStringID(descriptor.GetEnumerationValue(layerSectionId));

						// A group start at depth 0 becomes a list entry. Starts of nested groups
						// only raise `groupDepth`, so they never add to `groupLayerCount`.
						if (sectionType == "layerSectionStart")
						{
							if (groupDepth == 0)
							{
								scope.name = descriptor.GetString((int)EvvezoPSWrapper.App.CharIDToTypeID("Nm  "));
								td.GetLayerProperties(descriptor, out opacity, out fillOpacity, out visible, out blendMode, out layerID);
								string displayName = scope.name;
								int bracketIndex = displayName.LastIndexOf(" [");
								if (bracketIndex != -1)
								{
									displayName = displayName.Substring(0, bracketIndex);
									displayName = displayName.Replace("_", " ");
									// Example: for "Old_Paint [abc]" `bracketIndex` is 9,
									// `displayName` becomes "Old Paint", and `Substring(11, 15 - 1
									// - 11)` gives "abc". The last character is assumed to be the
									// closing bracket.
									materialID = scope.name.Substring(bracketIndex + 2, scope.name.Length - 1 - (bracketIndex + 2));
									// `XmlNodeList`'s indexer returns null when nothing matches,
									// so an unknown ID or an empty document leaves the defaults in
									// place.
									XmlNode materialNode = xmlDocument.GetElementsByTagName(materialID)[0];
									if (materialNode != null)
									{
										idMaskColorD = "#00808080";
										idMaskColorS = "";
										if (materialNode.HasChildNodes)
										{
											XmlNode maskNode = materialNode.SelectSingleNode("MaterialMask");
											if (maskNode != null)
											{
												XmlNode physicalIdsNode = maskNode.SelectSingleNode("PhysicalIDs");
												if (physicalIdsNode != null && physicalIdsNode.HasChildNodes)
												{
													XmlAttribute colorIdAttribute = physicalIdsNode.FirstChild.Attributes["ColorID"];
													if (colorIdAttribute != null)
													{
														// The ID colour gets a fully opaque alpha prefix.
														// The default `#00808080` has zero alpha.
														idMaskColorD = "#FF" + colorIdAttribute.Value;
													}
													idMaskColorS = physicalIdsNode.FirstChild.InnerText;
												}
											}
										}
									}
								}

								scope.layer = new Layer(descriptor, reference, sectionType, scope.name, displayName, opacity, fillOpacity, visible, blendMode, scope.path, materialID, materialWardID, materialAssetPath, texelDensityOffset, rotation, offsetX, offsetY, maskIntensity, maskBlendMode, idMaskColorD, idMaskColorS, layerID);
								if (scope.name == activeLayerName)
								{
									// `Dispatcher.Invoke` waits for the UI thread, so the callback
									// sees `scope` exactly as it is at this step.
									td.LayerList.Dispatcher.Invoke(new Action(scope.tk));
								}
							}

							groupDepth++;
						}
						else if (sectionType == "layerSectionContent")
						{
							if (groupDepth == 0)
							{
								scope.name = descriptor.GetString((int)EvvezoPSWrapper.App.CharIDToTypeID("Nm  "));
								// Layers with these exact names are skipped entirely and take no
								// list index.
								if (scope.name != " " && scope.name != "  " && scope.name != "white" && scope.name != "Normal Scaler" && scope.name != "AO Scaler" && scope.name != "Gloss Inverter" && scope.name != "Background" && scope.name != "Texture base")
								{
									df contentScope = new df();
									contentScope.tn = scope;
									// This overload also takes `reference` and fills in the mask
									// intensity and blend mode, which group entries keep at their
									// defaults.
									td.GetLayerProperties(descriptor, out opacity, out fillOpacity, out visible, out blendMode, reference, out maskIntensity, out maskBlendMode, out layerID);
									string displayName = contentScope.tn.name;
									int bracketIndex = displayName.LastIndexOf(" [");
									if (bracketIndex != -1)
									{
										displayName = displayName.Substring(0, bracketIndex);
										displayName = displayName.Replace("_", " ");
										materialID = contentScope.tn.name.Substring(bracketIndex + 2, contentScope.tn.name.Length - 1 - (bracketIndex + 2));
										XmlNode materialNode = xmlDocument.GetElementsByTagName(materialID)[0];
										if (materialNode != null)
										{
											materialWardID = materialNode.Attributes["MaterialID"].Value;
											// The shared folder's thumbnail is preferred; the
											// script-root copy is used only when the shared file
											// is missing.
											materialAssetPath = sharedMaterialFolder + materialWardID + "_32.jpg";
											if (!File.Exists(materialAssetPath))
											{
												materialAssetPath = runtimeMaterialFolder + materialWardID + "_32.jpg";
											}
											// `TexelDensityOffset` and `MaterialID` must be
											// present, and this value must be an integer,
											// otherwise the outer catch ends the load.
											texelDensityOffset = int.Parse(materialNode.Attributes["TexelDensityOffset"].Value);
											// `Rotation`, `OffsetX` and `OffsetY` are optional; a
											// missing or empty attribute gives 0.
											if (materialNode.Attributes["Rotation"] == null)
											{
												rotation = 0;
											}
											else if (materialNode.Attributes["Rotation"].Value == "")
											{
												rotation = 0;
											}
											else
											{
												rotation = int.Parse(materialNode.Attributes["Rotation"].Value);
											}
											if (materialNode.Attributes["OffsetX"] == null)
											{
												offsetX = 0;
											}
											else if (materialNode.Attributes["OffsetX"].Value == "")
											{
												offsetX = 0;
											}
											else
											{
												offsetX = int.Parse(materialNode.Attributes["OffsetX"].Value);
											}
											if (materialNode.Attributes["OffsetY"] == null)
											{
												offsetY = 0;
											}
											else if (materialNode.Attributes["OffsetY"].Value == "")
											{
												offsetY = 0;
											}
											else
											{
												offsetY = int.Parse(materialNode.Attributes["OffsetY"].Value);
											}
											idMaskColorD = "#00808080";
											idMaskColorS = "";
											if (materialNode.HasChildNodes)
											{
												XmlNode maskNode = materialNode.SelectSingleNode("MaterialMask");
												if (maskNode != null)
												{
													XmlNode physicalIdsNode = maskNode.SelectSingleNode("PhysicalIDs");
													if (physicalIdsNode != null && physicalIdsNode.HasChildNodes)
													{
														XmlAttribute colorIdAttribute = physicalIdsNode.FirstChild.Attributes["ColorID"];
														if (colorIdAttribute != null)
														{
															idMaskColorD = "#FF" + colorIdAttribute.Value;
														}
														idMaskColorS = physicalIdsNode.FirstChild.InnerText;
													}
												}
											}
										}
									}

									contentScope.newLayer = new Layer(descriptor, reference, sectionType, contentScope.tn.name, displayName, opacity, fillOpacity, visible, blendMode, contentScope.tn.path, materialID, materialWardID, materialAssetPath, texelDensityOffset, rotation, offsetX, offsetY, maskIntensity, maskBlendMode, idMaskColorD, idMaskColorS, layerID);
									// A layer is flagged for colour or mask painting when its full
									// name, bracket included, equals the stored setting.
									contentScope.newLayer.IsInPaintMode = contentScope.newLayer.Name == DDO.Properties.Settings.Default.ColorPaintLayer;
									contentScope.newLayer.IsInMaskPaintMode = contentScope.newLayer.Name == DDO.Properties.Settings.Default.MaskPaintLayer;
									contentScope.newLayer.IsNormal = td.m_IsNormal;
									contentScope.newLayer.MapType = td.m_MapType;
									contentScope.newLayer.GetRootType();
									td.LayerList.Dispatcher.Invoke(new Action(contentScope.to));
									contentScope.tn.listIndex++;
								}
							}
							else if (groupDepth == 1)
							{
								// Only content layers directly inside a top-level group are
								// counted; layers in deeper nested groups are not.
								groupLayerCount++;
							}
						}
						else if (sectionType == "layerSectionEnd")
						{
							// Closing a nested group (depth 2) records the layer just above the
							// end marker on the enclosing top-level group.
							if (groupDepth == 2)
							{
								// `descriptorCount - 1` is the end marker itself, so `- 2` is the
								// layer read just before it.
								scope.name = descriptors[descriptorCount - 2].GetString((int)EvvezoPSWrapper.App.CharIDToTypeID("Nm  "));
								scope.layer.LastLayerOfLastLayerSetName = scope.name;
							}
							else if (groupDepth == 1)
							{
								scope.name = descriptors[descriptorCount - 2].GetString((int)EvvezoPSWrapper.App.CharIDToTypeID("Nm  "));
								scope.layer.LastLayerName = scope.name;
								// Closing a top-level group finalises its entry with the child
								// count, sends it to the list, and resets the counter for the next
								// group.
								scope.layer.Length = groupLayerCount;
								scope.layer.GetRootType();
								td.LayerList.Dispatcher.Invoke(new Action(scope.tl));
								scope.listIndex++;
								groupLayerCount = 0;
							}
							else if (groupDepth == 0)
							{
								// An end marker at depth 0 closes no group and stops the walk, and
								// `groupDepth` then drops to -1.
								done = true;
							}
							groupDepth--;
						}
					}

					// Runs once after the walk finishes, whether it stopped on index 0 or on the
					// end marker.
					td.LayerList.Dispatcher.Invoke(new Action(scope.tm));
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
