using System.Linq;
using NDO;
using Photoshop;
using UILibrary;
using Xunit;
using NDOSettings = NDO.Properties.Settings;

namespace Tests.NDO
{
    /// <summary>CWindowFunctions' public calls, as the menu and the views make them.</summary>
    public class WindowFunctionsTests : NDOTest
    {
        [Fact]
        public void NewDocumentIsMadeAtTheGivenSizeWithScalerAndChannels()
        {
            CWindowFunctions.NewDocument(512, 256, "Rock's normal");

            Assert.Contains("documents.add(512, 256, 72, 'Rock\\'s normal', NewDocumentMode.RGB, DocumentFill.TRANSPARENT, 1.0, BitsPerChannelType.EIGHT", Scripts);
            Assert.Contains("CreateScaler();", Scripts);
            Assert.Contains("setChannels(false, false, false, false);", Scripts);
        }

        [Fact]
        public void NewDocumentFollowsTheBitDepthAndChannelSettings()
        {
            NDOSettings.Default.SixteenBit = true;
            NDOSettings.Default.FlipY = true;

            CWindowFunctions.NewDocument(64, 64, "n");

            Assert.Contains("BitsPerChannelType.SIXTEEN", Scripts);
            Assert.Contains("setChannels(false, true, false, false);", Scripts);
        }

        [Fact]
        public void NewEdgelessSculptLayerGrowsByTheSculptRadius()
        {
            OpenWithLayer();
            NDOSettings.Default.SculptRadius = 24;

            CWindowFunctions.NewSculptLayer(true);

            string script = Application.Scripts.First();
            Assert.Contains("activeDocument.suspendHistory(\"New Edgeless Sculpt Layer\"", script);
            Assert.Contains("var radius = 24;", script);
        }

        [Fact]
        public void NormalChannelsAreSetOnTheMixerFromTheFlipSettings()
        {
            OpenWithLayer();
            NDOSettings.Default.FlipX = true;
            NDOSettings.Default.ReverseRGB = true;

            CWindowFunctions.SetNormalChannels(false);

            Assert.Contains("setChannels(true, false, true, false);", Scripts);
            Assert.Contains("m_Ref1.putName( stringIDToTypeID( 'adjustmentLayer' ), ' ' );", Scripts);
        }

        [Fact]
        public void CopyToClipboardIsOneHistoryStepExceptOnCS2()
        {
            OpenWithLayer();
            CWindowFunctions.CopyToClipboard();
            Assert.StartsWith("activeDocument.suspendHistory(\"Copy to Clipboard\"", Application.Scripts.Last());

            Application.VersionNumber = "9.0";
            CWindowFunctions.CopyToClipboard();
            Assert.DoesNotContain("suspendHistory", Application.Scripts.Last());
            Assert.Contains("aDSel.copy(true);", Application.Scripts.Last());
        }

        [Fact]
        public void ToggleVisibilityHidesAndShowsTheActiveLayer()
        {
            var document = OpenWithLayer();

            CWindowFunctions.ToggleVisibility();
            Assert.False(document.ActiveLayer.Visible);
            CWindowFunctions.ToggleVisibility();
            Assert.True(document.ActiveLayer.Visible);
        }

        [Fact]
        public void AbstractRootTypeFollowsTheSelectionThenThePaths()
        {
            var document = OpenWithLayer();
            Assert.Equal(ERootType.ART_SURFACE_GENERIC, CWindowFunctions.GetAbstractRootType(document));

            document.Selection.Area = new double[] { 0, 10, 100, 100 };
            Assert.Equal(ERootType.ART_MATTE, CWindowFunctions.GetAbstractRootType(document));
        }

        [Fact]
        public void DefaultContourFileIsTheShippedOne()
        {
            global::NDO.Normal.CNormalCommon.SetDefaultContourFile();

            Assert.EndsWith("standard.shc", Application.ContourFile);
            Assert.True(System.IO.File.Exists(Application.ContourFile));
        }

        [Fact]
        public void HideAllViewsClearsEveryViewFlag()
        {
            NDOSettings.Default.NormalViewVisibility = true;
            NDOSettings.Default.DisplacementViewVisibility = true;

            CWindowFunctions.HideAllViews();

            Assert.False(NDOSettings.Default.NormalViewVisibility);
            Assert.False(NDOSettings.Default.DisplacementViewVisibility);
        }
    }
}
