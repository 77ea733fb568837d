using System.IO;
using Photoshop;
using Xunit;
using static UILibrary.PhotoshopCustomFunctions;

namespace Tests.UILibrary
{
    public class ViewDocumentTests : PhotoshopTest
    {
        readonly Document document;

        public ViewDocumentTests()
        {
            document = Application.AddDocument("a.psd", 400, 300);
            document.AddLayer("A");
        }

        [Fact]
        public void ZoomToAPercentKeepsTheResolution()
        {
            Application.ScreenResolution = 96;
            document.Resolution = 300;
            Assert.True(SetZoom(200.0));
            Assert.Equal(200, document.Zoom, 6);
            Assert.Equal(300, document.Resolution);
            Assert.Equal(400, document.Width);
        }

        [Fact]
        public void ZoomByViewMenuItem()
        {
            Assert.True(SetZoom("ZmIn"));
            Assert.Equal(200, document.Zoom);
            Assert.True(SetZoom("ActP"));
            Assert.Equal(100, document.Zoom);
            Assert.False(SetZoom("Xxxx"));
        }

        [Fact]
        public void AppUnitsPlaybackAndTool()
        {
            Assert.True(SetAppUnits("RrIn", "RrPx"));
            Assert.Equal("RrIn", Application.RulerUnits);
            Assert.Equal("RrPx", Application.TypeUnits);
            GoStepByStep();
            Assert.Equal("stepByStep", Application.PlaybackPerformance);
            Assert.True(SelectTool("paintbrushTool"));
            Assert.Equal("paintbrushTool", Application.Tool);
            Assert.False(SelectTool("layer"));
        }

        [Fact]
        public void ToggleOpenGLHandsPhotoshopTheSetting()
        {
            Assert.True(ToggleOpenGL(false));
            Assert.Contains("putBoolean( idopenglEnabled, false )", Assert.Single(Application.Scripts));
            Assert.True(ToggleOpenGL(true));
            Assert.Contains("putBoolean( idopenglEnabled, true )", Application.Scripts[1]);
        }

        [Fact]
        public void OpenFileMakesItTheActiveDocument()
        {
            string path = Path.GetTempFileName();
            try
            {
                Assert.True(OpenFile(path));
                Assert.Equal(path, GetActiveDocumentFullName());
                Assert.Equal(2, Application.OpenDocuments.Count);
                Assert.False(OpenFile(path + ".missing"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void DuplicateToNewDocumentMergedOrNot()
        {
            Document copy = DuplicateToNewDocument("targetEnum", "Specular", false);
            Assert.Equal("Specular", copy.Name);
            Assert.Equal(new[] { "Background", "A" }, copy.Items.ConvertAll(layer => layer.Name));
            Assert.Same(copy, Application.Current);
            Document merged = DuplicateToNewDocument("first", "Flat", true);
            Assert.Equal(new[] { "Background" }, merged.Items.ConvertAll(layer => layer.Name));
            Assert.Equal(400, merged.Width);
        }

        [Fact]
        public void LayerDuplicatedIntoANewDocument()
        {
            Assert.True(DuplicateLayerToNewDocument("A", "Alone"));
            Assert.Equal("Alone", Application.Current.Name);
            Assert.Equal("A", Assert.Single(Application.Current.Items).Name);
            Assert.False(DuplicateLayerToNewDocument("Z", "None"));
        }
    }
}
