// Stand-in for the linker engine.
using System.IO;
using Mono.Cecil;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Writes Link assemblies as swept and Copy ones unchanged; Skip ones not at all.
    /// </summary>
    public class OutputStep : BaseStep
    {
        protected override void ProcessAssembly(AssemblyDefinition assembly)
        {
            var target = Path.Combine(Context.OutputDirectory, Path.GetFileName(assembly.MainModule.FileName ?? assembly.MainModule.Name));
            var action = Annotations.GetAction(assembly);
            if (action != AssemblyAction.Skip)
                Directory.CreateDirectory(Context.OutputDirectory);
            if (action == AssemblyAction.Link)
                assembly.Write(target, new WriterParameters { DeterministicMvid = Context.DeterministicOutput });
            else if (action == AssemblyAction.Copy)
                File.Copy(assembly.MainModule.FileName, target, true);
        }
    }
}
