using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using UILibrary;

namespace DDO
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Rebuilds the map buttons from the map files of the active document's project
        /// ("&lt;project&gt; [&lt;map&gt;].ps*" in its folder): each button opens its map, and the
        /// active document's map is checked.
        /// </summary>
        private void PopulateMaps()
        {
            string activeDocumentFullName = PhotoshopCustomFunctions.GetActiveDocumentFullName();
            if (activeDocumentFullName == null)
            {
                return;
            }
            DocumentStateContext documentState = new DocumentStateContext();
            documentState.window = this;
            documentState.documentName = Path.GetFileName(activeDocumentFullName);
            documentState.documentPath = Path.GetDirectoryName(activeDocumentFullName);
            int spaceIndex = documentState.documentName.LastIndexOf(" [");
            if (spaceIndex == -1)
            {
                return;
            }
            documentState.projectName = documentState.documentName.Substring(0, spaceIndex);

            db maps = new db();
            maps.sa = documentState;
            maps.mapIndex = 0;
            foreach (string file in Directory.GetFiles(documentState.documentPath, documentState.projectName + " [*.ps*", SearchOption.TopDirectoryOnly))
            {
                FileContext fileContext = new FileContext();
                fileContext.file = file;
                fileContext.parent = maps;
                da mapButton = new da();
                mapButton.fileCopy = file;
                mapButton.ry = fileContext;
                MapComponents.Dispatcher.Invoke(new Action(mapButton.rz));
                maps.mapIndex++;
            }
            MapComponents.Dispatcher.Invoke(new Action(maps.sb));
        }

        /// <summary>
        /// Duplicates the active layer in every map of the project and refreshes the list.
        /// </summary>
        public void DuplicateLayer()
        {
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "DuplicateLayer();", true, false, false, "Creating...", 30);
            ClearLayerList();
            PopulateUI();
            DDOStyles.ExportIfCrossApp(false);
        }

        /// <summary>
        /// Once the window has its handle: keeps it above Photoshop, and follows clicks and Ctrl+G
        /// anywhere on the desktop to refresh the panel.
        /// </summary>
        private void InitializeWindowSource(object sender, EventArgs e)
        {
            hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            CommonFunctions.AttachToPhotoshop(this);

            actHook = new UserActivityHook();
            actHook.OnMouseActivity += MouseMoved;
            actHook.KeyPress += MyKeyDown;
            actHook.Start();
            Closed += delegate (object o, EventArgs args)
            {
                actHook.Stop();
            };
        }

        private sealed class de
        {
            public dd tf;
            public string path;
            public string name;
            public int listIndex;
            public UILibrary.Layer layer;

            /// <summary>
            /// Project.xml changed: the runtime copy that the scripts and the previewer read is
            /// brought up to date.
            /// </summary>
            internal void ti(object sender, FileSystemEventArgs args)
            {
                try
                {
                    string fileText = File.ReadAllText(path + "Project.xml");
                    // A file that is being rewritten can be caught nearly empty; it is copied once
                    // it holds more than 16 characters, as when the watcher was made.
                    if (fileText.Length > 16)
                    {
                        File.WriteAllText(CommonFunctions.GetRuntimePath("ui") + "\\" + "CurrenProject.xml", fileText);
                    }
                }
                catch (Exception)
                {
                }
            }

            /// <summary>
            /// The active layer is this top-level group: its row is selected once the group is
            /// listed.
            /// </summary>
            internal void tk()
            {
                tf.td.lastSelectedGroup = layer;
            }

            /// <summary>
            /// Lists the top-level group whose end was reached.
            /// </summary>
            internal void tl()
            {
                tf.td.PutLayerListItem(listIndex, layer);
                if (tf.td.lastSelectedGroup == layer)
                {
                    tf.td.LayerList.SelectedItem = layer;
                }
            }

            /// <summary>
            /// The walk is done: rows left over from the previous listing are removed.
            /// </summary>
            internal void tm()
            {
                while (tf.td.LayerList.Items.Count > listIndex)
                {
                    tf.td.LayerList.Items.RemoveAt(tf.td.LayerList.Items.Count - 1);
                }
            }
        }

        private sealed class df
        {
            public de tn;
            public UILibrary.Layer newLayer;

            /// <summary>
            /// Lists a top-level layer, selecting it when it is the active one.
            /// </summary>
            internal void to()
            {
                tn.tf.td.PutLayerListItem(tn.listIndex, newLayer);
                if (newLayer.Name == tn.tf.activeLayerName)
                {
                    tn.tf.td.lastSelectedLayer = newLayer;
                    tn.tf.td.LayerList.SelectedItem = newLayer;
                }
            }
        }

        /// <summary>
        /// Puts the layer at this row of the list, in place of the row that stood there.
        /// </summary>
        private void PutLayerListItem(int listIndex, UILibrary.Layer layer)
        {
            LayerList.Items.Insert(listIndex, layer);
            if (LayerList.Items.Count > listIndex + 1)
            {
                LayerList.Items.RemoveAt(listIndex + 1);
            }
        }
    }
}
