using System.Linq;
using NDO.AmbientOcclusion;
using NDO.Cavity;
using NDO.Diffuse;
using NDO.Height;
using Photoshop;
using Xunit;

namespace Tests.NDO
{
    /// <summary>The conversions from a normal: height, ambient occlusion, cavity and diffuse.</summary>
    public class ConversionTests : NDOTest
    {
        [Fact]
        public void NormalToHeightIsOneConversionStep()
        {
            OpenWithLayer("Normal");

            new HeightObject();

            Assert.Contains("suspendHistory(\"Generating Height...\"", Scripts);
            Assert.Contains("SetHeightFX(elementNameArray[i]", Scripts);
        }

        [Fact]
        public void OrganicHeightIsCalculatedWithTheGivenOptions()
        {
            OpenWithLayer("Normal");

            new HeightObject("Normal", true, true, false, "Slope");

            Assert.Contains("calculateHeight('Normal', true, true, false, 'Slope');", Scripts);
        }

        [Fact]
        public void PhotoNormalToHeightRuns()
        {
            OpenWithLayer("Photo normal");

            new HeightObject(false, true);

            Assert.Contains("Photo-normal to Height", Scripts);
        }

        [Fact]
        public void NormalToAOBuildsTheDefaultPresetsOcclusionGroup()
        {
            OpenWithLayer("Normal");

            var ambientOcclusion = new AmbientOcclusionObject(true);

            Assert.Equal("Occlusion layer", ambientOcclusion.Name);
            Assert.Equal(50, ambientOcclusion.Opacity);
            Assert.NotNull(ambientOcclusion.LayerSet);
        }

        [Fact]
        public void NormalToCavityCopiesTheNormalAndResetsItsChannels()
        {
            OpenWithLayer("Normal");

            new CavityObject();

            Assert.Contains("DuplicateToNewDocument('first', 'Cavity', true);", Scripts);
            Assert.Contains("setChannels(false, false, false, true);", Scripts);
        }

        [Fact]
        public void NormalToDiffuseCopiesTheNormalIntoADiffuseMap()
        {
            OpenWithLayer("Normal");

            new DiffuseObject();

            Assert.Contains("DuplicateToNewDocument('first', 'Diffuse map', true);", Scripts);
        }
    }
}
