using System.IO;
using System.Linq;
using DDO;
using Photoshop;
using UILibrary;
using Xunit;
using DDOSettings = DDO.Properties.Settings;
using SharedSettings = UILibrary.Properties.Settings;

namespace Tests.DDO
{
    /// <summary>Exporting the maps and masks through the workflow scripts, into the export folder.</summary>
    public class ExportTests : DDOTest
    {
        [Fact]
        public void MapsAreExportedWithTheWorkflowOfTheSettingsAndTheMeshCopiedOnce()
        {
            SharedSettings.Default.SharedFolder = Path.Combine(Folder, "shared");
            MakeFile("shared/presets/Workflow/Unity.jsx", "function Calibrate() {}\nfunction Finish() {}");
            string mesh = MakeFile("mesh/rock.fbx", "mesh");
            MakeFile("Project.xml", "<Project Mesh=\"" + mesh + "\" PreviewResolution=\"1.0\"><Materials /></Project>");
            Open("Rock [Albedo].psd");
            DDOSettings.Default.Calibration = "Unity";
            DDOSettings.Default.BitDepth = "16";
            DDOSettings.Default.Resolution = "50%";
            string exportFolder = Path.Combine(Folder, "Export");

            DDOStyles.Export(true, false);

            string script = Application.Scripts.Last();
            Assert.Contains("function Calibrate() {}", script);
            Assert.Contains("RunCalibratedExport(true, '16', 50, 'bicubic', '" + exportFolder.Replace("\\", "/") + "', '', 'Standard', 'tga', false, Calibrate, Finish)", script);
            Assert.Equal("mesh", File.ReadAllText(Path.Combine(exportFolder, "rock.fbx")));

            File.WriteAllText(Path.Combine(exportFolder, "rock.fbx"), "kept");
            DDOStyles.Export(false, true);
            Assert.Equal("kept", File.ReadAllText(Path.Combine(exportFolder, "rock.fbx")));
        }

        [Fact]
        public void NothingIsExportedOutsideCrossAppMode()
        {
            Open("Rock [Albedo].psd");
            DDOStyles.ExportIfCrossApp(false);
            DDOStyles.LQExportIfCrossApp(true);
            Assert.Empty(Application.Scripts);
        }

        [Fact]
        public void SharedWorkflowHidesTheBundledOne()
        {
            SharedSettings.Default.SharedFolder = Path.Combine(Folder, "shared");
            Open("Rock [Albedo].psd");

            DDOStyles.RunExportScript("functions.jsx", "Go()");
            Assert.Contains("function RunCalibratedExport(", Application.Scripts.Last());

            MakeFile("shared/presets/Workflow/functions.jsx", "// shared workflow");
            DDOStyles.RunExportScript("functions.jsx", "Go()");
            Assert.Contains("// shared workflow\\n\\nGo()", Application.Scripts.Last());
            Assert.DoesNotContain("function RunCalibratedExport(", Application.Scripts.Last());
        }

        [Fact]
        public void MaskDocumentExportsTheMaskOfThePaintedLayer()
        {
            Open("Rock_Mask.psd");
            DDOSettings.Default.ActiveLayer = "Rust [K1]";

            DDOStyles.ExportMask();

            Assert.Contains("ExportMask('8', 100, 'bicubic', '" + Path.Combine(Folder, "Export").Replace("\\", "/") + "', '', 'Mask', 'png', ['Rust [K1]'])", Application.Scripts.Last());
            Assert.Equal("Rock_Mask.psd", Application.Current.Name);
        }

        [Fact]
        public void OtherDocumentsExportNoMask()
        {
            Open("Notes.psd");
            DDOStyles.ExportMask();
            Assert.Empty(Application.Scripts);
        }

        [Fact]
        public void CrossAppFlagIsUpWhileThePreviewerIsWatched()
        {
            string flag = Path.Combine(CommonFunctions.GetRuntimePath("script"), "crossapp.dat");

            DDOStyles.InitializePreviewerDoneImpulseWatcher();
            Assert.Equal("1", File.ReadAllText(flag));

            DDOStyles.DisposePreviewerDoneImpulseWatcher();
            Assert.Equal("0", File.ReadAllText(flag));
            Assert.Null(DDOStyles.m_PreviewerDoneWatcher);
        }
    }
}
