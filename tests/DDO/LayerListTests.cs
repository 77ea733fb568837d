using System;
using System.IO;
using System.Runtime.Serialization;
using DDO;
using Photoshop;
using UILibrary;
using Xunit;

namespace Tests.DDO
{
    /// <summary>The layer list: a worker walks the active document's layers and lists them as
    /// rows. Its rows are WPF; what it reads from Photoshop and the project is checked here.</summary>
    public class LayerListTests : DDOTest
    {
        // The window is never shown (WPF has no runtime here): only its members that reach
        // Photoshop are called.
        readonly MainWindow window = (MainWindow)FormatterServices.GetUninitializedObject(typeof(MainWindow));

        object[] ReadRow(dynamic descriptor, dynamic reference)
        {
            var values = new object[] { descriptor, null, null, null, null, reference, null, null, null };
            typeof(MainWindow).GetMethod("GetLayerProperties", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null,
                new[] { typeof(object), typeof(double).MakeByRefType(), typeof(double).MakeByRefType(), typeof(bool).MakeByRefType(), typeof(string).MakeByRefType(),
                    typeof(object), typeof(double).MakeByRefType(), typeof(string).MakeByRefType(), typeof(int).MakeByRefType() }, null).Invoke(window, values);
            return values;
        }

        static (dynamic descriptor, dynamic reference) Describe(Photoshop.Layer layer)
        {
            dynamic reference = EvvezoPSWrapper.GetActionReference();
            reference.PutIndex((int)EvvezoPSWrapper.App.CharIDToTypeID("Lyr "), layer.ItemIndex - 1);
            return (EvvezoPSWrapper.App.ExecuteActionGet(reference), reference);
        }

        [Fact]
        public void RowValuesAreReadFromTheLayer()
        {
            Open("Rock [Albedo].psd");
            var rust = Application.Current.AddLayer("Rust [K1]");
            rust.Opacity = 50;
            rust.FillOpacity = 80;
            rust.Visible = false;
            rust.BlendMode = "multiply";
            rust.Effects.Add("patternFill");
            rust.PatternFillOpacity = 62.5;
            rust.PatternFillMode = "overlay";
            var (descriptor, reference) = Describe(rust);

            object[] row = ReadRow(descriptor, reference);

            // Opacity in 0–255, rounded half to even: 50% is 127.5, so 128; 80% is 204.
            Assert.Equal(new object[] { 128.0, 204.0, false, "multiply" }, new[] { row[1], row[2], row[3], row[4] });
            Assert.Equal(62.0, row[6]);
            Assert.Equal("overlay", row[7]);
            Assert.Equal(rust.Id, row[8]);
        }

        [Fact]
        public void LayerWithoutPatternOverlayGetsTheDefaultMaterialBlend()
        {
            Open("Rock [Albedo].psd");
            var (descriptor, reference) = Describe(Application.Current.AddLayer("Rust [K1]"));

            object[] row = ReadRow(descriptor, reference);

            Assert.Equal(50.0, row[6]);
            Assert.Equal("linearLight", row[7]);
        }

        [Fact]
        public void ListingKeepsACopyOfTheProjectForTheScripts()
        {
            MakeFile("Project.xml", "<Project Mesh=\"\" PreviewResolution=\"1.0\"><Materials /></Project>");
            Open("Rock [Albedo].psd");
            Application.Current.AddLayer("Rust [K1]");
            string copy = Path.Combine(CommonFunctions.GetRuntimePath("ui"), "CurrenProject.xml");
            File.Delete(copy);

            Type loaderType = typeof(MainWindow).GetNestedType("dd", System.Reflection.BindingFlags.NonPublic);
            object loader = Activator.CreateInstance(loaderType, true);
            loaderType.GetField("index").SetValue(loader, PhotoshopCustomFunctions.GetNumberOfLayers() + 2);
            loaderType.GetField("td").SetValue(loader, window);
            // The walk stops at its first row here, where it needs the (absent) list.
            loaderType.GetMethod("LoadAllLayersToList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(loader, new object[] { null, null });

            Assert.Equal(File.ReadAllText(Path.Combine(Folder, "Project.xml")), File.ReadAllText(copy));
        }
    }
}
