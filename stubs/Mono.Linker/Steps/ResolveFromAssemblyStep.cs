// Stand-in for the linker engine.
using Mono.Cecil;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Loads an input assembly and marks its types and members as roots: all of them, or only the
    /// public and family ones.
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
            foreach (var type in Context.Resolver.Load(_file).MainModule.Types)
                MarkType(type);
        }

        void MarkType(TypeDefinition type)
        {
            if (_visibility == RootVisibility.PublicAndFamily && !(type.IsPublic || type.IsNestedPublic || type.IsNestedFamily || type.IsNestedFamilyOrAssembly))
                return;
            Root(type);
            foreach (var method in type.Methods)
            {
                if (_visibility == RootVisibility.Any || method.IsPublic || method.IsFamily || method.IsFamilyOrAssembly)
                    Root(method);
            }
            foreach (var field in type.Fields)
            {
                if (_visibility == RootVisibility.Any || field.IsPublic || field.IsFamily || field.IsFamilyOrAssembly)
                    Root(field);
            }
            foreach (var property in type.Properties)
            {
                if (_visibility == RootVisibility.Any || Annotations.IsMarked(property.GetMethod ?? property.SetMethod))
                    Root(property);
            }
            foreach (var evt in type.Events)
            {
                if (_visibility == RootVisibility.Any || Annotations.IsMarked(evt.AddMethod))
                    Root(evt);
            }
            foreach (var nested in type.NestedTypes)
                MarkType(nested);
        }

        void Root(object item)
        {
            if (Annotations.Mark(item))
                Context.Tracer.RecordDependency(item, null);
        }
    }
}
