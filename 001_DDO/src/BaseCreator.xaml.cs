using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml;
using UILibrary;

namespace DDO
{
    /// <summary>
    /// Makes a DDO project from its inputs (the mesh and the baked maps, ID map included): the
    /// project folder gets Project.xml and the engine (CreateBaseInput) renders the map documents
    /// "&lt;project&gt; [&lt;map&gt;].psd" there. Opened for an import, the inputs are rendered into the
    /// active project instead. DDO's command-line batch runs MultiClickLoad and Render.
    /// </summary>
    public partial class BaseCreator : Window
    {
        private static readonly string[] MeshExtensions = { ".obj", ".dae", ".3ds", ".fbx", ".m3ds", ".blend" };

        private readonly List<string> m_Inputs = new List<string>();
        private readonly bool m_ImportInput;

        public BaseCreator() : this(false)
        {
        }

        /// <param name="importInput">Add the inputs to the active project rather than making one.</param>
        public BaseCreator(bool importInput)
        {
            InitializeComponent();
            m_ImportInput = importInput;
            if (importInput)
            {
                Title = "Import New Input";
                ProjectNameBox.IsEnabled = FolderBox.IsEnabled = false;
            }
        }

        /// <summary>
        /// Adds inputs: every file of a folder, or the file itself. The first input names the
        /// project while no name is given.
        /// </summary>
        public void MultiClickLoad(string path)
        {
            string[] files = Directory.Exists(path) ? Directory.GetFiles(path) : new[] { path };
            foreach (string file in files.Where(File.Exists))
            {
                if (!m_Inputs.Contains(file))
                {
                    m_Inputs.Add(file);
                    InputList.Items.Add(Path.GetFileName(file));
                }
            }
            if (ProjectNameBox.Text == "" && m_Inputs.Count > 0)
            {
                ProjectNameBox.Text = ProjectNameOf(Directory.Exists(path) ? Path.GetFileName(path.TrimEnd('\\', '/')) : Path.GetFileNameWithoutExtension(path));
            }
        }

        /// <summary>
        /// Renders the loaded inputs into a project and returns its folder: dest (a folder named
        /// after the project beside the first input when dest is null), or, when the output is not
        /// kept, a new temporary folder for the caller to delete. With export, the maps are
        /// exported to the export folder (the Path setting) afterwards.
        /// </summary>
        public string Render(bool keepOutput, bool export, string dest)
        {
            if (m_Inputs.Count == 0)
            {
                return dest;
            }
            string name;
            string folder;
            if (m_ImportInput)
            {
                name = DDOStyles.GetMaterialFromActiveDocument();
                folder = Path.GetDirectoryName(PhotoshopCustomFunctions.GetActiveDocumentFullName());
            }
            else
            {
                name = ProjectNameOf(ProjectNameBox.Text);
                if (!keepOutput)
                {
                    folder = Path.Combine(Path.GetTempPath(), "DDO", (string)ShortGuid.NewGuid());
                }
                else
                {
                    folder = dest ?? Path.Combine(Path.GetDirectoryName(m_Inputs[0]), name);
                }
                Directory.CreateDirectory(folder);
                WriteProject(folder, name);
            }

            string mesh = m_Inputs.FirstOrDefault(input => MeshExtensions.Contains(Path.GetExtension(input).ToLower())) ?? "";
            string maps = string.Join(";", m_Inputs.Where(input => input != mesh).Select(CommonFunctions.FixPath));
            CommonFunctions.RunInvisibleJSXInstruction("GenerateEverything.jsx", "CreateBaseInput('" + DDOStyles.ToScriptString(CommonFunctions.FixPath(folder)) + "', '" + DDOStyles.ToScriptString(name) + "', '" + DDOStyles.ToScriptString(CommonFunctions.FixPath(mesh)) + "', '" + DDOStyles.ToScriptString(maps) + "', null, null, null, false, true, " + m_ImportInput.ToString().ToLower() + ");", true, true, true, "Rendering...", 30);
            CommonFunctions.ShowProgress(100, "Done!");

            if (export)
            {
                DDOStyles.Export(false, true);
            }
            return folder;
        }

        /// <summary>
        /// A new project's Project.xml: its mesh, the preview resolution and an empty entry for the
        /// material, which the engine fills. An existing one is kept.
        /// </summary>
        private void WriteProject(string folder, string name)
        {
            string file = Path.Combine(folder, "Project.xml");
            if (File.Exists(file))
            {
                return;
            }
            XmlDocument project = new XmlDocument();
            XmlElement root = project.CreateElement("Project");
            string mesh = m_Inputs.FirstOrDefault(input => MeshExtensions.Contains(Path.GetExtension(input).ToLower()));
            root.SetAttribute("Mesh", mesh == null ? "" : Path.GetFullPath(mesh));
            root.SetAttribute("PreviewResolution", "1.0");
            XmlElement materials = project.CreateElement("Materials");
            XmlElement material = project.CreateElement(name);
            material.AppendChild(project.CreateElement("Alphas"));
            materials.AppendChild(material);
            root.AppendChild(materials);
            project.AppendChild(root);
            project.Save(file);
        }

        /// <summary>
        /// The project name is the element name of its material in Project.xml, so characters an
        /// XML name cannot hold become "_".
        /// </summary>
        private static string ProjectNameOf(string text)
        {
            StringBuilder name = new StringBuilder();
            foreach (char c in (text ?? "").Trim())
            {
                name.Append(name.Length == 0 ? (XmlConvert.IsStartNCNameChar(c) ? c : '_') : (XmlConvert.IsNCNameChar(c) ? c : '_'));
            }
            return name.Length == 0 ? "Project" : name.ToString();
        }

        private void AddFiles_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();
            dialog.Title = "Add inputs";
            dialog.Multiselect = true;
            if (dialog.ShowDialog() == true)
            {
                foreach (string file in dialog.FileNames)
                {
                    MultiClickLoad(file);
                }
            }
        }

        private void AddFolder_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Folder of the inputs";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                MultiClickLoad(dialog.SelectedPath);
            }
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            m_Inputs.Clear();
            InputList.Items.Clear();
        }

        private void BrowseFolder_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new System.Windows.Forms.FolderBrowserDialog();
            dialog.Description = "Where do you want to make the project?";
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                FolderBox.Text = Path.Combine(dialog.SelectedPath, ProjectNameOf(ProjectNameBox.Text));
            }
        }

        private void Create_Click(object sender, RoutedEventArgs e)
        {
            if (m_Inputs.Count == 0)
            {
                CommonFunctions.Alert("No inputs", "Add the mesh and the maps of the project first.");
                return;
            }
            try
            {
                Render(true, false, FolderBox.Text == "" ? null : FolderBox.Text);
            }
            catch (Exception error)
            {
                CommonFunctions.Alert("Photoshop error", error.Message);
                return;
            }
            if (m_ImportInput)
            {
                // Closes the modal window.
                DialogResult = true;
                return;
            }
            // Opened in place of DDO's panel: the panel comes back with the new project.
            MainWindow panel = (object)((dynamic)Application.Current.MainWindow).m_dDo as MainWindow;
            if (panel != null)
            {
                panel.ShowAll();
                panel.ClearAll();
                panel.PopulateUI();
            }
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
