/*
 * Imports a 3D model file through the Assimp library and turns each node that holds meshes into a
 * Model with world position, rotation, scale and per-mesh geometry, while collecting cleaned-up
 * group names into a list the caller passes in. CreateScene sets up the importer, sends its log
 * messages to a file, imports with post-processing, and then walks the node tree recursively.
 * State is kept in static fields: sceneToExport is replaced at the start of every call, and
 * currentGroupName is reset before the walk and carried from one visited node to the next. A mesh
 * without UVs or a group name that cleans down to nothing stops the walk with
 * AssimpBinaryCreatorWarningException.
 */
using Assimp;
using Assimp.Configs;
using DataLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace AssimpToBinary
{
    public class AssimpBinaryCreator
    {

        public static GameScene sceneToExport = new GameScene();

        /// <summary>
        /// Holds the world transform of the mesh node most recently converted; it is overwritten
        /// for each such node.
        /// </summary>
        private static Matrix4x4 transform = Matrix4x4.Identity;
        private static bool uvsInsideRange = true;

        private static string currentGroupName = string.Empty;

        /// <summary>
        /// Written into the scene's format field, as the first line of the log file and to the
        /// console.
        /// </summary>
        private const string BINARY_FORMAT = "3DO_v1.0.0";

        /// <summary>
        /// Fills materialList in place with group names and returns the static sceneToExport; if
        /// the import or the walk throws, the importer is still disposed and the exception reaches
        /// the caller.
        /// </summary>
        public static GameScene CreateScene(string fileName, ref System.Collections.ArrayList materialList)
        {
            AssimpContext importer = new AssimpContext();
            try
            {
            // Per-mesh size limits of 35000 vertices and 50000 triangles, which Assimp's
            // mesh-splitting step uses when it runs.
            importer.SetConfig(new MeshVertexLimitConfig(35000));
            importer.SetConfig(new MeshTriangleLimitConfig(50000));
            importer.SetConfig(new MeasureTimeConfig(true));
            importer.SetConfig(new RemoveDegeneratePrimitivesConfig(true));
            // Point and line primitives are dropped from the output, so only face primitives reach
            // GetIndices.
            importer.SetConfig(new SortByPrimitiveTypeConfig(PrimitiveType.Point | PrimitiveType.Line));

            // The log file is overwritten on each import, and its subfolder must already exist for
            // the StreamWriter to open it.
            string folder =
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) +
                "\\Evvezo SUITE\\import_log.txt";

            sceneToExport = new GameScene
            {
                format = BINARY_FORMAT,
                models = new List<Model>()
            };

            Assimp.Scene scene;

            using (StreamWriter log = new StreamWriter(folder, false))
            {
                log.WriteLine(sceneToExport.format);
                LogStream logStream = new LogStream((msg, userData) =>
                {
                    log.WriteLine(msg);
                });

                // Detach runs in the finally block inside the using block, so the callback is
                // removed before the writer it writes to is disposed.
                logStream.Attach();
                try
                {

                // MakeLeftHanded and FlipWindingOrder convert the imported data to a left-handed
                // system with reversed triangle winding.
                scene = importer.ImportFile(fileName, PostProcessPreset.TargetRealTimeMaximumQuality |
                    PostProcessSteps.MakeLeftHanded | PostProcessSteps.FlipWindingOrder);
                }
                finally
                {
                logStream.Detach();
                }
            }

            System.Console.WriteLine(BINARY_FORMAT);

            // These static fields keep their values between calls, so they are reset before each
            // walk.
            uvsInsideRange = true;

            currentGroupName = string.Empty;
            CopyNodesWithMeshes(scene.RootNode, ref scene, ref materialList);
            }
            finally
            {
                importer.Dispose();
            }

            return sceneToExport;

        }
        public static bool UvsInsideRange { get { return uvsInsideRange; } }

        /// <summary>
        /// Depth-first, pre-order walk: a node without meshes adds nothing, but its children are
        /// still visited, so models end up in tree order. A node named "defaultobject" takes the
        /// last group name seen in that order, not necessarily its parent's. For example, nodes
        /// "Rock" and then "defaultobject" both become models named "Rock".
        /// </summary>
        private static void CopyNodesWithMeshes(Node node, ref Scene importerScene, ref ArrayList materialList)
        {
            if (node.MeshCount > 0)
            {
                Model gameObject = new Model();
                if (node.Name == "defaultobject" && !string.IsNullOrEmpty(currentGroupName))
                    gameObject.name = currentGroupName;
                else
                    gameObject.name = currentGroupName = node.Name;

                //Add material info to ArrayList
                AddMaterial(gameObject.name, ref materialList);

                // Vertex data below stays in mesh-local space; only the node's world transform is
                // stored on the model, split into its parts.
                var worldTransform = GetWorldTransform(node);

                transform = worldTransform;
                // Decompose yields only scale, rotation and translation, so any shear in the
                // matrix is not kept.
                transform.Decompose(out Vector3D scaling, out Quaternion rotation, out Vector3D translation);

                gameObject.position = new Vector3C(translation.X, translation.Y, translation.Z);
                gameObject.rotation = new QuaternionC(rotation.X, rotation.Y, rotation.Z, rotation.W);
                gameObject.scale = new Vector3C(scaling.X, scaling.Y, scaling.Z);

                gameObject.geometry = new List<Geometry>();

                foreach (int index in node.MeshIndices)
                {
                    Mesh mesh = importerScene.Meshes[index];
                    // Check mesh for uvs
                    if (mesh.TextureCoordinateChannels[0].Count == 0)
                    {
                        // Only UV channel 0 is checked and read; throwing here leaves the models
                        // added so far in the static sceneToExport.
                        throw new AssimpBinaryCreatorWarningException("There seem to be missing Texture Coordinates (UVs) from the mesh. Please make sure UVs are exported alongwith the mesh!");
                    }

                    Geometry meshData = new Geometry();

                    meshData.normals = mesh.Normals.ConvertAll(item => new Vector3C(item.X, item.Y, item.Z));
                    meshData.uvs = mesh.TextureCoordinateChannels[0].ConvertAll(item => new Vector2C(item.X, item.Y));
                    meshData.vertices = mesh.Vertices.ConvertAll(item => new Vector3C(item.X, item.Y, item.Z));
                    // One flat index array across all faces, with three entries per face once the
                    // faces are triangles.
                    meshData.triangles = mesh.GetIndices();

                    gameObject.geometry.Add(meshData);
                }
                sceneToExport.models.Add(gameObject);
            }
            foreach (var node1 in node.Children)
                CopyNodesWithMeshes(node1, ref importerScene, ref materialList);
        }

        /// <summary>
        /// The root gives identity, so the root node's own Transform is never applied. For a node
        /// two levels down, the result is node.Transform * parent.Transform.
        /// </summary>
        private static Matrix4x4 GetWorldTransform(Node node)
        {
            if (node.Parent == null)
            {
                return Matrix4x4.Identity;
            }

            return node.Transform * GetWorldTransform(node.Parent);
        }

        //Adds the material name to an ArrayList
        private static void AddMaterial(string nodeName , ref ArrayList materialList)
        {
            // Cleans a node name into a group name. For example, "g 12_Rock Large!" loses the "g "
            // prefix, then the leading "12_", is cut at the first space to "Rock", and keeps only
            // letters, digits and underscores; "Rock-2" becomes "Rock2", and "123" becomes empty
            // and throws.
            string tempGName = nodeName;
            string groupName = tempGName;

            // handle special case where the name starts with "g "
            if ( groupName.StartsWith( "g " ) )
            {
                groupName = groupName.Remove( 0 , 2 );
            }

            // strip numbers at the start of names as well, but not numbers at the end
            // example: "1002_2_Rock" gets stripped to simply "Rock"; while "MyRock1002_3" doesn't get stripped at all
            groupName = Regex.Replace( groupName , @"^[\d_-]*\s*" , "" );

            if (groupName.IndexOf(" ") != -1)
                groupName = groupName.Substring(0, groupName.IndexOf(" "));

            groupName = Regex.Replace(groupName, "[^0-9a-zA-Z _]+", "");

            if (groupName == "")
                throw new AssimpBinaryCreatorWarningException("The mesh group name \"" + tempGName + "\" is not accepted. Please give this mesh group a proper name and try again!");

            // ArrayList.Contains compares strings by value and is case-sensitive, so "Rock" and
            // "rock" are both added.
            if (!materialList.Contains(groupName))
                materialList.Add(groupName);
        }
    }

    /// <summary>
    /// Thrown for input the user can correct in the source model; its message says what to change.
    /// </summary>
    public class AssimpBinaryCreatorWarningException : System.Exception
    {
        public AssimpBinaryCreatorWarningException() { }
        public AssimpBinaryCreatorWarningException(string message) : base(message) { }
    }
}
