using Mono.Cecil;

namespace AlreTro
{
    /// <summary>
    /// Attribute checks of the engine rules.
    /// </summary>
    public static class Utilities
    {
        public static bool IsLinkTimeAttribute(CustomAttribute attribute) => attribute.AttributeType.Namespace == "UnityEngine.Scripting";
    }
}
