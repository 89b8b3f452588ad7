// Stand-in for the Cecil helper library.
using System.Collections.Generic;
using Mono.Cecil;

namespace Unity.Cecil.Awesome.Comparers
{
    /// <summary>
    /// Two type references are equal when their full names, generic arguments included, are.
    /// </summary>
    public class TypeReferenceEqualityComparer : IEqualityComparer<TypeReference>
    {
        public static readonly TypeReferenceEqualityComparer Instance = new TypeReferenceEqualityComparer();

        public static bool AreEqual(TypeReference a, TypeReference b) => a == null || b == null ? a == b : a.FullName == b.FullName;

        public bool Equals(TypeReference a, TypeReference b) => AreEqual(a, b);

        public int GetHashCode(TypeReference type) => type.FullName.GetHashCode();
    }
}
