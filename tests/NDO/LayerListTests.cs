using System.Linq;
using NDO;
using Photoshop;
using UILibrary;
using Xunit;

namespace Tests.NDO
{
    /// <summary>The layer list of a group (ObservableLayerSet) and the root types its rows get.</summary>
    public class LayerListTests : NDOTest
    {
        [Fact]
        public void TheListHoldsTheGroupsDirectChildrenWithTheirRootTypes()
        {
            var document = Application.AddDocument("Material", 256, 256);
            document.AddGroup("Material", () =>
            {
                document.AddLayer("Dirt");
                document.AddGroup("Occlusion layer", () =>
                {
                    document.AddLayer("ao0x");
                    document.AddLayer("ao1x");
                });
                document.AddLayer(" ");
            });

            var rows = new ObservableLayerSet();

            Assert.Equal(new[] { "Occlusion layer", "Dirt" }, rows.Select(row => row.Name));
            Assert.Equal(ERootType.AO, rows[0].RootType);
            Assert.Equal("img/icons/roottypes/RootType_AO.png", rows[0].RootTypeImagePath);
            Assert.Equal(2, rows[0].Length);
        }

        [Fact]
        public void TheActiveLayerIsReadThroughItsDescriptor()
        {
            var document = Application.AddDocument("Material", 256, 256);
            document.AddGroup("Stones", () =>
            {
                document.AddLayer("rootType=[Photograph]; gUID=[abc]; editMode=[Normal]; ");
                document.AddLayer("Front");
            });

            var normal = new global::NDO.Layer(true);

            Assert.Equal("Stones", normal.Name);
            Assert.True(normal.IsNormal);
            Assert.Equal(ERootType.Photograph, normal.RootType);

            document.AddGroup("HEIGHT");
            Assert.Equal("HEIGHT", new global::NDO.Layer(false).Name);
        }
    }
}
