using Photoshop;
using Xunit;
using static UILibrary.PhotoshopCustomFunctions;

namespace Tests.UILibrary
{
    public class MaskSelectionTests : PhotoshopTest
    {
        readonly Document document;
        readonly Layer a;

        public MaskSelectionTests()
        {
            document = Application.AddDocument("a.psd", 200, 100);
            a = document.AddLayer("A");
            a.Pixels = "paint";
        }

        [Fact]
        public void LayerMaskIsAddedSelectedAndDeleted()
        {
            Assert.False(SelectLayerMask());
            Assert.True(AddLayerMask());
            Assert.Equal("revealAll", a.Mask);
            Assert.False(AddLayerMask());
            Assert.True(SelectLayerMask());
            Assert.Equal("mask", document.TargetPart);
            Assert.True(DeleteLayerMask());
            Assert.Null(a.Mask);
            Assert.False(DeleteLayerMask());
            document.ActiveLayer = document.Items[0];
            Assert.False(AddInverseLayerMask());
        }

        [Fact]
        public void DeletingAHideAllMaskAppliesItOnlyWhenAsked()
        {
            Assert.True(AddInverseLayerMask());
            Assert.Equal("hideAll", a.Mask);
            Assert.True(DeleteLayerMask(false));
            Assert.Equal("paint", a.Pixels);
            Assert.True(AddInverseLayerMask());
            Assert.True(DeleteLayerMask(true));
            Assert.Null(a.Mask);
            Assert.Equal("", a.Pixels);
            Assert.False(DeleteLayerMask(true));
        }

        [Fact]
        public void VectorMaskIsSelectedAndDeleted()
        {
            document.AddLayer("Shape").HasVectorMask = true;
            Assert.True(SelectLayer("A", false));
            Assert.False(SelectVectorMask());
            Assert.False(SelectLayer("A", false, "vectorMask"));
            Assert.True(SelectLayer("Shape", false, "vectorMask"));
            Assert.Equal("Shape", document.ActiveLayer.Name);
            Assert.Equal("vectorMask", document.TargetPart);
            Assert.True(SelectVectorMask());
            Assert.True(DeleteVectorMask());
            Assert.False(document.ActiveLayer.HasVectorMask);
            Assert.False(DeleteVectorMask());
        }

        [Fact]
        public void SelectAllIsTheWholeDocument()
        {
            Assert.False(IsSelectAll());
            document.Selection.Area = new double[] { 0, 0, 200, 99 };
            Assert.False(IsSelectAll());
            document.Selection.SelectAll();
            Assert.True(IsSelectAll());
        }

        [Fact]
        public void TransparencyLoadsAsTheSelectionAndSavesAsAlpha()
        {
            a.Bounds = new double[] { 10, 20, 30, 40 };
            Assert.Throws<System.Runtime.InteropServices.COMException>(() => SaveSelectionAsAlpha());
            Assert.True(LoadTransparency());
            Assert.Equal(new double[] { 10, 20, 30, 40 }, document.Selection.Area);
            Channel alpha = (Channel)SaveSelectionAsAlpha();
            Assert.Equal("Alpha 1", alpha.Name);
            Assert.Equal(4, document.Channels.Count);
        }

        [Fact]
        public void CalculationsTakeTwoChannelsIntoTheSelection()
        {
            Application.AddDocument("b.psd");
            Assert.True(CalculationsToSelection("red", "merged", "a.psd", "gray", "targetEnum", "b.psd"));
            Assert.Equal("red of merged of a.psd with gray of targetEnum of b.psd", Application.Current.Selection.Source);
            Assert.False(CalculationsToSelection("red", "merged", "a.psd", "gray", "targetEnum", "z.psd"));
        }
    }
}
