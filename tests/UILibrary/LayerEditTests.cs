using System.Linq;
using System.Runtime.InteropServices;
using Photoshop;
using Xunit;
using static UILibrary.PhotoshopCustomFunctions;

namespace Tests.UILibrary
{
    public class LayerEditTests : PhotoshopTest
    {
        readonly Document document;
        readonly Layer a, b, g;

        /// <summary>Background, A, B, group G { C }, from the bottom up; A is the target.</summary>
        public LayerEditTests()
        {
            document = Application.AddDocument("a.psd");
            a = document.AddLayer("A");
            b = document.AddLayer("B");
            g = document.AddGroup("G", () => document.AddLayer("C"));
            document.ActiveLayer = a;
        }

        [Fact]
        public void SelectLayerByNameShowsItWhenAsked()
        {
            b.Visible = false;
            Assert.True(SelectLayer("B", false));
            Assert.Same(b, document.ActiveLayer);
            Assert.False(b.Visible);
            Assert.True(SelectLayer("B", true));
            Assert.True(b.Visible);
            Assert.False(SelectLayer("Z", true));
            Assert.Same(b, document.ActiveLayer);
        }

        [Fact]
        public void MakeActiveByLayerIndex()
        {
            b.Visible = false;
            MakeActiveByIndex(2, true);
            Assert.Same(b, document.ActiveLayer);
            Assert.True(b.Visible);
            Assert.Throws<COMException>(() => MakeActiveByIndex(9, false));
        }

        [Fact]
        public void SelectNextLayerStepsOverGroupEnds()
        {
            document.ActiveLayer = b;
            Assert.True(SelectNextLayer("Frwr"));
            Assert.Equal("C", document.ActiveLayer.Name);
            Assert.True(SelectNextLayer("Bckw"));
            Assert.Same(b, document.ActiveLayer);
            document.ActiveLayer = g;
            Assert.False(SelectNextLayer("Frwr"));
        }

        [Fact]
        public void SelectContinuousAndSelectAll()
        {
            Assert.True(SelectContinuous("C"));
            Assert.Equal(new[] { "A", "B", "C" }, document.Selected.ConvertAll(layer => layer.Name));
            Assert.True(SelectAllLayers());
            Assert.Equal(new[] { "A", "B", "C", "G" }, document.Selected.ConvertAll(layer => layer.Name));
        }

        [Fact]
        public void AddLayerMakesANewTargetAboveTheTarget()
        {
            Layer added = AddLayer();
            Assert.Equal("Layer 1", added.Name);
            Assert.Same(added, document.ActiveLayer);
            Assert.Equal(a.ItemIndex + 1, added.ItemIndex);
        }

        [Fact]
        public void DuplicateCopiesTheTargetUnderANewName()
        {
            a.Opacity = 60;
            Layer copy = Duplicate("A twin", 1);
            Assert.Equal("A twin", copy.Name);
            Assert.Equal(60, copy.Opacity);
            Assert.Equal(a.ItemIndex + 1, copy.ItemIndex);
            Assert.Equal("A", a.Name);
        }

        [Fact]
        public void DeleteNamedLayers()
        {
            Assert.True(DeleteLayersByName(new[] { "G" }));
            Assert.Equal(new[] { "Background", "A", "B" }, document.Items.ConvertAll(layer => layer.Name));
            Assert.False(DeleteLayersByName(new[] { "Z" }));
        }

        [Fact]
        public void SetOpacityOfNamedLayer()
        {
            Assert.True(SetOpacityOfLayer(35, "B"));
            Assert.Equal(35, b.Opacity);
            Assert.Equal(100, a.Opacity);
            Assert.False(SetOpacityOfLayer(35, "Z"));
        }

        [Fact]
        public void FillTheTargetLayer()
        {
            a.Pixels = "";
            Assert.True(Fill("white", 50, "multiply"));
            Assert.Equal("white 50% multiply", a.Pixels);
            document.ActiveLayer = g;
            Assert.False(Fill("white", 100, "normal"));
        }

        [Fact]
        public void SolidColorLayerIsMadeReadAndSet()
        {
            Layer fill = (Layer)AddSolidColorLayer(10, 20, 30);
            Assert.Equal(Layer.SolidColor, fill.Kind);
            Assert.Same(fill, document.ActiveLayer);
            Assert.Equal("#FF0A141E", GetSolidColor());
            Assert.True(SetSolidColor(255, 127.6, 0));
            Assert.Equal("#FFFF8000", GetSolidColor());
            // A pixel layer has no colour to read or set.
            document.ActiveLayer = a;
            Assert.Equal("#FF808080", GetSolidColor());
            Assert.False(SetSolidColor(1, 2, 3));
        }

        [Fact]
        public void ChannelMixerLayerIsMadeUnderItsName()
        {
            Layer mixer = (Layer)AddChannelMixerLayer("Mix", 40, 30, 20, 10);
            Assert.Equal("Mix", mixer.Name);
            Assert.Equal("channelMixer", mixer.Kind);
            Assert.Equal(a.ItemIndex + 1, mixer.ItemIndex);
        }

        [Fact]
        public void BlendIfSetsTheTargetLayersRanges()
        {
            Assert.True(BlendIf("gray", 1, 2, 3, 4, 5, 6, 7, 0, 100));
            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, a.BlendRanges["gray"].Take(7));
            Assert.True(BlendIf2("red", 10, 0, 240, 0, 0, 0, 0, 0));
            Assert.Equal(new[] { 10, 10, 240, 240, 10, 10, 240, 240 }, a.BlendRanges["red"]);
            document.Items.Clear();
            document.Selected.Clear();
            Assert.False(BlendIf2("gray", 0, 0, 255, 0, 0, 0, 0, 0));
        }

        [Fact]
        public void LayerStyleIsCopiedHiddenPastedAndCleared()
        {
            a.Effects.Add("dropShadow");
            Assert.True(HideLayerStyle());
            Assert.False(a.EffectsVisible);
            Assert.True(CopyLayerStyle());
            document.ActiveLayer = b;
            Assert.False(CopyLayerStyle());
            Assert.False(HideLayerStyle());
            Assert.True(PasteLayerStyle());
            Assert.Equal(new[] { "dropShadow" }, b.Effects);
            Assert.True(ClearLayerStyle());
            Assert.Empty(b.Effects);
            Assert.False(ClearLayerStyle());
        }

        [Fact]
        public void CutLayerStyleMovesItToTheClipboard()
        {
            a.Effects.Add("stroke");
            CutLayerStyle();
            Assert.Empty(a.Effects);
            document.ActiveLayer = b;
            Assert.True(PasteLayerStyle());
            Assert.Equal(new[] { "stroke" }, b.Effects);
        }

        [Fact]
        public void PasteMakesALayerFromTheClipboard()
        {
            Assert.False(Paste());
            Application.Clipboard = "photo";
            Assert.True(Paste());
            Assert.Equal("photo", document.ActiveLayer.Pixels);
            Assert.Equal(a.ItemIndex + 1, document.ActiveLayer.ItemIndex);
        }

        [Fact]
        public void FreeTransformKeepsTheLayerInPlace()
        {
            a.Bounds = new double[] { 10, 20, 30, 40 };
            Assert.True(FreeTransform());
            Assert.Equal(new double[] { 10, 20, 30, 40 }, a.Bounds);
            document.ActiveLayer = document.Items[0];
            Assert.False(FreeTransform());
        }

        [Fact]
        public void ApplyMergedIntoThePixelLayer()
        {
            Assert.True(ApplyMerged());
            Assert.Equal("RGB of merged", a.Pixels);
            document.ActiveLayer = g;
            Assert.False(ApplyMerged());
        }

        [Fact]
        public void ClearAllEmptiesTheTargetAndDeselects()
        {
            a.Pixels = "paint";
            ClearAll();
            Assert.Equal("", a.Pixels);
            Assert.Equal(new double[4], a.Bounds);
            Assert.Null(document.Selection.Area);
        }

        [Fact]
        public void BlendModeEnumsMapToStringIDs()
        {
            Assert.Equal("overlay", BlendModeEnumToStringID(global::UILibrary.EPsBlendMode.psOverlay));
            Assert.Equal("linearLight", BlendModeEnumToStringID(16));
            Assert.Equal("normal", BlendModeEnumToStringID(global::UILibrary.EPsBlendMode.psMultiply));
            Assert.Equal("screen", BlendModeEnumToStringID("screen"));
        }
    }
}
