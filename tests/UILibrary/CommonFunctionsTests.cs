using System.IO;
using System.Threading;
using Photoshop;
using Xunit;
using static UILibrary.CommonFunctions;
using Settings = UILibrary.Properties.Settings;

namespace Tests.UILibrary
{
    public class CommonFunctionsTests : PhotoshopTest
    {
        static string BaseFunctions => File.ReadAllText(Path.Combine(GetScriptRoot(), "funcLib", "BaseFunctions.jsx"));

        [Fact]
        public void ScriptRootIsTheScriptFolderBesideTheProgram()
        {
            Assert.Equal(Path.Combine(GetApplicationRoot(), "script"), GetScriptRoot());
            Assert.True(File.Exists(Path.Combine(GetScriptRoot(), "GenerateEverything.jsx")));
            Assert.Equal("C:/maps/a b/c.psd", FixPath(@"C:\maps\a b\c.psd"));
        }

        [Fact]
        public void InstructionRunsAfterItsIncludeInPhotoshop()
        {
            RunJSXInstruction("#include funcLib/BaseFunctions.jsx", "SavePreset('a', false);");
            string script = Assert.Single(Application.Scripts);
            Assert.StartsWith(BaseFunctions, script);
            Assert.EndsWith("SavePreset('a', false);", script);
            Assert.DoesNotContain("#include", script);
        }

        [Fact]
        public void IncludesAreResolvedThroughEveryLevelOnce()
        {
            RunJSXInstruction("GenerateEverything.jsx", "Go();");
            string script = Application.Scripts[0];
            Assert.Contains(BaseFunctions, script);
            Assert.Equal(script.IndexOf(BaseFunctions), script.LastIndexOf(BaseFunctions));
            Assert.Equal(script, ReplaceIncludes(Path.Combine(GetScriptRoot(), "GenerateEverything.jsx")) + "\nGo();");
        }

        [Fact]
        public void WrappedInstructionIsOneHistoryStepWithoutDialogs()
        {
            RunInvisibleJSXInstruction("", "Bake(\"AO\");", true, addDocSuspendWrapper: true, disableFlags: true, message: "Baking");
            string script = Application.Scripts[0];
            Assert.Contains("var __instruction = \"Bake(\\\"AO\\\");\";", script);
            Assert.Contains("suspendHistory(\"Baking\", 'eval(__instruction)')", script);
            Assert.Contains("app.displayDialogs = DialogModes.NO;", script);
            DoJavaScript("funcLib/BaseFunctions.jsx", "Tint(1);", "Tint");
            Assert.Contains("suspendHistory(\"Tint\"", Application.Scripts[1]);
            Assert.StartsWith(BaseFunctions, Application.Scripts[1]);
            // An instruction's history step is named after the function it calls.
            RunJSXInstruction("", "SavePreset('a');", true, true);
            Assert.Contains("suspendHistory(\"SavePreset\"", Application.Scripts[2]);
        }

        [Fact]
        public void PassiveInstructionWaitsUntilPhotoshopAnswers()
        {
            Application.Answering = false;
            var answer = new Thread(() => { Thread.Sleep(1500); Application.Answering = true; });
            answer.Start();
            RunJSXInstructionPassive("", "Ready();", true);
            Assert.Equal("Ready();", Assert.Single(Application.Scripts));
            answer.Join();
        }

        [Fact]
        public void PreviewerGetsTheActiveDocumentWhenItRedraws()
        {
            var settings = Settings.Default;
            bool redraw = settings.RedrawOnTweak, visible = settings.PreviewerIsVisible;
            try
            {
                Application.AddDocument("a.psd");
                settings.RedrawOnTweak = true;
                settings.PreviewerIsVisible = false;
                UpdatePreviewerFromActiveDocument("AO", true);
                Assert.Empty(Application.Scripts);
                settings.PreviewerIsVisible = true;
                UpdatePreviewerFromActiveDocument("AO", true, false);
                Assert.EndsWith("PropagateActiveToPreviewer(\"AO\", false);", Assert.Single(Application.Scripts));
            }
            finally
            {
                settings.RedrawOnTweak = redraw;
                settings.PreviewerIsVisible = visible;
            }
        }

        [Fact]
        public void PreviewerProjectIsThePreviewerFolderBesideTheDocument()
        {
            string folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            try
            {
                string project = Path.Combine(GetRuntimePath("script"), "currentProject.dat");
                Application.AddDocument("a.psd", path: Path.Combine(folder, "a.psd"));
                SolvePreviewerProjectPath();
                Assert.Equal("", File.ReadAllText(project));
                Directory.CreateDirectory(Path.Combine(folder, "previewer"));
                SolvePreviewerProjectPath();
                Assert.Equal(Path.Combine(folder, "previewer"), File.ReadAllText(project));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SharedFolderGetsThePresetFoldersAndShippedPresets()
        {
            string shared = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            string before = Settings.Default.SharedFolder;
            try
            {
                Settings.Default.SharedFolder = shared;
                SolveSharedFolder();
                Assert.Equal(shared, Settings.Default.SharedFolder);
                string kept = Path.Combine(shared, "presets", "Material Masks", "Default.xml");
                Directory.CreateDirectory(Path.GetDirectoryName(kept));
                File.WriteAllText(kept, "mine");
                CreateSharedFolderContents();
                Assert.True(Directory.Exists(Path.Combine(shared, "presets", "Smart Materials", "Custom")));
                Assert.True(File.Exists(Path.Combine(shared, "presets", "NormalPresets", "General", "Height to Normal.xml")));
                Assert.Equal("mine", File.ReadAllText(kept));
            }
            finally
            {
                Settings.Default.SharedFolder = before;
                Directory.Delete(shared, true);
            }
        }

        [Fact]
        public void ScriptReturnIsReadFromTheTestRuntimeFolder()
        {
            string file = Path.Combine(GetRuntimePath("test"), "return.dat");
            File.Delete(file);
            Assert.Equal("", GetJSXReturn(GetScriptRoot()));
            File.WriteAllText(file, "#FF8000\n");
            Assert.Equal("#FF8000", GetJSXReturn(GetScriptRoot()));
            File.Delete(file);
        }

        [Fact]
        public void FileIsLockedWhileAnotherHandleHoldsIt()
        {
            string file = Path.GetTempFileName();
            Assert.False(IsFileLocked(file));
            using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                Assert.True(IsFileLocked(file));
            File.Delete(file);
            Assert.False(IsFileLocked(file));
        }
    }
}
