// Stand-in for the linker engine.
using System;
using System.Linq;
using Mono.Cecil;
using Mono.Collections.Generic;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Removes from Link assemblies what is not marked, unless in no-sweep mode.
    /// </summary>
    public class SweepStep : BaseStep
    {
        protected override void ProcessAssembly(AssemblyDefinition assembly)
        {
            // Only Link assemblies are swept here; the linker's SweepStep also removes assemblies
            // whose action is Delete and rewrites references to them in the assemblies it keeps.
            if (Context.NoSweepMode || Annotations.GetAction(assembly) != AssemblyAction.Link)
                return;
            SweepAttributes(assembly);
            SweepAttributes(assembly.MainModule);
            SweepTypes(assembly.MainModule.Types);
        }

        void SweepTypes(Collection<TypeDefinition> types)
        {
            Sweep(types, type =>
            {
                SweepAttributes(type);
                Sweep(type.Methods, method =>
                {
                    SweepAttributes(method);
                    SweepAttributes(method.MethodReturnType);
                    foreach (var parameter in method.Parameters)
                        SweepAttributes(parameter);
                });
                Sweep(type.Fields, SweepAttributes);
                Sweep(type.Properties, SweepAttributes);
                Sweep(type.Events, SweepAttributes);
                Sweep(type.Interfaces, null);
                SweepTypes(type.NestedTypes);
            });
        }

        void SweepAttributes(ICustomAttributeProvider provider) => Sweep(provider.CustomAttributes, null);

        void Sweep<T>(Collection<T> items, Action<T> kept)
        {
            foreach (var item in items.ToArray())
            {
                if (!Annotations.IsMarked(item) && !(item is TypeDefinition { Name: "<Module>" }))
                    items.Remove(item);
                else
                    kept?.Invoke(item);
            }
        }
    }
}
