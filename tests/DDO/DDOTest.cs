using System;
using System.IO;
using System.Reflection;
using Photoshop;
using Tests.UILibrary;
using DDOSettings = DDO.Properties.Settings;
using SharedSettings = UILibrary.Properties.Settings;

namespace Tests.DDO
{
    /// <summary>Each test works in a project folder of its own, with Photoshop as just started;
    /// DDO's settings go back to their defaults afterwards, and the shared folder to what it was.</summary>
    public abstract class DDOTest : PhotoshopTest, IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "ddo-test-" + Guid.NewGuid().ToString("N"));
        readonly string sharedFolder = SharedSettings.Default.SharedFolder;

        protected DDOTest()
        {
            Directory.CreateDirectory(Folder);
        }

        public void Dispose()
        {
            DDOSettings.Default.Reset();
            SharedSettings.Default.SharedFolder = sharedFolder;
            Directory.Delete(Folder, true);
        }

        /// <summary>A file of the project folder (empty unless text is given); its full name.</summary>
        protected string MakeFile(string name, string text = "")
        {
            string path = Path.Combine(Folder, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Opens a file of the project folder in Photoshop, as the active document.</summary>
        protected Document Open(string name) => Application.AddDocument(name, path: MakeFile(name));

        /// <summary>Calls a member DDO keeps to itself, as its own code calls it.</summary>
        protected static object Call(Type type, string name, object target, params object[] arguments) =>
            type.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(target, arguments);
    }
}
