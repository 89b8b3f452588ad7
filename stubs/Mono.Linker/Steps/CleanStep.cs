// Stand-in for the linker engine.
using System.Linq;
using Mono.Cecil;
using Unity.Cecil.Awesome;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Drops swept accessors, then properties left with none and events without add or remove.
    /// </summary>
    public class CleanStep : BaseStep
    {
        protected override void ProcessAssembly(AssemblyDefinition assembly)
        {
            foreach (var type in assembly.AllDefinedTypes())
            {
                foreach (var property in type.Properties.ToArray())
                {
                    if (property.GetMethod?.DeclaringType == null)
                        property.GetMethod = null;
                    if (property.SetMethod?.DeclaringType == null)
                        property.SetMethod = null;
                    if (property.GetMethod == null && property.SetMethod == null)
                        type.Properties.Remove(property);
                }
                foreach (var evt in type.Events.ToArray())
                {
                    if (evt.AddMethod?.DeclaringType == null || evt.RemoveMethod?.DeclaringType == null)
                        type.Events.Remove(evt);
                }
            }
        }
    }
}
