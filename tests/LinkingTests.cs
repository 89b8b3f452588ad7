/*
 * Links the example under different root strategies, sweep switches, per-assembly actions and
 * output options. It then opens the written assemblies with Cecil to see which types, members and
 * module ids came out.
 */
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
        /// <summary>
        /// The second argument is the strategy for the unity-root option; --verbose fills that slot
        /// where none applies. Only the include-public-assembly row and the public-strategy row
        /// drop the internal NotPublic and the never-created Square, while the public Unreferenced
        /// is kept in every row.
        /// </summary>
        [Theory]
        [InlineData("--include-assembly=", "--verbose", true)]
        [InlineData("--include-public-assembly=", "--verbose", false)]
        [InlineData("--include-unity-root-assembly=", "--verbose", true)]
        [InlineData("--include-unity-root-assembly=", "--unity-root-strategy=public", false)]
        public void RootsAreAllOrOnlyPublicMembers(string option, string strategy, bool all)
        {
            var outDir = Linker.NewDir();
            Assert.Equal(0, Linker.Run(option + Linker.Example, strategy, "-d", Linker.ExampleDir, "--out=" + outDir).Exit);
            var game = Linker.Members(Linker.Type(outDir, "Game"));
            Assert.Contains("Unreferenced", game);
            Assert.Equal(all, game.Contains("NotPublic"));
            Assert.Equal(all, Linker.Type(outDir, "Square") != null);
        }

        [Fact]
        public void MarkingKeepsWhatIsReachedAndSweepRemovesTheRest()
        {
            var (exit, _, outDir) = Linker.Link();
            Assert.Equal(0, exit);
            // Circle keeps Sides, which is reached through the lambda in Game.Run, along with its
            // finalizer and constructor, but not Name, which nothing calls. Shape keeps the
            // abstract Sides and the constructor that Circle's constructor chains to.
            Assert.Equal(new[] { "Sides", "Finalize", ".ctor" }, Linker.Members(Linker.Type(outDir, "Circle")));
            Assert.Equal(new[] { "Sides", ".ctor" }, Linker.Members(Linker.Type(outDir, "Shape")));
            Assert.Null(Linker.Type(outDir, "Square"));
            // Circle is expected to come out sealed since nothing kept derives from it, while
            // Shape, the base of Circle, stays unsealed.
            Assert.True(Linker.Type(outDir, "Circle").IsSealed);
            Assert.False(Linker.Type(outDir, "Shape").IsSealed);
            // Holder.Value is only read in Game.Run, so its setter is swept and the getter stays.
            var value = Linker.Type(outDir, "Holder").Properties.Single();
            Assert.Null(value.SetMethod);
            Assert.NotNull(value.GetMethod);
        }

        [Fact]
        public void NoSweepKeepsEverything()
        {
            // With sweeping off, the unreferenced Square is still written.
            Assert.NotNull(Linker.Type(Linker.Link("--no-sweep").Out, "Square"));
        }

        [Fact]
        public void AnUnresolvedReferenceFailsTheRunUnlessSkipped()
        {
            // The copy sits alone and no -d is passed, so references from Example cannot be found.
            // The run fails with exit 1 unless --skip-unresolved lets it finish.
            var input = Path.Combine(Linker.NewDir(), "Example.dll");
            File.Copy(Linker.Example, input);
            var (failed, output) = Linker.Run("--include-public-assembly=" + input, "--out=" + Linker.NewDir());
            Assert.Equal(1, failed);
            Assert.Contains("Failed to resolve", output);
            Assert.Equal(0, Linker.Run("--include-public-assembly=" + input, "--out=" + Linker.NewDir(), "--skip-unresolved").Exit);
        }

        [Fact]
        public void ActionsChooseWhatIsWritten()
        {
            // copy writes Example.dll byte for byte as read, skip for UnityEngine writes no file
            // for it, and link for the core library writes a linked mscorlib.
            var (exit, _, outDir) = Linker.Link("--user-action=copy", "--additional-action=skip,UnityEngine", "--core-action=link");
            Assert.Equal(0, exit);
            Assert.Equal(File.ReadAllBytes(Linker.Example), File.ReadAllBytes(Path.Combine(outDir, "Example.dll")));
            Assert.False(File.Exists(Path.Combine(outDir, "UnityEngine.dll")));
            Assert.NotNull(Linker.Type(outDir, "System.Object", "mscorlib"));
        }

        [Fact]
        public void OutputsListPInvokesAndGetNewOrDeterministicModuleIds()
        {
            var list = Path.Combine(Linker.NewDir(), "pinvokes.txt");
            // There are four links. The first only lists P/Invokes, so its module id equals the
            // input's; new-mvid gives a fresh id, and the two deterministic runs share one. So the
            // five ids, the input's included, hold 3 distinct values.
            var mvids = new[] { "--output-pinvokes=" + list, "--new-mvid", "--deterministic-mvid", "--deterministic-mvid" }
                .Select(a => Linker.Type(Linker.Link(a).Out, "Game").Module.Mvid).ToArray();
            // Each line names the library, the entry point and the method's full name.
            Assert.Contains("native Native System.Int32 Example.Game::Native()", File.ReadAllText(list));
            Assert.Equal(Linker.Read(Linker.Example).Mvid, mvids[0]);
            Assert.Equal(3, mvids.Append(Linker.Read(Linker.Example).Mvid).Distinct().Count());
        }

        [Fact]
        public void IncludeDirectoryAndCustomStepAddToTheLink()
        {
            var directory = Linker.NewDir();
            // The stubs assembly is copied into the directory given with --include-directory, and
            // the test expects it in the output.
            File.Copy(typeof(IStep).Assembly.Location, Path.Combine(directory, "Stubs.dll"));
            // --custom-step takes the type name and the assembly path after a comma. ReportingStep
            // prints what it sees, so its line in the output shows that it ran.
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
        /// <summary>
        /// Prints the name of the Example assembly taken from the link context; the test looks for
        /// this line in the output.
        /// </summary>
        protected override void Process() => System.Console.WriteLine("custom step saw " + Context.GetAssembly("Example").Name.Name);
    }
}
