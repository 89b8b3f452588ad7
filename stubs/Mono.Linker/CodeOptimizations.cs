// Stand-in for the linker engine.
using System;

namespace Mono.Linker
{
    /// <summary>
    /// Optimizations that steps check before they change code.
    /// </summary>
    [Flags]
    public enum CodeOptimizations
    {
        Sealer = 1,
        IPConstantPropagation = 2,
        UnreachableBodies = 4
    }
}
