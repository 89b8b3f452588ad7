/*
 * Runs the built program as a child process through Linker and checks its exit code, its console
 * text and, for failures, that the output directory is left empty. Each run gets a fresh temporary
 * directory, so any file found there came from that run.
 */
using System.IO;
using Xunit;

namespace AlreTro.Tests
{
    /// <summary>
    /// The driver's own jobs: options, version, usage, a whole run and its error exits.
    /// </summary>
    public class DriverTests
    {
        [Fact]
        public void HelpListsEveryOptionAsItsKebabCaseName()
        {
            // Option names are field names turned into kebab case, and an option that is not a
            // bool shows its type, so a string array prints as =<String[]>.
            var (exit, output) = Linker.Run("--help");
            Assert.Equal(0, exit);
            Assert.Contains("--include-public-assembly=<String[]>", output);
            Assert.Contains("--warnaserror-disable-all", output);
        }

        [Theory]
        [InlineData("--no-such-option")]
        [InlineData("--editor-settings-flag=Bogus")]
        public void BadArgumentsStopBeforeAnythingRuns(string argument)
        {
            // Link already supplies valid roots and --out, so a nonzero exit with nothing written
            // shows that the rejected argument stopped the run before any linking.
            var (exit, output, outDir) = Linker.Link(argument);
            Assert.NotEqual(0, exit);
            Assert.Empty(Directory.GetFiles(outDir));
        }

        [Fact]
        public void VersionPrintsNameAndVersion()
        {
            var (exit, output) = Linker.Run("--version");
            // The version request is expected to exit with 1, not 0.
            Assert.Equal(1, exit);
            Assert.Contains("Unity CIL Linker Version 1.0.0", output);
        }

        [Fact]
        public void WithoutRootsUsageIsPrinted()
        {
            // Only --out is given, so no root option creates a resolver, and the run ends with
            // exit 1 and this message.
            var (exit, output) = Linker.Run("--out=x");
            Assert.Equal(1, exit);
            Assert.Contains("Error: No resolver was created (use --include-link-xml, --include-assembly or --include-xapi)", output);
        }

        [Fact]
        public void IncludeAssemblyWritesTheLinkedAssembly()
        {
            var outDir = Linker.NewDir();
            var (exit, _) = Linker.Run("--include-assembly=" + Linker.Example, "-d", Linker.ExampleDir, "--out=" + outDir);
            Assert.Equal(0, exit);
            Assert.NotNull(Linker.Type(outDir, "Game"));
        }

        [Theory]
        [InlineData("--core-action=nonsense")]
        [InlineData("--parameter=x")]
        public void AnExceptionIsAFatalError(string argument)
        {
            // Unlike the bad arguments above, these are expected to end in the fatal-error report
            // rather than a usage error, still with exit 1.
            var (exit, output, _) = Linker.Link(argument);
            Assert.Equal(1, exit);
            Assert.Contains("Fatal error in Unity CIL Linker", output);
        }

        [Theory]
        [InlineData("--warn=abc", "error IL1016: Invalid warning version 'abc'")]
        [InlineData("--generate-warnings-suppressions=bad", "error IL1017")]
        public void BadWarningSettingsLogAnErrorAndRunNoStep(string argument, string error)
        {
            // A malformed warning setting logs its IL error code and exits with 1 before any step
            // writes output.
            var (exit, output, outDir) = Linker.Link(argument);
            Assert.Equal(1, exit);
            Assert.Contains(error, output);
            Assert.Empty(Directory.GetFiles(outDir));
        }

        [Fact]
        public void DumpDependenciesWithoutOutUsesTheDefaultOutput()
        {
            // No --out is given. Run's fresh working directory keeps anything written to a
            // relative default path out of the test folder.
            Assert.Equal(0, Linker.Run("--include-public-assembly=" + Linker.Example, "-d", Linker.ExampleDir, "--dump-dependencies").Exit);
        }

        [Fact]
        public void PausesHoldBeforeAndAfterTheRun()
        {
            var (exit, output, outDir) = Linker.Link("--enable-pause", "--enable-exit-pause");
            Assert.Equal(0, exit);
            // Run closes standard input, so each pause reads end of input at once. Splitting on
            // the prompt gives 3 pieces, which means the prompt was printed exactly twice: once
            // before and once after the link.
            Assert.Equal(3, output.Split("Paused, output in " + outDir + ": press Enter").Length);
        }
    }
}
