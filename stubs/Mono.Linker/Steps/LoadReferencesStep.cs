// Stand-in for the linker engine.
using Mono.Cecil;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Resolves the references of every loaded assembly, transitively.
    /// </summary>
    public class LoadReferencesStep : BaseStep
    {
        protected override void ProcessAssembly(AssemblyDefinition assembly)
        {
            foreach (var reference in assembly.MainModule.AssemblyReferences)
            {
                var loaded = Context.GetAssembly(reference.Name);
                if (loaded == null && (loaded = Context.Resolver.Resolve(reference)) != null)
                    ProcessAssembly(loaded);
            }
        }
    }
}
