// Stand-in for the Cecil helper library.
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;

namespace Unity.Cecil.Awesome
{
    /// <summary>
    /// Type queries the marking rules use.
    /// </summary>
    public static class CecilExtensions
    {
        public static IEnumerable<TypeDefinition> AllDefinedTypes(this AssemblyDefinition assembly) => assembly.Modules.SelectMany(m => m.AllDefinedTypes());

        public static IEnumerable<TypeDefinition> AllDefinedTypes(this ModuleDefinition module) => module.Types.SelectMany(WithNested);

        static IEnumerable<TypeDefinition> WithNested(TypeDefinition type) => new[] { type }.Concat(type.NestedTypes.SelectMany(WithNested));

        public static bool FullNameEquals(this TypeDefinition type, string @namespace, string name) => type.Namespace == @namespace && type.Name == name;

        public static bool DerivesFrom(this TypeDefinition type, TypeDefinition baseType, bool checkInterfaces)
        {
            for (var t = type; t != null; t = t.BaseType?.Resolve())
            {
                if (t != type && t == baseType)
                    return true;
                if (checkInterfaces && t.Interfaces.Any(i => i.InterfaceType.Resolve() == baseType))
                    return true;
            }
            return false;
        }
    }
}
