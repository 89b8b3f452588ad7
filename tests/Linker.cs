/*
 * Starts the built program under dotnet, collects its console text and exit code, and reads
 * written assemblies back with Cecil so tests can check which types and members survived. Link
 * puts the example as public roots, -d and a new output directory ahead of the test's own
 * arguments, and Type and Members look into that directory.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Mono.Cecil;

namespace AlreTro.Tests
{
    /// <summary>
    /// Runs the program as the README's start command does, on the example input, and reads the
    /// output back.
    /// </summary>
    static class Linker
    {
        public static readonly string ExampleDir = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../Example/bin"));

        public static readonly string Example = Path.Combine(ExampleDir, "Example.dll");

        public static string NewDir() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "alretro-" + Guid.NewGuid().ToString("N"))).FullName;

        public static (int Exit, string Output) Run(params string[] args)
        {
            // Standard input is redirected and closed right after start, so a pause waiting for
            // Enter gets end of input instead of hanging the test.
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, RedirectStandardInput = true, WorkingDirectory = NewDir() };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "AlreTro.dll"));
            args.ToList().ForEach(start.ArgumentList.Add);
            using var process = Process.Start(start);
            process.StandardInput.Close();
            // Standard error is drained in the background while standard output is read, so
            // neither pipe can fill and stall the child. The text is stdout followed by stderr,
            // not interleaved.
            var error = process.StandardError.ReadToEndAsync();
            var output = process.StandardOutput.ReadToEnd() + error.Result;
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        /// <summary>
        /// Links the example, its public members the roots, into a new directory.
        /// </summary>
        public static (int Exit, string Output, string Out) Link(params string[] args)
        {
            var output = NewDir();
            var (exit, text) = Run(new[] { "--include-public-assembly=" + Example, "-d", ExampleDir, "--out=" + output }.Concat(args).ToArray());
            return (exit, text, output);
        }

        public static ModuleDefinition Read(string file) => ModuleDefinition.ReadModule(file);

        /// <summary>
        /// A name without a dot gets the Example namespace: Game becomes Example.Game, while
        /// System.Object is used as is. Cecil gives null for an absent type, which tests use to
        /// check removal.
        /// </summary>
        public static TypeDefinition Type(string outDir, string name, string assembly = "Example") =>
            Read(Path.Combine(outDir, assembly + ".dll")).GetType(name.Contains('.') ? name : "Example." + name);

        /// <summary>
        /// Methods come first, then fields, then properties, each in metadata order. Tests compare
        /// whole arrays, so this order is part of what they check.
        /// </summary>
        public static string[] Members(TypeDefinition type) =>
            type.Methods.Select(m => m.Name).Concat(type.Fields.Select(f => f.Name)).Concat(type.Properties.Select(p => p.Name)).ToArray();
    }
}
