using Photoshop;
using Xunit;
using static UILibrary.PhotoshopCustomFunctions;

namespace Tests.UILibrary
{
    public class LayerQueryTests : PhotoshopTest
    {
        [Fact]
        public void ActiveLayerName()
        {
            var document = Application.AddDocument("a.psd");
            document.AddLayer("Paint");
            Assert.Equal("Paint", GetActiveLayerName());
        }
    }
}
