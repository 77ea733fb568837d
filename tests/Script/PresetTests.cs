using System.IO;
using System.Linq;
using NDO;
using Photoshop;
using Tests.UILibrary;
using UILibrary;
using Xunit;

namespace Tests.Script
{
    /// <summary>The normal presets shipped under the script root, listed as the preset window
    /// lists them and applied as it applies them.</summary>
    public class PresetTests : PhotoshopTest
    {
        [Fact]
        public void ListedPresetIsAppliedAsAGroupOfItsNormals()
        {
            string folder = EvvezoPSWrapper.GetScriptRoot() + "\\presets\\NormalPresets";
            string preset = Assert.Single(Directory.GetFiles(folder, "*.xml", SearchOption.AllDirectories));
            Assert.Equal("Height to Normal", Path.GetFileNameWithoutExtension(preset));
            Assert.True(File.Exists(preset.Replace(".xml", ".jpg")));
            Assert.True(File.Exists(folder + "\\customPreset.jpg"));

            Application.AddDocument("photo.psd");
            global::NDO.Properties.Settings.Default.Dilation = 3;
            new NormalObject(false).ApplyPreset(Path.GetFullPath(preset));
            // The dilation is the preset's largest size only while the preset is built.
            Assert.Equal(3, global::NDO.Properties.Settings.Default.Dilation);

            string script = Application.Scripts.Last();
            Assert.Contains("MakeGroup('Height to Normal', 0, 'normal')", script);
            Assert.Contains("GroupSelectedExtra('Height to Normal', 100, 'normal')", script);
            // Scale, contrast, shape, bevel, depth, size and slant, then the curve, as the file has them.
            string bevel = "'Normal',100,68," + (int)EShape.Smooth + "," + (int)EBevel.Inner + ",1000,16," + (int)ESlant.Up + ",'Linear',true,0,true,'Half Round',0,50,true,100,1";
            Assert.Contains("SetDirectionalBevel('Front', 4, newGUID, " + bevel + ")", script);
        }
    }
}
