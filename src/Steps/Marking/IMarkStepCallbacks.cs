/*
 * Lists what an extension can reach through BaseMarkStepExtension: the shared link context and the
 * marking operations of the mark step. Reasons are typed as object, so callers may pass a member
 * or a dependency value.
 */
using Mono.Cecil;

namespace AlreTro.Steps.Marking
{
    /// <summary>
    /// What the mark step offers its extensions: the context and the marking operations.
    /// </summary>
    public interface IMarkStepCallbacks
    {
        UnityLinkContext Context { get; }

        /// <summary>
        /// Takes a reference and returns the definition that was marked.
        /// </summary>
        TypeDefinition MarkType(TypeReference type, object reason);

        void MarkTypeAndAllMembers(TypeDefinition type, object reason);

        /// <summary>
        /// As with types, a reference goes in and the marked definition comes out.
        /// </summary>
        MethodDefinition MarkMethod(MethodReference method, object reason);

        FieldDefinition MarkField(FieldReference field, object reason);

        void MarkProperty(PropertyDefinition property, object reason);

        void MarkEvent(EventDefinition evt, object reason);

        void MarkCustomAttribute(CustomAttribute attribute, object reason);

        void MarkInterfaceImplementation(InterfaceImplementation iface, TypeDefinition type);

        void MarkDefaultConstructor(TypeDefinition type, object reason);

        void MarkRequirementsForInstantiatedTypes(TypeDefinition type);
    }
}
