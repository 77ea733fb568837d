using System;
using System.Collections;
using System.IO;
using System.Runtime.InteropServices;
using AssimpToBinary;
using Xunit;

namespace Tests.NDO
{
    /// <summary>A mesh file read into the previewer's scene.</summary>
    public class AssimpBinaryCreatorTests : IDisposable
    {
        readonly string folder = Path.Combine(Path.GetTempPath(), "ndo-mesh-" + Guid.NewGuid().ToString("N"));

        public AssimpBinaryCreatorTests()
        {
            Directory.CreateDirectory(folder);
            // The import log goes to the suite's folder under the application data.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evvezo SUITE"));
        }

        public void Dispose() => Directory.Delete(folder, true);

        string Mesh(string text)
        {
            string path = Path.Combine(folder, "mesh.obj");
            File.WriteAllText(path, text);
            return path;
        }

        const string Quad = "v 0 0 0\nv 1 0 0\nv 1 1 0\nv 0 1 0\nvt 0 0\nvt 1 0\nvt 1 1\nvt 0 1\nvn 0 0 1\n";

        [MeshImportFact]
        public void AMeshBecomesModelsWithTrianglesAndItsGroupsMaterials()
        {
            var materials = new ArrayList { "Rock" };

            var scene = AssimpBinaryCreator.CreateScene(Mesh(Quad + "g 1002_Rock Large\nf 1/1/1 2/2/1 3/3/1 4/4/1\n"), ref materials);

            Assert.Equal("3DO_v1.0.0", scene.format);
            var model = Assert.Single(scene.models);
            var geometry = Assert.Single(model.geometry);
            Assert.Equal(6, geometry.triangles.Length);
            Assert.Equal(geometry.vertices.Count, geometry.uvs.Count);
            Assert.Equal(new ArrayList { "Rock" }, materials);
            Assert.True(AssimpBinaryCreator.UvsInsideRange);
        }

        [MeshImportFact]
        public void AMeshWithoutUVsOrWithANamelessGroupIsRefused()
        {
            var materials = new ArrayList();
            Assert.Throws<AssimpBinaryCreatorWarningException>(() =>
                AssimpBinaryCreator.CreateScene(Mesh("v 0 0 0\nv 1 0 0\nv 1 1 0\ng Rock\nf 1 2 3\n"), ref materials));
            Assert.Throws<AssimpBinaryCreatorWarningException>(() =>
                AssimpBinaryCreator.CreateScene(Mesh(Quad + "g 123\nf 1/1/1 2/2/1 3/3/1\n"), ref materials));
        }
    }

    /// <summary>A fact that is skipped on Linux on Arm, where the mesh import cannot run.</summary>
    public sealed class MeshImportFactAttribute : FactAttribute
    {
        public MeshImportFactAttribute()
        {
            if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux) && (RuntimeInformation.OSArchitecture == Architecture.Arm || RuntimeInformation.OSArchitecture == Architecture.Arm64))
                Skip = "AssimpNet 4.1.0 holds no native library for Linux on Arm, so the mesh import cannot run here.";
        }
    }
}
