using Mono.Cecil;

namespace AlreTro
{
    /// <summary>
    /// Checks on engine assemblies.
    /// </summary>
    public static class AssemblyUtils
    {
        public static bool IsUnityEngineModuleAttributeType(TypeReference type) => type.Namespace == "UnityEngine" && type.Name == "UnityEngineModuleAssembly";
    }
}
