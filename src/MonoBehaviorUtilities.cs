/*
 * Walks a type's base-class chain looking for a UnityEngine class by name. The first check looks
 * for UnityEngine.Object and the second for UnityEngine.AndroidJavaProxy. Neither reads its
 * context argument.
 */
using Mono.Cecil;

namespace AlreTro
{
    /// <summary>
    /// Recognises engine objects and Java proxies by their base classes.
    /// </summary>
    public static class MonoBehaviorUtilities
    {
        public static bool IsUnityObject(UnityLinkContext context, TypeDefinition type) => DerivesFrom(type, "Object");

        public static bool IsAndroidJavaProxyAndShouldBePreserved(UnityLinkContext context, TypeDefinition type) => DerivesFrom(type, "AndroidJavaProxy");

        static bool DerivesFrom(TypeDefinition type, string engineType)
        {
            // The walk starts at the base type, so the type itself never matches. It stops when
            // the chain ends or when Resolve returns null for a base it cannot find.
            for (var t = type.BaseType; t != null; t = t.Resolve()?.BaseType)
            {
                if (t.Namespace == "UnityEngine" && t.Name == engineType)
                    return true;
            }
            return false;
        }
    }
}
