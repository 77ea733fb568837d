/*
 * Writes the settings of one normal layer, or of every normal layer in a group, to an XML preset
 * file that the user picks in a save dialog. SavePreset chooses the path from the layer's root
 * type. For a group, it makes each child layer set active in turn and reads that child's values
 * through a new NormalObject. For a single normal, it reads every value from one NormalObject
 * built from the mode. Custom curves are written as Linear after a notice, and any other root type
 * gets a message and no file.
 */
using System;
using System.Linq;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;
using UILibrary;
using System.Windows.Media.Animation;
using System.Net.Sockets;
using System.Windows.Threading;
using System.Drawing;
using System.Runtime.Serialization.Json;
using System.Xml.Serialization;

namespace NDO
{
    partial class CWindowFunctions
    {      
        public static void SavePreset(Layer _layer)
        {
            ERootType mode = _layer.RootType;
            // IsNormal overrides RootType, so a layer flagged as normal is always saved as a
            // single-normal preset, whatever its root type says.
            if (_layer.IsNormal == true)
            {
                mode = ERootType.NORMAL_PRESET;
            }

            // On the single-normal path this object supplies every written value; the group path
            // replaces it once per child layer.
            NormalObject obj = new NormalObject(mode);
            // Both save dialogs start in the NormalPresets folder under the script root.
            string normal_preset_folder = EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets\\";
            if (mode == ERootType.GROUP_PRESET)
            {
                // The current directory is kept and restored around the dialog, because a file
                // dialog can change it and later relative paths would then resolve elsewhere.
                string currentDir = System.Environment.CurrentDirectory;
                // The default file name is the document's active layer name, not the name of the
                // _layer argument.
                Microsoft.Win32.SaveFileDialog file = SaveDialog("Save Photo-normal preset", normal_preset_folder, EvvezoPSWrapper.App.ActiveDocument.ActiveLayer.Name, ".xml", "Photo-normal presets (.xml)|*.xml"); // Default file name
                bool? result = file.ShowDialog();
                System.Environment.CurrentDirectory = currentDir;
                // ShowDialog returns a nullable bool, and only true goes on, so cancelling or
                // closing the dialog writes nothing.
                if (result == true)
                {
                    // ========= NORMAL GROUP PRESET =========
                    dynamic normal_group_layer = EvvezoPSWrapper.App.ActiveDocument.ActiveLayer;
                    // The root element carries the group's name as an attribute, and each child
                    // adds a NormalLayer element beneath it.
                    XDocument xdoc = new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XComment("Multi-normal preset"),
                        new XElement("NormalGroup",
                            new XAttribute("Name", normal_group_layer.Name)));

                    // Indices run from Count down to 1 and never reach 0, so children are written
                    // last index first; with 3 layer sets the order is 3, 2, 1.
                    for (int j = normal_group_layer.LayerSets.Count; j > 0; j--)
                    {
                        // Each child is made active before it is read, and the group layer is made
                        // active again after the file is saved.
                        EvvezoPSWrapper.App.ActiveDocument.ActiveLayer = normal_group_layer.LayerSets[j];
                        obj = new NormalObject(normal_group_layer.LayerSets[j]);
                        // A child whose NormalObject has no LayerSet is skipped and adds nothing
                        // to the file.
                        if (obj.LayerSet != null)
                        {
                            // A failure while reading one child shows its error and skips only
                            // that child; the loop continues and the file is still saved.
                            try
                            {
                                string inter_enum_type = obj.Curve;
                                // A custom curve cannot be stored, so Linear is written in its
                                // place, and the note appears once for each such child.
                                if (inter_enum_type == "Custom")
                                {                                                                  
                                    inter_enum_type = "Linear";
                                    CEHModalDialog failedSaveDialogue = new CEHModalDialog("Note: Custom curves will be disregarded when saving preset.", "Presets", false);
                                    failedSaveDialogue.ShowDialog();
                                }                                   
                                 // ZFactor is rounded with Math.Round's default to-even rule, so
                                 // 2.5 is stored as 2 and 3.5 as 4.
                                 xdoc.Element("NormalGroup")
                                     .Add(new XElement("NormalLayer",
                                                    new XElement("Name", obj.Name),
                                                    new XElement("Shape", obj.Shape),
                                                    new XElement("Bevel", obj.Bevel),
                                                    new XElement("Slant", obj.Slant),
                                                    new XElement("Curve", @inter_enum_type),
                                                    new XElement("Blend", obj.Blend),
                                                    new XElement("Scale", obj.Scale),
                                                    new XElement("Size", obj.Size),
                                                    new XElement("Depth", obj.Depth),
                                                    new XElement("Contrast", obj.Contrast),
                                                    new XElement("Opacity", obj.Opacity),
                                                    new XElement("Softness", obj.Softness),
                                                    new XElement("Falloff", obj.Falloff),
                                                    new XElement("PlaneFill", obj.PlaneFill),
                                                    new XElement("AntiAlias", obj.AntiAlias),
                                                    new XElement("ZFactor", Math.Round(obj.ZFactor))));
                            }
                            catch (Exception e)
                            {
                                CEHModalDialog failedSaveDialogue = new CEHModalDialog("Failed to save preset.\n\n" + e.ToString(), "Presets error", true);
                                failedSaveDialogue.ShowDialog();
                            }
                        }
                    }
                    // The file is saved even if every child was skipped or failed, leaving only
                    // the NormalGroup element with its Name attribute.
                    xdoc.Save(file.FileName);
                    EvvezoPSWrapper.App.ActiveDocument.ActiveLayer = normal_group_layer;
                    // Only the group path reports success; the single-normal path saves without a
                    // message.
                    CEHModalDialog successfulSaveDialogue = new CEHModalDialog("Successfully saved preset! Reuse it at any time.", "Presets", false);
                    successfulSaveDialogue.ShowDialog();
                }
            }
            else if (mode == ERootType.NORMAL_PRESET)
            {
                string currentDir = System.Environment.CurrentDirectory;
                Microsoft.Win32.SaveFileDialog file = SaveDialog("Save single-normal preset", normal_preset_folder, obj.Name, ".xml", "Single-normal Presets (.xml)|*.xml");
                bool? result = file.ShowDialog();
                System.Environment.CurrentDirectory = currentDir;
                if (result == true)
                {
                    // ========= NORMAL =========
                    string inter_enum_type = obj.Curve;
                    // Same substitution as on the group path: a custom curve is stored as Linear
                    // after the note.
                    if (inter_enum_type == "Custom")
                    {
                        inter_enum_type = "Linear";
                        CEHModalDialog failedSaveDialogue = new CEHModalDialog("Note: Custom curves will be disregarded when saving preset.", "Presets", false);
                        failedSaveDialogue.ShowDialog();
                    }   
                    XDocument xdoc = new XDocument(
                        new XDeclaration("1.0", "utf-8", "yes"),
                        new XComment("Single-normal preset"),
                        new XElement("NormalLayer",
                            new XElement("Name", obj.Name),
                            new XElement("Shape", obj.Shape),
                            new XElement("Bevel", obj.Bevel),
                            new XElement("Slant", obj.Slant),
                            new XElement("Curve", inter_enum_type),
                            new XElement("Blend", obj.Blend),
                            new XElement("Scale", obj.Scale),
                            new XElement("Size", obj.Size),
                            new XElement("Depth", obj.Depth),
                            new XElement("Contrast", obj.Contrast),
                            new XElement("Opacity", obj.Opacity),
                            new XElement("Softness", obj.Softness),
                            new XElement("Falloff", obj.Falloff),
                            new XElement("PlaneFill", obj.PlaneFill),
                            new XElement("AntiAlias", obj.AntiAlias),
                            new XElement("ZFactor", Math.Round(obj.ZFactor))));
                    // Saves to the chosen path, so an existing file there is replaced.
                    xdoc.Save(file.FileName);
                }
            }
            else
            {
                // Any root type other than the two handled above ends here, and the message names
                // that type.
                CEHModalDialog failedSaveDialogue = new CEHModalDialog("You can only save presets from normals or groups containing normals.\n\nYou are trying to save from a " + mode.ToString() + ".", "Presets", false);
                failedSaveDialogue.ShowDialog();
            }
        }
    }
}
