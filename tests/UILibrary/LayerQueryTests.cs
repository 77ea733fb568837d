using Photoshop;
using Xunit;
using static UILibrary.PhotoshopCustomFunctions;

namespace Tests.UILibrary
{
    public class LayerQueryTests : PhotoshopTest
    {
        Document document;
        Layer a, g, b, h, c;

        /// <summary>Background, A, group G { B, group H { C } }, from the bottom up; H is the target.</summary>
        void Build(bool background)
        {
            document = Application.AddDocument("a.psd", background: background);
            a = document.AddLayer("A");
            g = document.AddGroup("G", () =>
            {
                b = document.AddLayer("B");
                h = document.AddGroup("H", () => c = document.AddLayer("C"));
            });
            document.ActiveLayer = h;
        }

        [Fact]
        public void TargetLayerNameIDAndIndex()
        {
            Build(background: true);
            Assert.Equal("H", GetActiveLayerName());
            Assert.Equal(h.Id, GetLayerIDOfActiveLayer());
            Assert.Equal(7, GetItemIndexOfActiveLayer());
            var app = global::UILibrary.EvvezoPSWrapper.App;
            Assert.Equal("H", (string)app.ExecuteActionGet((dynamic)GetLayerReference()).GetString((int)app.StringIDToTypeID("name")));
        }

        [Fact]
        public void LayersByNameIDAndIndex()
        {
            Build(background: true);
            b.Opacity = 40;
            c.Visible = false;
            Assert.Equal(4, GetItemIndexByName("B"));
            Assert.Equal("C", GetNameByItemID(c.Id));
            Assert.Equal(6, GetItemIndexByLayerID(c.Id));
            // With a background, Photoshop's layer index is the item index less one.
            Assert.Equal(c.Id, GetLayerIDByItemIndex(5));
            Assert.Equal(40, GetOpacityByItemIndex(3));
            Assert.False(GetLayerVisibility(5));
            Assert.True(GetLayerVisibility(3));
            Assert.Equal("layerSectionStart", GetLayerType(6, (int)global::UILibrary.EvvezoPSWrapper.App.StringIDToTypeID("layerSection")));
            Assert.True(LayerExists("B"));
            Assert.False(LayerExists("Z"));
        }

        [Fact]
        public void LayerSectionsMarkGroupStartsAndEnds()
        {
            Build(background: false);
            Assert.Equal("layerSectionContent", GetLayerSectionByIndex(1));
            Assert.Equal("layerSectionEnd", GetLayerSectionByIndex(2));
            Assert.Equal("layerSectionStart", GetLayerSectionByIndex(7));
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => GetLayerSectionByIndex(8));
        }

        [Fact]
        public void LayerCounts()
        {
            Build(background: true);
            // The background is not counted; group end markers are.
            Assert.Equal(7, GetNumberOfLayers());
            Assert.Equal(7, GetDocumentLayerCount());
            Assert.Equal(1, GetLayerSetLayerCount());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ParentGroupScanSkipsNestedGroups(bool background)
        {
            Build(background);
            Assert.True(DocumentHasBackground() == background);
            Assert.Equal(h.Id, GetParentIDFromID(c.Id, false));
            Assert.Equal(g.Id, GetParentIDFromID(b.Id, false));
            Assert.Equal(g.Id, GetParentIDFromID(h.Id, true));
            Assert.Equal(-1, GetParentIDFromID(g.Id, true));
            Assert.Equal(-1, GetParentIDFromID(a.Id, false));
            Assert.Equal(h.Id, GetActiveLayerParentID(c.ItemIndex, false));
            Assert.Equal(g.Id, GetActiveLayerParentID(h.ItemIndex, true));
            Assert.Equal(-1, GetActiveLayerParentID(a.ItemIndex, false));
        }

        [Fact]
        public void ParentIndexScanTakesLayerIndexes()
        {
            Build(background: true);
            Assert.Equal(6, GetParentIndexByIndex(5, false));
            Assert.Equal(7, GetParentIndexByIndex(3, false));
            Assert.Equal(-1, GetParentIndexByIndex(7, true));
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void LayersIndexListsGroupStarts(bool background)
        {
            Build(background);
            document.AddLayer("Top");
            Assert.Equal(new[] { 6, 7 }, GetLayersIndex(true, false));
        }

        [Fact]
        public void LayersIndexReachesTheTopItem()
        {
            Build(background: true);
            Assert.Equal(new[] { 6, 7 }, GetLayersIndex(true, false));
            document.AddLayer("Top");
            Assert.Equal(new[] { 0, 1, 3, 5, 6, 7, 8 }, GetLayersIndex(true, true));
        }
    }
}
