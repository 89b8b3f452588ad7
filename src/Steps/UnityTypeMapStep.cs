using AlreTro.StrippingControls;
using Mono.Cecil;
using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// Records the derived types, and each interface's implementors for the stripping controls.
    /// </summary>
    public class UnityTypeMapStep : TypeMapStep
    {
        protected override void MapInterface(TypeDefinition type, InterfaceImplementation iface, TypeDefinition resolvedInterface) =>
            ((UnityAnnotations)Annotations).AddImplementor(resolvedInterface, new InterfaceImplementorInformation(type, iface));
    }
}
