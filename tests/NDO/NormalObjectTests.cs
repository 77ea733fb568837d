using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using NDO;
using Photoshop;
using UILibrary;
using Xunit;
using NDOSettings = NDO.Properties.Settings;

namespace Tests.NDO
{
    /// <summary>The normal itself: creation, its look and the defaults kept in the settings.</summary>
    public class NormalObjectTests : NDOTest
    {
        [Fact]
        public void ANormalIsCreatedForTheActiveLayerOnlyWhenAutoCreateIsOn()
        {
            OpenWithLayer("Stones");

            Assert.Null(new NormalObject(ERootType.Normal).LayerSet);
            Assert.Empty(Application.Scripts);

            NDOSettings.Default.AutoCreateNormal = true;
            var normal = new NormalObject(ERootType.Normal);

            Assert.Contains("rootType=[Normal]; gUID=[" + (string)normal.GUID + "]; editMode=[Normal]; ", Scripts);
        }

        [Fact]
        public void MadeDefaultsAreSavedAndReadBackByTheNextNormal()
        {
            OpenWithLayer("Stones");
            var normal = new NormalObject(false) { Size = 40, Shape = EShape.ChiseledShallow, Curve = "Half Round" };

            normal.OverwriteDefaultProperties();
            NDOSettings.Default.Save();
            NDOSettings.Default.DefaultSize = 99;
            NDOSettings.Default.Reload();

            var next = new NormalObject(false);
            Assert.Equal(40, next.Size);
            Assert.Equal(EShape.ChiseledShallow, next.Shape);
            Assert.Equal("Half Round", next.Curve);
        }
        [Fact]
        public void AStrokeBevelIsRenderedAsStrokeEmboss()
        {
            OpenWithLayer("Stones");
            var normal = new NormalObject(false) { Bevel = EBevel.StrokeOuter };

            // Render ends by reloading the panel, which is not there in the tests.
            Record.Exception(() => normal.Render());

            string stroke = ((int)EBevel.StrokeOuter).ToString();
            Assert.Contains("var isStrokeBevel = (" + stroke + " == " + (int)EBevel.StrokeInner + " || " + stroke + " == " + stroke + " || ", Scripts);
        }

        [Fact]
        public void ASingleNormalPresetReachesPhotoshopWithItsValues()
        {
            OpenWithLayer("Stones");
            string preset = System.IO.Path.GetTempFileName();
            new XElement("NormalLayer", new XElement("Name", "Pebbles"), new XElement("Shape", EShape.Smooth), new XElement("Bevel", EBevel.Inner),
                new XElement("Slant", ESlant.Up), new XElement("Curve", "Half Round"), new XElement("Blend", "psNormalBlend"), new XElement("Scale", 100),
                new XElement("Size", 23), new XElement("Depth", 150), new XElement("Contrast", 68), new XElement("Opacity", 100), new XElement("Softness", 2),
                new XElement("Falloff", 50), new XElement("PlaneFill", 100), new XElement("AntiAlias", 0), new XElement("ZFactor", 1)).Save(preset);
            NDOSettings.Default.Dilation = 3;

            new NormalObject(false).ApplyPreset(preset);
            System.IO.File.Delete(preset);

            Assert.Equal(3, NDOSettings.Default.Dilation);
            Assert.Contains("stringIDToTypeID('blur'), stringIDToTypeID('pixelsUnit'), 23)", Scripts);
            Assert.Contains("charIDToTypeID('srgR'), charIDToTypeID('#Prc'), 150)", Scripts);
            Assert.Contains("'Half Round'", Scripts);
        }

        [Theory]
        [InlineData("13.0.1", "true")]
        [InlineData("12.1", "false")]
        public void FromCS6OnTheRootLayerIsRenamedDirectly(string version, string direct)
        {
            OpenWithLayer("Stones");
            Application.VersionNumber = version;

            new NormalObject(false).ExitSculptMode();

            Assert.Matches(@"if\(" + direct + @"\)\s*\{\s*rootLayer\.name = ChangeRootProperty\(rootLayerName, 'editMode', 'Normal'\);", Scripts);
        }

        [Fact]
        public void RootPropertiesAreReadAndRewrittenInTheLayerName()
        {
            string name = "rootType=[Photograph]; gUID=[abc]; editMode=[Sculpt]; ";

            Assert.Equal("Photograph", global::NDO.Normal.CNormalRoot.GetRootProperty(name, "rootType"));
            Assert.Equal("rootType=[Photograph]; gUID=[abc]; editMode=[Zip]; ", global::NDO.Normal.CNormalRoot.ChangeRootProperty(name, "editMode", "Zip"));
            Assert.ThrowsAny<System.ArgumentOutOfRangeException>(() => global::NDO.Normal.CNormalRoot.GetRootProperty("rootType=[Photograph", "rootType"));
        }

        [Fact]
        public void AFractionalGroupOpacityStaysOneScriptArgumentUnderACommaLocale()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                string script = global::NDO.Normal.CNormalGroup.GenerateJS(ERootType.Brush, EEditMode.Normal, 12.5, "normal", ShortGuid.NewGuid(), "N", false);
                Assert.Contains("GroupSelected('N', 12.5, 'normal')", script);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }
    }
}
