/*
 * Extension predicates that match attribute types only by namespace and name, without resolving
 * them. Any assembly's type with the same full name therefore matches.
 */
using Mono.Cecil;

namespace AlreTro.StrippingControls
{
    /// <summary>
    /// Recognises the engine's stripping-control, preserve and serialization attributes by name.
    /// </summary>
    public static class AttributeHelpers
    {
        public static bool IsRequiredInterface(this CustomAttribute attribute) => IsScripting(attribute.AttributeType, "RequiredInterfaceAttribute");

        public static bool IsRequireAttributeUsages(this CustomAttribute attribute) => IsScripting(attribute.AttributeType, "RequireAttributeUsagesAttribute");

        public static bool IsRequiredMember(this CustomAttribute attribute) => IsScripting(attribute.AttributeType, "RequiredMemberAttribute");

        public static bool IsRequireDerived(this CustomAttribute attribute) => IsScripting(attribute.AttributeType, "RequireDerivedAttribute");

        public static bool IsRequireImplementors(this CustomAttribute attribute) => IsScripting(attribute.AttributeType, "RequireImplementorsAttribute");

        public static bool IsPreserveAttribute(this TypeReference type) => IsScripting(type, "PreserveAttribute");

        /// <summary>
        /// SerializeField and SerializeReference are looked for in UnityEngine itself, not in
        /// UnityEngine.Scripting like the others.
        /// </summary>
        public static bool IsSerializeField(this TypeReference type) => type.Namespace == "UnityEngine" && type.Name == "SerializeField";

        public static bool IsSerializeReference(this TypeReference type) => type.Namespace == "UnityEngine" && type.Name == "SerializeReference";

        /// <summary>
        /// Both parts must match exactly and case-sensitively. For example,
        /// UnityEngine.PreserveAttribute does not count as a preserve attribute.
        /// </summary>
        static bool IsScripting(TypeReference type, string name) => type.Namespace == "UnityEngine.Scripting" && type.Name == name;
    }
}
