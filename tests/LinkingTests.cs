using System.IO;
using System.Linq;
using Mono.Linker.Steps;
using Xunit;

namespace AlreTro.Tests
{
    /// <summary>
    /// Linking: roots, marking, sweeping and writing by action.
    /// </summary>
    public class LinkingTests
    {
        [Theory]
        [InlineData("--include-assembly=", true)]
        [InlineData("--include-public-assembly=", false)]
        [InlineData("--include-unity-root-assembly=", true)]
        public void RootsAreAllOrOnlyPublicMembers(string option, bool all)
        {
            var outDir = Linker.NewDir();
            var (exit, _) = Linker.Run(option + Linker.Example, "-d", Linker.ExampleDir, "--out=" + outDir);
            var game = Linker.Type(Path.Combine(outDir, "Example.dll"), "Game");
            Assert.Equal(0, exit);
            Assert.Contains("Unreferenced", Linker.Members(game));
            Assert.Equal(all, Linker.Members(game).Contains("NotPublic"));
            Assert.Equal(all, Linker.Type(Path.Combine(outDir, "Example.dll"), "Square") != null);
        }

        [Fact]
        public void UnityRootStrategyPublicRootsOnlyPublicMembers()
        {
            var (_, _, outDir) = Linker.Link("--include-unity-root-assembly=" + Linker.Example, "--unity-root-strategy=public");
            Assert.Null(Linker.Type(Path.Combine(outDir, "Example.dll"), "Square"));
        }

        [Fact]
        public void MarkingKeepsWhatIsReachedAndSweepRemovesTheRest()
        {
            var (exit, _, outDir) = Linker.Link();
            var file = Path.Combine(outDir, "Example.dll");
            Assert.Equal(0, exit);
            Assert.Equal(new[] { "Sides", "Finalize", ".ctor" }, Linker.Members(Linker.Type(file, "Circle")));
            Assert.Equal(new[] { "Sides", ".ctor" }, Linker.Members(Linker.Type(file, "Shape")));
            Assert.Null(Linker.Type(file, "Square"));
            Assert.True(Linker.Type(file, "Circle").IsSealed);
            Assert.False(Linker.Type(file, "Shape").IsSealed);
            var value = Linker.Type(file, "Holder").Properties.Single();
            Assert.Null(value.SetMethod);
            Assert.NotNull(value.GetMethod);
        }

        [Fact]
        public void NoSweepKeepsEverything()
        {
            var (_, _, outDir) = Linker.Link("--no-sweep");
            Assert.NotNull(Linker.Type(Path.Combine(outDir, "Example.dll"), "Square"));
        }

        [Fact]
        public void AnUnresolvedReferenceFailsTheRunUnlessSkipped()
        {
            var input = Path.Combine(Linker.NewDir(), "Example.dll");
            File.Copy(Linker.Example, input);
            var outDir = Linker.NewDir();
            var (failed, output) = Linker.Run("--include-public-assembly=" + input, "--out=" + outDir);
            Assert.Equal(1, failed);
            Assert.Contains("Failed to resolve", output);
            Assert.Equal(0, Linker.Run("--include-public-assembly=" + input, "--out=" + outDir, "--skip-unresolved").Exit);
        }

        [Fact]
        public void ActionsChooseWhatIsWritten()
        {
            var (_, _, outDir) = Linker.Link("--user-action=copy", "--additional-action=skip,UnityEngine", "--core-action=link");
            Assert.Equal(File.ReadAllBytes(Linker.Example), File.ReadAllBytes(Path.Combine(outDir, "Example.dll")));
            Assert.False(File.Exists(Path.Combine(outDir, "UnityEngine.dll")));
            Assert.True(File.Exists(Path.Combine(outDir, "mscorlib.dll")));
        }

        [Fact]
        public void OutputsListPInvokesAndGetNewOrDeterministicModuleIds()
        {
            var list = Path.Combine(Linker.NewDir(), "pinvokes.txt");
            var mvid = Linker.Read(Linker.Example).Mvid;
            var mvids = new[] { new[] { "--output-pinvokes=" + list }, new[] { "--new-mvid" }, new[] { "--deterministic-mvid" }, new[] { "--deterministic-mvid" } }
                .Select(a => Linker.Read(Path.Combine(Linker.Link(a).Out, "Example.dll")).Mvid).ToArray();
            Assert.Contains("native Native System.Int32 Example.Game::Native()", File.ReadAllText(list));
            Assert.Equal(mvid, mvids[0]);
            Assert.NotEqual(mvid, mvids[1]);
            Assert.NotEqual(mvid, mvids[2]);
            Assert.Equal(mvids[2], mvids[3]);
        }

        [Fact]
        public void IncludeDirectoryAndCustomStepAddToTheLink()
        {
            var directory = Linker.NewDir();
            File.Copy(typeof(IStep).Assembly.Location, Path.Combine(directory, "Stubs.dll"));
            var (exit, output, outDir) = Linker.Link("--include-directory=" + directory, "--custom-step=AlreTro.Tests.ReportingStep," + typeof(ReportingStep).Assembly.Location);
            Assert.Equal(0, exit);
            Assert.True(File.Exists(Path.Combine(outDir, "Stubs.dll")));
            Assert.Contains("custom step saw Example", output);
        }
    }

    /// <summary>
    /// A custom step that --custom-step loads from this assembly.
    /// </summary>
    public class ReportingStep : BaseStep
    {
        protected override void Process() => System.Console.WriteLine("custom step saw " + Context.GetAssembly("Example").Name.Name);
    }
}
