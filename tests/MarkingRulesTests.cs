/*
 * Links the example, sometimes after editing its assemblies with Cecil, and checks what each
 * stripping attribute and engine rule keeps or drops. These cover required interfaces, members,
 * derived types, implementors and attribute uses, serialized fields, Java proxies, forced and
 * generated stubs, and the small profile's extra keeps.
 */
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Xunit;

namespace AlreTro.Tests
{
    /// <summary>
    /// The marking extensions, each through a link of the example.
    /// </summary>
    public class MarkingRulesTests
    {
        /// <summary>
        /// Joins the short attribute type names with commas in metadata order, so a single kept
        /// attribute reads as just TagAttribute.
        /// </summary>
        static string Names(ICustomAttributeProvider provider) => string.Join(",", provider.CustomAttributes.Select(a => a.AttributeType.Name));

        [Fact]
        public void StrippingControlsKeepWhatTheyRequireAndAreDropped()
        {
            // With --used-attrs-only, Controlled keeps the IGreeter interface it requires and only
            // the Hook member, losing even Greet and its constructor. Of its attributes only Tag
            // survives, because TagAttribute carries RequireAttributeUsages; Other and the control
            // attributes are dropped.
            var file = Linker.Link("--used-attrs-only").Out;
            var controlled = Linker.Type(file, "Controlled");
            Assert.Equal("IGreeter", controlled.Interfaces.Single().InterfaceType.Name);
            Assert.Equal(new[] { "Hook" }, Linker.Members(controlled));
            Assert.Equal("TagAttribute", Names(controlled));
            // Derived2 is never referenced but is kept through RequireDerived on Base2, and
            // PluginA keeps IPlugin through RequireImplementors.
            Assert.NotNull(Linker.Type(file, "Derived2"));
            Assert.Equal("IPlugin", Linker.Type(file, "PluginA").Interfaces.Single().InterfaceType.Name);
        }

        [Fact]
        public void ARequiredInterfaceTheTypeLacksStopsTheRun()
        {
            var module = Linker.Read(Linker.Example);
            // Copies Controlled's first attribute, the RequiredInterface naming IGreeter, onto
            // Circle, which does not implement IGreeter, and writes the edited module to a new
            // directory. The run must then end with exit 1 and this exception.
            module.GetType("Example.Circle").CustomAttributes.Add(module.GetType("Example.Controlled").CustomAttributes[0]);
            var input = Path.Combine(Linker.NewDir(), "Example.dll");
            module.Write(input);
            var (exit, output) = Linker.Run("--include-public-assembly=" + input, "-d", Linker.ExampleDir, "--out=" + Linker.NewDir());
            Assert.Equal(1, exit);
            Assert.Contains("InvalidStrippingControlAttributeException: Invalid stripping attribute `UnityEngine.Scripting.RequiredInterfaceAttribute` on `Example.Circle`", output);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void EngineRulesKeepWhatTheEngineUses(bool keepLinkTimeAttributes)
        {
            // --verbose fills the slot when link-time attributes are not kept. Player keeps both
            // callback methods, the explicit one under its qualified name, plus its constructor
            // and its public, SerializeField and SerializeReference fields, while the private
            // cache and the static count go.
            var file = Linker.Link(keepLinkTimeAttributes ? "--keep-link-time-attributes" : "--verbose").Out;
            Assert.Equal(new[] { "UnityEngine.ISerializationCallbackReceiver.OnBeforeSerialize", "OnAfterDeserialize", ".ctor", "health", "armor", "data" }, Linker.Members(Linker.Type(file, "Player")));
            // onEvent is never called, but Proxy derives from AndroidJavaProxy.
            Assert.Contains("onEvent", Linker.Members(Linker.Type(file, "Proxy")));
            var attributes = Names(Linker.Type(file, "Game").Module.Assembly);
            // The module-assembly attribute always stays; Preserve on the assembly stays only with
            // --keep-link-time-attributes.
            Assert.Contains("UnityEngineModuleAssembly", attributes);
            Assert.Equal(keepLinkTimeAttributes, attributes.Contains("PreserveAttribute"));
        }

        [Fact]
        public void AForcedStubGetsABodyThatThrows()
        {
            var descriptor = Path.Combine(Linker.NewDir(), "link.xml");
            // A descriptor that forces a stub for Square.Sides; the linked body must end in a
            // throw.
            File.WriteAllText(descriptor, "<linker><assembly fullname='Example'><type fullname='Example.Square'><method name='Sides' stub='force'/></type></assembly></linker>");
            var square = Linker.Type(Linker.Link("--include-link-xml=" + descriptor).Out, "Square");
            Assert.Equal(OpCodes.Throw, square.Methods.Single(m => m.Name == "Sides").Body.Instructions.Last().OpCode);
        }

        [Fact]
        public void UnresolvedMethodsKeepTheirImplementationsAndGetStubs()
        {
            // Writes a UnityEngine.dll whose ISerializationCallbackReceiver lacks
            // OnAfterDeserialize, and passes its directory with -d ahead of ExampleDir, so the
            // call in Game.Run no longer resolves.
            var directory = Linker.NewDir();
            var engine = Linker.Read(Path.Combine(Linker.ExampleDir, "UnityEngine.dll"));
            var receiver = engine.GetType("UnityEngine.ISerializationCallbackReceiver");
            receiver.Methods.Remove(receiver.Methods.Single(m => m.Name == "OnAfterDeserialize"));
            engine.Write(Path.Combine(directory, "UnityEngine.dll"));
            var outDir = Linker.NewDir();
            // With --skip-unresolved the run must succeed. Player must keep its implementation,
            // the interface in the written UnityEngine must list OnAfterDeserialize again, and the
            // linked mscorlib must keep a one-argument Exception constructor.
            var (exit, _) = Linker.Run("--include-public-assembly=" + Linker.Example, "-d", directory, "-d", Linker.ExampleDir, "--out=" + outDir, "--skip-unresolved", "--core-action=link");
            Assert.Equal(0, exit);
            Assert.Contains("OnAfterDeserialize", Linker.Members(Linker.Type(outDir, "Player")));
            Assert.Contains("OnAfterDeserialize", Linker.Members(Linker.Type(outDir, receiver.FullName, "UnityEngine")));
            Assert.Contains(Linker.Type(outDir, "System.Exception", "mscorlib").Methods, m => m.IsConstructor && m.Parameters.Count == 1);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheSmallProfileKeepsDebuggerTypesAndCompilerGeneratedAttributes(bool tiny)
        {
            // --verbose fills the slot when the profile is not tiny. Only with tiny does mscorlib
            // keep System.Nullable, and only then does Holder's first method keep
            // CompilerGeneratedAttribute as its one attribute, despite --used-attrs-only.
            var outDir = Linker.Link("--core-action=link", "--used-attrs-only", tiny ? "--dotnetprofile=tiny" : "--verbose", "--enable-debugger").Out;
            Assert.Equal(tiny, Linker.Type(outDir, "System.Nullable", "mscorlib") != null);
            Assert.Equal(tiny, Names(Linker.Type(outDir, "Holder").Methods[0]) == "CompilerGeneratedAttribute");
        }

        [Fact]
        public void TheSmallStandardModeKeepsNoFinalizer()
        {
            // In the small standard mode Circle's finalizer is removed, though a plain link keeps
            // it.
            Assert.DoesNotContain("Finalize", Linker.Members(Linker.Type(Linker.Link("--tiny-standard-gen-mode").Out, "Circle")));
        }
    }
}
