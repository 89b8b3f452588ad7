// Stand-in for the linker engine.
using System.Linq;
using Mono.Cecil;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Loads an input assembly and roots all, or the public and family, types and members.
    /// </summary>
    public class ResolveFromAssemblyStep : BaseStep
    {
        public enum RootVisibility
        {
            Any,
            PublicAndFamily
        }

        readonly string _file;
        readonly RootVisibility _visibility;

        public ResolveFromAssemblyStep(string file, RootVisibility visibility)
        {
            _file = file;
            _visibility = visibility;
        }

        protected override void Process()
        {
            // Every type of the module is rooted whatever the module kind; the linker's step roots
            // only the entry point of an executable.
            foreach (var type in Context.Resolver.Load(_file).MainModule.Types)
                MarkType(type);
        }

        void MarkType(TypeDefinition type)
        {
            if (!Visible(type.IsPublic || type.IsNestedPublic || type.IsNestedFamily || type.IsNestedFamilyOrAssembly))
                return;
            Root(type);
            // Properties and events follow their accessors.
            foreach (var method in type.Methods.Where(m => Visible(m.IsPublic || m.IsFamily || m.IsFamilyOrAssembly)))
                Root(method);
            foreach (var field in type.Fields.Where(f => Visible(f.IsPublic || f.IsFamily || f.IsFamilyOrAssembly)))
                Root(field);
            foreach (var nested in type.NestedTypes)
                MarkType(nested);
        }

        bool Visible(bool publicOrFamily) => _visibility == RootVisibility.Any || publicOrFamily;

        void Root(object item)
        {
            if (Annotations.Mark(item))
                Context.Tracer.RecordDependency(item, null);
        }
    }
}
