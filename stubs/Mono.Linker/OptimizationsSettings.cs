// Stand-in for the linker engine.
using System.Collections.Generic;

namespace Mono.Linker
{
    /// <summary>
    /// All optimizations are on unless disabled; a per-assembly setting wins over the global one.
    /// </summary>
    public class OptimizationsSettings
    {
        CodeOptimizations _global = CodeOptimizations.Sealer | CodeOptimizations.IPConstantPropagation | CodeOptimizations.UnreachableBodies;
        readonly Dictionary<string, CodeOptimizations> _perAssembly = new Dictionary<string, CodeOptimizations>();

        public void Enable(CodeOptimizations optimizations, string assemblyName) => Set(optimizations, assemblyName, true);

        public void Disable(CodeOptimizations optimizations, string assemblyName) => Set(optimizations, assemblyName, false);

        public bool IsEnabled(CodeOptimizations optimization, string assemblyName) =>
            ((assemblyName != null && _perAssembly.TryGetValue(assemblyName, out var value) ? value : _global) & optimization) != 0;

        void Set(CodeOptimizations optimizations, string assemblyName, bool on)
        {
            var current = assemblyName == null || !_perAssembly.TryGetValue(assemblyName, out var value) ? _global : value;
            current = on ? current | optimizations : current & ~optimizations;
            if (assemblyName == null)
                _global = current;
            else
                _perAssembly[assemblyName] = current;
        }
    }
}
