using System.IO;
using System.Linq;
using DDO;
using Photoshop;
using Xunit;
using DDOSettings = DDO.Properties.Settings;

namespace Tests.DDO
{
    /// <summary>A project is a folder of documents named "&lt;material&gt; [&lt;map&gt;].ps*", with
    /// "&lt;material&gt;_Mask" and "_IDs" documents beside them; DDO finds them from the active one.</summary>
    public class ProjectDocumentTests : DDOTest
    {
        [Fact]
        public void MapsAndMaterialOfTheActiveDocument()
        {
            MakeFile("Rock [Albedo].psd");
            MakeFile("Rock_Mask.psd");
            MakeFile("Rocky [Gloss].psd");
            Open("Rock [Normal].psb");

            Assert.Equal(new[] { "Albedo", "Normal" }, DDOStyles.GetMapTypesFromActiveDocument().OrderBy(type => type));
            Assert.Equal("Normal", DDOStyles.GetMapTypeFromActiveDocument());
            Assert.Equal("Rock", DDOStyles.GetMaterialFromActiveDocument());

            Open("Rock_Mask.psd");
            Assert.Equal("Rock", DDOStyles.GetMaterialFromActiveDocument());
            Assert.Null(DDOStyles.GetMapTypesFromActiveDocument());
            Assert.Equal("", DDOStyles.GetMapTypeFromActiveDocument());
        }

        [Fact]
        public void MaskDocumentIsOpenedBesideItsMap()
        {
            string mask = MakeFile("Rock_Mask.psd");
            Open("Rock [Albedo].psd");
            Assert.True(DDOStyles.SelectMaskDocument());
            Assert.Equal(mask, Application.Current.FullName);

            Open("Stone [Albedo].psd");
            Assert.False(DDOStyles.SelectMaskDocument());
            Assert.Equal("Stone [Albedo].psd", Application.Current.Name);
        }

        [Fact]
        public void ClosingTheProjectSavesItAndGivesTheScriptThatReopensIt()
        {
            MakeFile("Rock [Albedo].psd");
            Open("Rock [Normal].psd");
            string folder = Folder.Replace("\\", "/");

            string reopen = DDOStyles.CloseDDOProject(false, true, true, false);

            Assert.Contains("CloseSaveAllMaterials(true, true);", Application.Scripts.Last());
            Assert.Equal(" open(File('" + folder + "/Rock_Mask.psd')); open(File('" + folder + "/Rock_IDs.psd')); "
                + " open(File('" + folder + "/Rock [Albedo].psd')); "
                + " open(File('" + folder + "/Rock [Normal].psd')); ", reopen);
        }

        [Fact]
        public void AProjectNamedWithMAPReopensItsOwnMaps()
        {
            MakeFile("MAPLE [Albedo].psd");
            Open("MAPLE [Normal].psd");

            string reopen = DDOStyles.CloseDDOProject(false, true, true, false);

            Assert.Contains(" open(File('" + Folder.Replace("\\", "/") + "/MAPLE [Albedo].psd')); ", reopen);
        }

        [Fact]
        public void OnlyAMapDocumentClosesTheProject()
        {
            Open("Rock_Mask.psd");
            Assert.Equal("", DDOStyles.CloseDDOProject(false, true, true, false));
            Assert.Empty(Application.Scripts);
        }

        [Fact]
        public void ExportFolderIsMadeBesideTheProject()
        {
            Assert.Null(DDOStyles.SolvePath());

            Open("Rock [Albedo].psd");
            DDOSettings.Default.Path = "Maps";

            Assert.Equal(Path.Combine(Folder, "Maps").Replace("\\", "/"), DDOStyles.SolvePath());
            Assert.True(Directory.Exists(Path.Combine(Folder, "Maps")));
        }
    }
}
