using System.IO;
using System.Linq;
using System.Xml;
using DDO;
using UILibrary;
using Xunit;
using SharedSettings = UILibrary.Properties.Settings;

namespace Tests.DDO
{
    /// <summary>What the mask editor and the material windows read before they show.</summary>
    public class MaskAndLibraryTests : DDOTest
    {
        static XmlDocument LoadLayerMask(string layerName, double idInfluence) =>
            (XmlDocument)Call(typeof(TextureMaskCreator), "LoadLayerMask", null, layerName, idInfluence);

        [Fact]
        public void LayerMaskComesFromTheProjectOrTheDefaultPreset()
        {
            MakeFile("Project.xml", "<Project><Materials /><K1 MaterialID=\"Default\"><MaterialMask><IDInfluence>40</IDInfluence><PhysicalIDs><PhysicalID Opacity=\"100\" ColorID=\"FF0000\">Metal</PhysicalID></PhysicalIDs></MaterialMask></K1></Project>");
            Open("Rock [Albedo].psd");
            string runtimeCopy = Path.Combine(CommonFunctions.GetRuntimePath("ui"), "MaterialMask.xml");

            XmlDocument mask = LoadLayerMask("Rust [K1]", 100);
            Assert.Equal("40", mask.SelectSingleNode("MaterialMask/IDInfluence").InnerText);
            Assert.Equal("Metal", mask.SelectSingleNode("MaterialMask/PhysicalIDs/PhysicalID").InnerText);
            Assert.Equal(mask.OuterXml, LoadXml(runtimeCopy).OuterXml);

            mask = LoadLayerMask("Paint [K2]", 100);
            Assert.Equal("100", mask.SelectSingleNode("MaterialMask/IDInfluence").InnerText);
            Assert.Empty(mask.SelectNodes("MaterialMask/PhysicalIDs/*").Cast<XmlNode>());
            Assert.Equal(mask.OuterXml, LoadXml(runtimeCopy).OuterXml);
        }

        static XmlDocument LoadXml(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            return document;
        }

        [Fact]
        public void LibraryListsTheBundledMaterialsUnlessTheSharedFolderHasThem()
        {
            SharedSettings.Default.SharedFolder = Path.Combine(Folder, "shared");
            Assert.Equal("Default", MaterialBrowser.ReadLibrary().Single(material => material.MaterialID == "Default").PhysicalID);

            MakeFile("shared/presets/Materials/Default.xml", "<Material PhysicalID=\"Stone\" Variation=\"Rough\" Albedo=\"777777\" Specular=\"383838\" />");
            MakeFile("shared/presets/Materials/Brick.xml", "<Material PhysicalID=\"Stone\" Variation=\"\" Albedo=\"8A4B3A\" Specular=\"383838\" />");

            var library = MaterialBrowser.ReadLibrary();
            Assert.Equal(new[] { "Brick", "Default" }, library.Select(material => material.MaterialID));
            Assert.Equal("Rough", library[1].Variation);
            Assert.Null(library[0].Thumbnail);
        }
    }
}
