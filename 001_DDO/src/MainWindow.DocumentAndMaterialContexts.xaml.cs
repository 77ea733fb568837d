/*
 * Wires the material drop-down and layer breadcrumb to the open Photoshop documents, and keeps the
 * last-known selection state on MainWindow. DocumentStateContext holds one snapshot of the active
 * document. MaterialListContext and MaterialDocumentContext share that snapshot while rebuilding
 * the material list one document index at a time. Choosing a material opens its file, writes the
 * name to currentMaterial.dat and repopulates the UI.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using UILibrary;
using System.Collections;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Threading;
using System.Windows.Media.Media3D;

namespace DDO
{
    public partial class MainWindow : Window
    {
		/// <summary>
		/// Matches any single non-digit character.
		/// </summary>
		private static Regex digitsOnly = new Regex("[^\\d]");
		/// <summary>
		/// -1 and -2 are the Win32 SetWindowPos z-order values for topmost and not-topmost.
		/// </summary>
		private static readonly IntPtr HWND_TOPMOST = new IntPtr(-1);
		private static readonly IntPtr HWND_NOTOPMOST = new IntPtr(-2);

		private void MaterialItem_Selected(object o, RoutedEventArgs args)
		{
			try
			{
				string tag = (o as ComboBoxItem).Tag.ToString();
				PhotoshopCustomFunctions.OpenFile(tag);
				string name = Path.GetFileName(tag);
				// Keeps the text before the last " [", so "Wood [Base].psd" becomes "Wood".
				name = name.Substring(0, name.LastIndexOf(" ["));
				File.WriteAllText(CommonFunctions.GetRuntimePath("script") + "\\currentMaterial.dat", name);
				PopulateUI();
			}
			catch (COMException)
			{
				// A failed Photoshop call skips both the file write and the UI refresh.
				return;
			}
		}

		private void HandleResponse(string response)
		{
			
		}

		private sealed class DocumentStateContext
		{
			public string documentName;
			public string documentPath;
			public bool launchBaseCreator;
			public int activeLayerID;
			public int documentID;
			public int layerParentID;
			public string projectName;
			public ArrayList layerTree;
			public MainWindow window;

			internal void CheckBaseCreator()
			{
				// A mask or ID document sets the flag only when no base file sits beside it. For
				// "Rock_Mask.psd" the base name is "Rock", and the search pattern is "Rock [*".
				// Any other document always sets the flag.
				if (documentName.Contains("_Mask.psd") || documentName.Contains("_IDs.psd") || documentName.Contains("_Mask.psb") || documentName.Contains("_IDs.psb"))
				{
					int underscore = documentName.LastIndexOf("_");
					if (underscore != -1)
					{
						string baseName = documentName.Substring(0, underscore);
						string[] baseFiles;
						try
						{
							baseFiles = Directory.GetFiles(documentPath, baseName + " [*");
						}
						catch
						{
							// If the directory can't be read, the flag stays unset.
							return;
						}
						if (baseFiles.Count() > 0)
						{
							return;
						}
					}
				}
				launchBaseCreator = true;
			}

			internal void SelectActiveLayer()
			{
				foreach (UILibrary.Layer layer in window.LayerList.Items)
				{
					if (layer.ID == activeLayerID)
					{
						window.LayerList.SelectedItem = layer;
						// The last-known IDs are recorded only when a matching layer is found;
						// otherwise they keep their old values.
						window.lastDocumentID = documentID;
						window.lastActiveLayerID = activeLayerID;
						window.lastLayerParentID = layerParentID;
						return;
					}
				}
			}

			internal void BuildLayerTree()
			{
				window.LayerExplorer.Children.Clear();
				// layerTree runs from the root to the active layer, and level 0 is labelled "All".
				for (int level = 0; level < layerTree.Count; level++)
				{
					int layerID = (int)layerTree[level];
					string name;
					try
					{
						if (level == 0)
						{
							name = "All";
						}
						else
						{
							name = PhotoshopCustomFunctions.GetNameByItemID(layerID);
							int bracket = name.LastIndexOf(" [");
							if (bracket != -1)
							{
								name = name.Substring(0, bracket);
							}
						}
					}
					catch
					{
						// A failed name lookup ends the loop, leaving the breadcrumbs built so
						// far.
						return;
					}
					bool isLast = level == layerTree.Count - 1;
					if (!isLast)
					{
						// Each crumb except the last links to the index of the next level. For
						// tree [A,B,C], "All" uses B's index, B uses C's, and C uses its own.
						layerID = (int)layerTree[level + 1];
					}
					int itemIndex = PhotoshopCustomFunctions.GetItemIndexByLayerID(layerID);
					if (itemIndex != -1)
					{
						if (PhotoshopCustomFunctions.DocumentHasBackground())
						{
							// Shifts the index down by one when the document has a background
							// layer.
							itemIndex--;
						}
						StackPanel item = window.CreateLayerTreeItem(name, isLast, itemIndex);
						window.LayerExplorer.Children.Add(item);
					}
				}
			}
		}

		private sealed class MaterialListContext
		{
			public string docFullName;
			public string docName;
			public int bracket;
			public string materialName;
			public bool materialExists;
			public List<string> docNames;
			public int materialIndex;
			public DocumentStateContext parent;

			internal void TrimMaterialItems()
			{
				ComboBox materials = parent.window.MaterialComponents;
				// Drops entries beyond the count filled in this pass; one entry or fewer hides the
				// box.
				while (materials.Items.Count > materialIndex)
				{
					materials.Items.RemoveAt(materials.Items.Count - 1);
				}
				if (materials.Items.Count <= 1)
				{
					materials.Visibility = Visibility.Collapsed;
					return;
				}
				materials.Visibility = Visibility.Visible;
			}
		}

		private sealed class MaterialDocumentContext
		{
			public int index;
			public MaterialListContext parent;

			internal void AddMaterialItem()
			{
				// The loop index starts at zero, while Photoshop document indexes start at 1.
				parent.docFullName = PhotoshopCustomFunctions.GetDocumentFullNameByIndex(index + 1);
				parent.docName = Path.GetFileName(parent.docFullName);
				parent.bracket = parent.docName.LastIndexOf(" [");
				if (parent.bracket == -1)
				{
					return;
				}
				parent.materialName = parent.docName.Substring(0, parent.bracket);
				parent.materialExists = false;
				// Documents sharing a material name add only one entry, for the first one seen.
				foreach (string existingName in parent.docNames)
				{
					if (parent.materialName == existingName)
					{
						parent.materialExists = true;
						break;
					}
				}
				if (parent.materialExists)
				{
					return;
				}
				MainWindow window = parent.parent.window;
				ComboBoxItem item = window.CreateMeshgroupItem(parent.materialName, parent.docFullName);
				// The document matching the project name is selected and written out as the
				// current material.
				if (parent.materialName == parent.parent.projectName)
				{
					File.WriteAllText(CommonFunctions.GetRuntimePath("script") + "\\currentMaterial.dat", parent.materialName);
					item.IsSelected = true;
				}
				item.Selected += window.MaterialItem_Selected;
				// Inserting and then removing the entry pushed down replaces the item at that
				// slot, so the list is reused rather than grown.
				window.MaterialComponents.Items.Insert(parent.materialIndex, item);
				if (window.MaterialComponents.Items.Count > parent.materialIndex + 1)
				{
					window.MaterialComponents.Items.RemoveAt(parent.materialIndex + 1);
				}
				parent.docNames.Add(parent.materialName);
				parent.materialIndex++;
			}
		}

		private sealed class MapSelectionContext
		{
			public string mapName;
			public DocumentStateContext parent;

			internal void SelectMap()
			{
				foreach (RadioButton button in parent.window.MapComponents.Children)
				{
					// Only the first button whose label equals mapName is checked; if none
					// matches, nothing changes.
					if (button.Content.ToString() == mapName)
					{
						parent.window.m_MapType = mapName;
						button.IsChecked = true;
						return;
					}
				}
			}
		}

		private sealed class FileContext
		{
			public string file;
			public MainWindow.db parent;
		}

		private sealed partial class cz
		{
			public string mapName;
			public MainWindow.da parent;
		}
    }
}
