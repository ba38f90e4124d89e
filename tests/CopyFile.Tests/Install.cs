/*
 * Builds CopyFile once per test process, then gives each test its own temporary folder tree
 * holding a copy of the build output, a working folder and a roaming folder, and runs the program
 * under mono against them. A test creates an Install, arranges files under the AddIns or Shortcuts
 * paths, calls Run one or more times, and lets Dispose delete the tree. A failing build or a
 * nonzero exit surfaces as an InvalidOperationException carrying the process output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace CopyFile.Tests
{
    /// <summary>
    /// One run of the built CopyFile.exe under mono, as the README starts it: from a copy of the
    /// build output (Program), with a working folder standing in for drive C: (Drive) and a folder
    /// standing in for AppData\Roaming (Roaming).
    /// </summary>
    public sealed class Install : IDisposable
    {
        /// <summary>
        /// Shared by every instance, so the dotnet build runs at most once however many tests
        /// create an Install; Lazy's default mode also makes concurrent first uses wait for that
        /// single build.
        /// </summary>
        private static readonly Lazy<string> Output = new Lazy<string>(Build);

        /// <summary>
        /// A fresh GUID per instance keeps tests that run in parallel from sharing folders.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "CopyFile.Tests", Guid.NewGuid().ToString("N"));

        public string Program => Path.Combine(_root, "prog");

        public string Drive => Path.Combine(_root, "drive");

        public string Roaming => Path.Combine(_root, "roam");

        public Install()
        {
            Directory.CreateDirectory(Program);
            Directory.CreateDirectory(Drive);
            Directory.CreateDirectory(Roaming);
            // Only top-level files are copied, and each test gets its own copy, so the program's
            // edits to files in Program stay within that test.
            foreach (string file in Directory.GetFiles(Output.Value))
            {
                File.Copy(file, Path.Combine(Program, Path.GetFileName(file)));
            }
        }

        /// <summary>The add-in folder of one host version under the stand-in drive.</summary>
        public string AddIns(string version) => Path.Combine(Drive, "C:", "ProgramData", "Autodesk", "Revit", "Addins", version);

        /// <summary>The per-user shortcut file of one host version under the stand-in roaming folder.</summary>
        public string Shortcuts(string version) => Path.Combine(Roaming, "Autodesk", "Revit", "Autodesk Revit " + version, "KeyboardShortcuts.xml");

        public void Run()
        {
            var start = new ProcessStartInfo("mono") { WorkingDirectory = Drive, RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Program + "\\CopyFile.exe");
            // MONO_IOMAP lets mono resolve Windows-style paths such as the backslash one above;
            // under mono the per-user application data folder follows XDG_CONFIG_HOME, which
            // points here to Roaming.
            start.Environment["MONO_IOMAP"] = "all";
            start.Environment["MONO_PATH"] = Program;
            start.Environment["XDG_CONFIG_HOME"] = Roaming;
            Execute(start, "CopyFile.exe");
        }

        public void Dispose()
        {
            Directory.Delete(_root, true);
        }

        private static string Build()
        {
            string repo = AppContext.BaseDirectory;
            // Climbs from the test binaries until a folder holding src/CopyFile.csproj is found;
            // at the file-system root GetDirectoryName returns null and the search throws.
            while (!File.Exists(Path.Combine(repo, "src", "CopyFile.csproj")))
            {
                repo = Path.GetDirectoryName(repo) ?? throw new InvalidOperationException("src/CopyFile.csproj not found above the tests");
            }
            string output = Path.Combine(Path.GetTempPath(), "CopyFile.Tests", "build-" + Guid.NewGuid().ToString("N"));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (string argument in new[] { "build", Path.Combine(repo, "src", "CopyFile.csproj"), "-o", output, "-nologo" })
            {
                start.ArgumentList.Add(argument);
            }
            Execute(start, "Building CopyFile");
            return output;
        }

        private static void Execute(ProcessStartInfo start, string what)
        {
            using Process process = Process.Start(start)!;
            // Standard error is drained asynchronously while standard output is read, so a child
            // that fills one pipe cannot block waiting on the other.
            System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
            string log = process.StandardOutput.ReadToEnd() + error.Result;
            process.WaitForExit();
            if (process.ExitCode != 0)
            {
                throw new InvalidOperationException(what + " exited with " + process.ExitCode + ": " + log);
            }
        }
    }
}
