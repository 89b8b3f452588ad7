// Stand-in for the linker engine.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Mono.Cecil;

namespace Mono.Linker
{
    /// <summary>
    /// Marked, processed and instantiated items, assembly actions and derived types.
    /// </summary>
    public class AnnotationStore
    {
        readonly HashSet<object> _marked = new HashSet<object>();
        readonly HashSet<object> _processed = new HashSet<object>();
        readonly HashSet<TypeDefinition> _instantiated = new HashSet<TypeDefinition>();
        readonly Dictionary<AssemblyDefinition, AssemblyAction> _actions = new Dictionary<AssemblyDefinition, AssemblyAction>();
        readonly Dictionary<TypeDefinition, List<TypeDefinition>> _derived = new Dictionary<TypeDefinition, List<TypeDefinition>>();

        public IEnumerable<object> Marked => _marked;

        public bool Mark(object item) => _marked.Add(item);

        public bool IsMarked(object item) => _marked.Contains(item);

        public bool SetProcessed(object item) => _processed.Add(item);

        public bool IsProcessed(object item) => _processed.Contains(item);

        public void MarkInstantiated(TypeDefinition type) => _instantiated.Add(type);

        public bool IsInstantiated(TypeDefinition type) => _instantiated.Contains(type);

        /// <summary>
        /// An assembly with no action set reads as Skip in this stub, whereas the linker's store
        /// throws.
        /// </summary>
        public AssemblyAction GetAction(AssemblyDefinition assembly) => _actions.TryGetValue(assembly, out var action) ? action : AssemblyAction.Skip;

        public void SetAction(AssemblyDefinition assembly, AssemblyAction action) => _actions[assembly] = action;

        public void AddDerived(TypeDefinition baseType, TypeDefinition derived)
        {
            if (!_derived.TryGetValue(baseType, out var list))
                _derived[baseType] = list = new List<TypeDefinition>();
            list.Add(derived);
        }

        public ReadOnlyCollection<TypeDefinition> GetDerived(TypeDefinition type) => _derived.TryGetValue(type, out var list) ? list.AsReadOnly() : null;
    }
}
