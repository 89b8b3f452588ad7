/*
 * After the base output step, writes one line for each marked P/Invoke method in every assembly
 * not set to Skip. Each line holds the native module name, the entry point and the method's full
 * name, separated by spaces.
 */
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Linker;
using Mono.Linker.Steps;
using Unity.Cecil.Awesome;

namespace AlreTro.Steps
{
    /// <summary>
    /// Writes the assemblies, and the kept P/Invoke methods to --output-pinvokes.
    /// </summary>
    public class UnityOutputStep : OutputStep
    {
        protected override void EndProcess()
        {
            var file = ((UnityLinkContext)Context).PInvokesListFile;
            // A null path turns the list off.
            if (file == null)
                return;
            File.WriteAllLines(file, Context.GetAssemblies()
                .Where(a => Annotations.GetAction(a) != AssemblyAction.Skip)
                .SelectMany(a => a.AllDefinedTypes()).SelectMany(t => t.Methods).Where(m => m.IsPInvokeImpl && Annotations.IsMarked(m))
                .Select(m => $"{m.PInvokeInfo.Module.Name} {m.PInvokeInfo.EntryPoint} {m.FullName}"));
        }
    }
}
