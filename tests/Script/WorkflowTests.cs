using System.IO;
using System.Linq;
using DDO;
using Photoshop;
using Tests.DDO;
using Xunit;
using SharedSettings = UILibrary.Properties.Settings;

namespace Tests.Script
{
    /// <summary>The export workflow shipped under the script root, as DDO runs it.</summary>
    public class WorkflowTests : DDOTest
    {
        [Fact]
        public void DefaultWorkflowRunsWithTheCommonFunctionsItIncludes()
        {
            SharedSettings.Default.SharedFolder = Path.Combine(Folder, "shared");
            Open("Rock [Albedo].psd");

            DDOStyles.Export(false, true);

            string script = Application.Scripts.Last();
            Assert.Contains("function Calibrate() {}", script);
            Assert.Contains("function Finish() {}", script);
            Assert.Contains("function RunCalibratedExport(", script);
            Assert.DoesNotContain("#include", script);
            Assert.Contains("RunCalibratedExport(false, ", script);
        }
    }
}
