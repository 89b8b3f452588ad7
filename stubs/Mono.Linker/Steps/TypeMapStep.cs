// Stand-in for the linker engine.
using Mono.Cecil;
using Unity.Cecil.Awesome;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Records each type as derived from its base classes and maps its interfaces.
    /// </summary>
    public class TypeMapStep : BaseStep
    {
        protected override void ProcessAssembly(AssemblyDefinition assembly)
        {
            foreach (var type in assembly.AllDefinedTypes())
            {
                for (var baseType = type.BaseType?.Resolve(); baseType != null; baseType = baseType.BaseType?.Resolve())
                    Annotations.AddDerived(baseType, type);
                foreach (var iface in type.Interfaces)
                {
                    var resolved = iface.InterfaceType.Resolve();
                    if (resolved != null)
                        MapInterface(type, iface, resolved);
                }
            }
        }

        protected virtual void MapInterface(TypeDefinition type, InterfaceImplementation iface, TypeDefinition resolvedInterface)
        {
        }
    }
}
