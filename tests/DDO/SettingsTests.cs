using Xunit;
using DDOSettings = DDO.Properties.Settings;

namespace Tests.DDO
{
    public class SettingsTests : DDOTest
    {
        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            Assert.Equal("Export", DDOSettings.Default.Path);
            Assert.Equal("127.0.0.1", DDOSettings.Default.UnrealHost);

            DDOSettings.Default.Path = "Out";
            DDOSettings.Default.ColorPaintChannelDocument = 7;
            DDOSettings.Default.CopyMeshOnExport = false;
            DDOSettings.Default.Save();
            DDOSettings.Default.Path = "Unsaved";
            DDOSettings.Default.Reload();

            Assert.Equal("Out", DDOSettings.Default.Path);
            Assert.Equal(7, DDOSettings.Default.ColorPaintChannelDocument);
            Assert.False(DDOSettings.Default.CopyMeshOnExport);
        }
    }
}
