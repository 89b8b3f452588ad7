// Stand-in for the linker engine.
using System;
using Mono.Cecil;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Gives the main module of each Link assembly a fresh module id.
    /// </summary>
    public class RegenerateGuidStep : BaseStep
    {
        protected override void ProcessAssembly(AssemblyDefinition assembly)
        {
            if (Annotations.GetAction(assembly) == AssemblyAction.Link)
                assembly.MainModule.Mvid = Guid.NewGuid();
        }
    }
}
