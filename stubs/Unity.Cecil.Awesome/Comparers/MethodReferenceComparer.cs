// Stand-in for the Cecil helper library.
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;

namespace Unity.Cecil.Awesome.Comparers
{
    /// <summary>
    /// Compares methods by name, return type and parameter types.
    /// </summary>
    public class MethodReferenceComparer : IEqualityComparer<MethodReference>
    {
        public static bool AreSignaturesEqual(MethodReference a, MethodReference b) =>
            a.Name == b.Name && a.ReturnType.FullName == b.ReturnType.FullName &&
            a.Parameters.Select(p => p.ParameterType.FullName).SequenceEqual(b.Parameters.Select(p => p.ParameterType.FullName));

        public bool Equals(MethodReference a, MethodReference b) => TypeReferenceEqualityComparer.AreEqual(a.DeclaringType, b.DeclaringType) && AreSignaturesEqual(a, b);

        public int GetHashCode(MethodReference method) => method.FullName.GetHashCode();
    }
}
