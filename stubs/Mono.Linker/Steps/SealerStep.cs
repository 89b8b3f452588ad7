// Stand-in for the linker engine.
using System.Linq;
using Mono.Cecil;
using Unity.Cecil.Awesome;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Seals each marked class of a Link assembly that no kept type derives from.
    /// </summary>
    public class SealerStep : BaseStep
    {
        protected override void ProcessAssembly(AssemblyDefinition assembly)
        {
            if (Annotations.GetAction(assembly) != AssemblyAction.Link || !Context.Optimizations.IsEnabled(CodeOptimizations.Sealer, assembly.Name.Name))
                return;
            foreach (var type in assembly.AllDefinedTypes().Where(t => Annotations.IsMarked(t) && t.IsClass && !t.IsAbstract && !t.IsInterface && t.Name != "<Module>"))
            {
                if (Annotations.GetDerived(type)?.Any(d => d.Module != null) != true)
                    type.IsSealed = true;
            }
        }
    }
}
