using System.Runtime.InteropServices;
using Photoshop;
using Xunit;
using static UILibrary.PhotoshopCustomFunctions;

namespace Tests.UILibrary
{
    public class DocumentQueryTests : PhotoshopTest
    {
        [Fact]
        public void ActiveDocumentIDSizeAndFullName()
        {
            Application.AddDocument("saved.psd", path: "/maps/saved.psd");
            var active = Application.AddDocument("b.psd", 2048, 512, path: "/maps/b.psd");
            Assert.Equal(active.Id, GetActiveDocID());
            Assert.Equal(2048, GetActiveDocumentWidth());
            Assert.Equal(512, GetActiveDocumentHeight());
            Assert.Equal("/maps/b.psd", GetActiveDocumentFullName());
            Application.AddDocument("Untitled-1");
            Assert.Null(GetActiveDocumentFullName());
        }

        [Fact]
        public void DocumentFullNamesByIndex()
        {
            Application.AddDocument("a.psd", path: "/maps/a.psd");
            Application.AddDocument("Untitled-1");
            Application.AddDocument("c.psd", path: "/maps/c.psd");
            Assert.Equal("/maps/a.psd", GetDocumentFullNameByIndex(1));
            Assert.Equal("", GetDocumentFullNameByIndex(2));
            Assert.Null(GetDocumentFullNameByIndex(4));
            Assert.Equal(new object[] { "/maps/a.psd", "", "/maps/c.psd" }, GetDocumentNames().ToArray());
            Assert.Equal(Application.OpenDocuments[2].Id, GetDocIDFromName("c.psd"));
            Assert.Equal(-1, GetDocIDFromName("z.psd"));
        }

        [Fact]
        public void DocumentReferencesNameTheTargetAndTheIndexedDocument()
        {
            var first = Application.AddDocument("a.psd");
            var second = Application.AddDocument("b.psd");
            var app = global::UILibrary.EvvezoPSWrapper.App;
            int id = app.CharIDToTypeID("DocI");
            Assert.Equal(second.Id, (int)app.ExecuteActionGet((dynamic)GetDocumentReference()).GetInteger(id));
            Assert.Equal(first.Id, (int)app.ExecuteActionGet((dynamic)GetDocumentReferenceByIndex(1)).GetInteger(id));
        }

        [Fact]
        public void BackgroundLayerIsDetected()
        {
            Application.AddDocument("a.psd", background: true).AddLayer("A");
            Assert.True(DocumentHasBackground());
            Application.AddDocument("b.psd", background: false).AddLayer("A");
            Assert.False(DocumentHasBackground());
            // No layer at all: Photoshop refuses, and the answer is no background.
            Application.AddDocument("c.psd", background: false);
            Assert.False(DocumentHasBackground());
        }

        [Fact]
        public void QueriesWithoutADocumentAreRefused()
        {
            Assert.Throws<COMException>(() => GetActiveDocID());
            Assert.Throws<COMException>(() => GetActiveLayerName());
            Assert.Null(GetDocumentFullNameByIndex(1));
            Assert.Empty(GetDocumentNames());
        }

        [Fact]
        public void ScreenResolutionComesFromTheUnitsPreferences()
        {
            Application.ScreenResolution = 96;
            Assert.Equal(96, GetScreenResolution());
        }
    }
}
