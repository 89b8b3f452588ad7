// Stand-in for the stub-assembly library.
using System.Linq;
using Mono.Cecil;
using Unity.Cecil.Awesome.Comparers;

namespace Unity.IL2CPP.Common.StubAssembly
{
    /// <summary>
    /// Finds the method of a type that implements a missing interface method.
    /// </summary>
    public static class MissingMethodStubber
    {
        public static bool IsInterfaceImplementation(MethodReference missing, MethodDefinition candidate) =>
            candidate.Overrides.Any(o => o.Name == missing.Name && TypeReferenceEqualityComparer.AreEqual(o.DeclaringType, missing.DeclaringType)) ||
            (candidate.IsVirtual && MethodReferenceComparer.AreSignaturesEqual(candidate, missing));
    }
}
