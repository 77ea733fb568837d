using System;
using System.Linq;
using Photoshop;
using Tests.UILibrary;
using NDOSettings = NDO.Properties.Settings;

namespace Tests.NDO
{
    /// <summary>Each test starts with Photoshop (the stand-in) as just started and NDO's settings
    /// at their defaults, and leaves them at their defaults.</summary>
    public abstract class NDOTest : PhotoshopTest, IDisposable
    {
        protected NDOTest()
        {
            NDOSettings.Default.Reset();
        }

        public void Dispose()
        {
            NDOSettings.Default.Reset();
        }

        /// <summary>The scripts Photoshop was given, joined.</summary>
        protected static string Scripts => string.Join("\n", Application.Scripts);

        /// <summary>An open document with one pixel layer, which is active.</summary>
        protected static Document OpenWithLayer(string layerName = "Paint")
        {
            var document = Application.AddDocument("Untitled-1", 512, 256);
            document.AddLayer(layerName);
            return document;
        }
    }
}
