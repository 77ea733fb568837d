using Photoshop;
using Xunit;
using static UILibrary.PhotoshopCustomFunctions;

namespace Tests.UILibrary
{
    public class PathBoundsTests : PhotoshopTest
    {
        readonly Document document;

        public PathBoundsTests() => document = Application.AddDocument("a.psd", 200, 100);

        void AddPath(string name, int kind) => document.PathItems.Add(new PathItem { Name = name, Kind = kind });

        [Fact]
        public void PathIndexesByKind()
        {
            AddPath("Outline", PathItem.NormalPath);
            AddPath("Rim", PathItem.NormalPath);
            AddPath("Work Path", PathItem.WorkPath);
            Assert.Equal(3, FirstPathIndexOf(PathItem.WorkPath));
            Assert.Equal(1, FirstPathIndexOf(PathItem.NormalPath, document));
            Assert.Equal(-1, FirstPathIndexOf(PathItem.ClippingPath));
            Assert.Equal(2, LastPathIndexOf(PathItem.NormalPath));
            Assert.Equal(3, LastPathIndexOf(PathItem.WorkPath));
        }

        [Fact]
        public void VectorMaskBecomesANamedPath()
        {
            document.AddLayer("Shape").HasVectorMask = true;
            PathItem path = ConvertVectorToPath("Cut");
            Assert.Equal("Cut", path.Name);
            Assert.Equal(PathItem.NormalPath, path.Kind);
        }

        [Fact]
        public void WorkPathIsDeleted()
        {
            Assert.False(DeleteWorkPath());
            AddPath("Outline", PathItem.NormalPath);
            AddPath("Work Path", PathItem.WorkPath);
            Assert.True(DeleteWorkPath());
            Assert.Equal("Outline", Assert.Single(document.PathItems.Items).Name);
        }

        [Fact]
        public void LayerBoundsAgainstTheDocument()
        {
            var layer = document.AddLayer("A");
            Assert.True(IsSizeOfDocument());
            Assert.Equal(new[] { false, false, false, false }, GetBoundsType());
            layer.Bounds = new double[] { -5, 0, 150, 120 };
            Assert.False(IsSizeOfDocument());
            Assert.Equal(new[] { true, false, false, true }, GetBoundsType());
        }

        [Theory]
        [InlineData(-1, 0, 200, 100, "exceeds")]
        [InlineData(-1, -1, 201, 101, "exceedsAll")]
        [InlineData(0, 10, 50, 60, "matches")]
        [InlineData(0, 0, 200, 100, "matchesAll")]
        [InlineData(10, 10, 50, 60, "within")]
        public void BoundsStringID(double left, double top, double right, double bottom, string expected)
        {
            Assert.Equal(expected, GetBoundsStringID(new[] { left, top, right, bottom }));
        }
    }
}
