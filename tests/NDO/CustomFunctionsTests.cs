using System.Linq;
using NDO;
using Photoshop;
using Xunit;
using NDOSettings = NDO.Properties.Settings;

namespace Tests.NDO
{
    /// <summary>NDO's own PhotoshopCustomFunctions: the normal mixes and the conversions to a normal.</summary>
    public class CustomFunctionsTests : NDOTest
    {
        [Fact]
        public void NormalToNDOIsOneHistoryStepOfLinearBurn()
        {
            OpenWithLayer("Photo normal");

            PhotoshopCustomFunctions.NormalToNDO();

            string script = Application.Scripts.Single();
            Assert.StartsWith("if(documents.length != 0) activeDocument.suspendHistory(\"Normal to NDO Normal\",\"", script);
            Assert.Contains("NormalToNDO(true, 100, true, 'linearBurn', 100, 255, 255, 128);", script);
            Assert.DoesNotContain("\n", script);
        }

        [Fact]
        public void OverlayNormalIsWrappedExceptOnCS2()
        {
            OpenWithLayer("Detail normal");
            PhotoshopCustomFunctions.OverlayNormal();
            Assert.Contains("activeDocument.suspendHistory(\"Overlay Normal\"", Application.Scripts.Last());

            Application.VersionNumber = "9.0.2";
            PhotoshopCustomFunctions.OverlayNormal();
            Assert.DoesNotContain("suspendHistory", Application.Scripts.Last());
        }

        [Fact]
        public void HeightToNormalWorksOnACopyOfTheHeightGroupAndHandsItsNotesBack()
        {
            var original = Application.AddDocument("Rock", 256, 256);
            original.AddGroup("HEIGHT", () => original.AddLayer("Very Fine Height").Pixels = "fine");
            original.Info.Instructions = "rock notes";

            PhotoshopCustomFunctions.HeightToNormal();

            var normal = Application.OpenDocuments.Single(document => document.Name == "Normal");
            Assert.EndsWith("(auto levels)", normal.Items.Single(item => item.Name == "HEIGHT").Pixels);
            Assert.Same(normal, Application.Current);
            Assert.Equal(normal.Info.Instructions, original.Info.Instructions);
            Assert.Contains("\"Normal to NDO Normal\"", Scripts);
            Assert.Contains("setChannels(false, false, false, false);", Scripts);
            Assert.Contains("canvasSize(false, docWidth, docHeight,", Scripts);
        }

        [Fact]
        public void CavityToNormalMakesHeightFromCavityThenNormalWithoutTiling()
        {
            var original = Application.AddDocument("Cavity", 256, 256);
            original.AddLayer("Cavity map");
            NDOSettings.Default.IsTileable = true;

            PhotoshopCustomFunctions.CavityToNormal();

            Assert.Contains("calculateHeight('Cavity', true, false, false, 'Gaussian');", Scripts);
            Assert.Contains("\"Normal to NDO Normal\"", Scripts);
            Assert.True(NDOSettings.Default.IsTileable);
        }

        [Fact]
        public void ToggleOpenGLSendsTheWantedState()
        {
            Assert.True(PhotoshopCustomFunctions.ToggleOpenGL(false));
            Assert.Contains("desc4.putBoolean( idopenglEnabled, false );", Application.Scripts.Last());
        }

        [Fact]
        public void PathRunsAreFoundFromEitherEnd()
        {
            var document = OpenWithLayer();
            foreach (int kind in new[] { PathItem.NormalPath, PathItem.NormalPath, PathItem.WorkPath })
                document.PathItems.Add(new PathItem { Kind = kind });

            Assert.Equal(3, PhotoshopCustomFunctions.FirstPathIndexOf(PathItem.WorkPath));
            Assert.Equal(2, PhotoshopCustomFunctions.LastPathIndexOf(PathItem.NormalPath));
            Assert.Equal(-1, PhotoshopCustomFunctions.FirstPathIndexOf(PathItem.ClippingPath, document));

            document.PathItems.Items.RemoveAt(2);
            Assert.Equal(2, PhotoshopCustomFunctions.LastPathIndexOf(PathItem.NormalPath));

            document.PathItems.Items.Insert(0, new PathItem { Kind = PathItem.WorkPath });
            Assert.Equal(3, PhotoshopCustomFunctions.LastPathIndexOf(PathItem.NormalPath));
        }
    }
}
