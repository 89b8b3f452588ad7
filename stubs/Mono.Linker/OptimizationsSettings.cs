// Stand-in for the linker engine.
using System.Collections.Generic;

namespace Mono.Linker
{
    /// <summary>
    /// All optimizations are on unless disabled; a per-assembly setting wins over the global one.
    /// </summary>
    public class OptimizationsSettings
    {
        readonly Dictionary<string, CodeOptimizations> _settings = new Dictionary<string, CodeOptimizations>
        {
            [""] = CodeOptimizations.Sealer | CodeOptimizations.IPConstantPropagation | CodeOptimizations.UnreachableBodies
        };

        public void Enable(CodeOptimizations optimizations, string assemblyName) => _settings[assemblyName ?? ""] = Get(assemblyName) | optimizations;

        public void Disable(CodeOptimizations optimizations, string assemblyName) => _settings[assemblyName ?? ""] = Get(assemblyName) & ~optimizations;

        public bool IsEnabled(CodeOptimizations optimization, string assemblyName) => (Get(assemblyName) & optimization) != 0;

        CodeOptimizations Get(string assemblyName) => _settings.TryGetValue(assemblyName ?? "", out var value) ? value : _settings[""];
    }
}
