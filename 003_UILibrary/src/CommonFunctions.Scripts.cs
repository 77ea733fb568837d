using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace UILibrary
{
    public static partial class CommonFunctions
    {
        private static readonly Regex includeLine = new Regex(@"^\s*(?:#include|//@include)\s+[""']?(?<file>[^""'\r\n;]+?)[""']?\s*;?\s*$", RegexOptions.Multiline);

        /// <summary>
        /// Runs an instruction in Photoshop behind the progress window, which shows message while
        /// it runs. include names the script the instruction needs ("#include GenerateEverything.jsx",
        /// "funcLib/BaseFunctions.jsx" or "" for none), found under the script root.
        /// addDocSuspendWrapper makes the run one history step named message; disableFlags keeps
        /// Photoshop's dialogs off while it runs. messageWidth is the window's width in characters.
        /// </summary>
        public static void RunInvisibleJSXInstruction(string include, string instruction, bool waitTillComplete, bool addDocSuspendWrapper = false,
            bool disableFlags = false, string message = "Working...", int messageWidth = 30)
        {
            string script = BuildScript(include, instruction, addDocSuspendWrapper, disableFlags, message);
            if (!waitTillComplete)
            {
                RunInBackground(script);
                return;
            }
            ShowProgress(0, message, messageWidth);
            try
            {
                RunScript(script);
            }
            finally
            {
                ShowProgress(100, message, messageWidth);
            }
        }

        /// <summary>
        /// Runs an instruction in Photoshop, its include resolved as in RunInvisibleJSXInstruction.
        /// Without waitTillComplete it returns at once and the script runs on its own thread.
        /// addDocSuspendWrapper makes the run one history step.
        /// </summary>
        public static void RunJSXInstruction(string include, string instruction, bool waitTillComplete = true, bool addDocSuspendWrapper = false)
        {
            string script = BuildScript(include, instruction, addDocSuspendWrapper, false, HistoryNameOf(instruction));
            if (waitTillComplete)
                RunScript(script);
            else
                RunInBackground(script);
        }

        /// <summary>
        /// Runs an instruction in Photoshop and reports no failure (it is logged). With
        /// waitUntilDone it first waits until Photoshop answers (for example while it starts, which
        /// an empty instruction does nothing but wait for) and returns when the script is done;
        /// otherwise it returns at once and the script runs on its own thread.
        /// </summary>
        public static void RunJSXInstructionPassive(string include, string instruction, bool waitUntilDone)
        {
            string script = BuildScript(include, instruction, false, false, null);
            if (!waitUntilDone)
            {
                RunInBackground(script);
                return;
            }
            WaitForPhotoshop();
            try
            {
                RunScript(script);
            }
            catch (Exception e)
            {
                Log("Script failed: " + e.Message);
            }
        }

        /// <summary>
        /// Runs call from the script file as one history step named historyName, and returns when
        /// it is done. showDebugger opens Photoshop's script debugger when the script fails.
        /// </summary>
        public static void DoJavaScript(string file, string call, string historyName, bool showDebugger = false)
        {
            RunScript(BuildScript(file, call, true, false, historyName), showDebugger);
        }

        /// <summary>
        /// The text of a script file with each "#include" (or "//@include") line replaced by the
        /// text of the file it names, relative to the including file, and so on through every
        /// level. Each file goes in once.
        /// </summary>
        public static string ReplaceIncludes(string jsxPath)
        {
            string fullPath = Path.GetFullPath(jsxPath);
            var included = new HashSet<string>(StringComparer.OrdinalIgnoreCase) { fullPath };
            return ResolveIncludes(File.ReadAllText(fullPath), Path.GetDirectoryName(fullPath), included);
        }

        /// <summary>
        /// What the last script that answers through return.dat wrote there (for example the
        /// colour the eyedropper picked), or "" when there is nothing. The file lives in the
        /// "test" runtime folder, where the scripts write it and callers watch it.
        /// </summary>
        public static string GetJSXReturn(string scriptRoot)
        {
            string file = Path.Combine(GetRuntimePath("test"), "return.dat");
            if (!File.Exists(file))
            {
                return "";
            }
            using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd().Trim();
            }
        }

        private const int PhotoshopStartTimeoutSeconds = 120;

        /// <summary>
        /// Waits, up to PhotoshopStartTimeoutSeconds, until Photoshop answers. A cached
        /// application of a Photoshop that went away is dropped on the way, so the wait ends with a
        /// connection to the new one.
        /// </summary>
        private static void WaitForPhotoshop()
        {
            DateTime giveUp = DateTime.Now.AddSeconds(PhotoshopStartTimeoutSeconds);
            while (EvvezoPSWrapper.GetCurrentApplicationObject() == null && DateTime.Now < giveUp)
            {
                Thread.Sleep(1000);
            }
        }

        private static string BuildScript(string include, string instruction, bool addDocSuspendWrapper, bool disableFlags, string historyName)
        {
            var script = new StringBuilder();
            if (!string.IsNullOrWhiteSpace(include))
            {
                string source = include.Trim();
                // A bare file name stands for its include line.
                if (!includeLine.IsMatch(source))
                {
                    source = "#include " + source;
                }
                var included = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                script.Append(ResolveIncludes(source, GetScriptRoot(), included)).Append('\n');
            }

            instruction = instruction ?? "";
            if (!addDocSuspendWrapper && !disableFlags)
            {
                return script.Append(instruction).ToString();
            }

            // The instruction is evaluated from a string so that it can run inside the wrappers
            // with its functions and variables still global.
            script.Append("var __instruction = ").Append(ToScriptString(instruction)).Append(";\n");
            string run = "eval(__instruction);";
            if (addDocSuspendWrapper)
            {
                run = "if (app.documents.length > 0) app.activeDocument.suspendHistory(" + ToScriptString(historyName ?? "Script")
                    + ", 'eval(__instruction)'); else eval(__instruction);";
            }
            if (disableFlags)
            {
                run = "var __displayDialogs = app.displayDialogs;\napp.displayDialogs = DialogModes.NO;\ntry {\n" + run
                    + "\n} finally {\napp.displayDialogs = __displayDialogs;\n}";
            }
            return script.Append(run).ToString();
        }

        private static string ResolveIncludes(string source, string folder, HashSet<string> included)
        {
            return includeLine.Replace(source, match =>
            {
                string path = Path.GetFullPath(Path.Combine(folder, match.Groups["file"].Value.Trim().Replace('\\', '/')));
                if (!included.Add(path))
                {
                    return "";
                }
                return ResolveIncludes(File.ReadAllText(path), Path.GetDirectoryName(path), included);
            });
        }

        /// <summary>
        /// A double-quoted JavaScript string literal holding text.
        /// </summary>
        private static string ToScriptString(string text)
        {
            var literal = new StringBuilder("\"");
            foreach (char c in text)
            {
                switch (c)
                {
                    case '\\': literal.Append("\\\\"); break;
                    case '"': literal.Append("\\\""); break;
                    case '\n': literal.Append("\\n"); break;
                    case '\r': literal.Append("\\r"); break;
                    case '\t': literal.Append("\\t"); break;
                    case '\u2028': literal.Append("\\u2028"); break;
                    case '\u2029': literal.Append("\\u2029"); break;
                    default: literal.Append(c); break;
                }
            }
            return literal.Append('"').ToString();
        }

        /// <summary>
        /// The function an instruction calls first ("SavePreset" for "SavePreset('a', false)"),
        /// used as its history step's name.
        /// </summary>
        private static string HistoryNameOf(string instruction)
        {
            Match call = Regex.Match(instruction ?? "", @"^\s*([A-Za-z_$][\w$]*)\s*\(");
            return call.Success ? call.Groups[1].Value : "Script";
        }

        private static void RunScript(string script, bool showDebugger = false)
        {
            // Execution mode 1 never shows the debugger, 2 shows it when the script fails.
            EvvezoPSWrapper.App.DoJavaScript(script, null, showDebugger ? 2 : 1);
        }

        /// <summary>
        /// Runs the script on a thread of its own; a failure there is logged.
        /// </summary>
        private static void RunInBackground(string script)
        {
            var thread = new Thread(() =>
            {
                try
                {
                    RunScript(script);
                }
                catch (Exception e)
                {
                    Log("Script failed: " + e.Message);
                }
            });
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }
    }
}
