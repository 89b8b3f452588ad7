/*
 * Adds three stores to the engine's annotations: a stub action per method, the set of methods
 * whose bodies were not parsed, and a map from each interface to the implementors recorded for it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AlreTro.Steps.Marking;
using AlreTro.StrippingControls;
using Mono.Cecil;
using Mono.Linker;

namespace AlreTro
{
    /// <summary>
    /// The engine's annotations plus stub actions, stubbed methods and interface implementors.
    /// </summary>
    public class UnityAnnotations : AnnotationStore
    {
        readonly Dictionary<MethodDefinition, StubAction> _stubActions = new Dictionary<MethodDefinition, StubAction>();
        readonly Dictionary<TypeDefinition, List<InterfaceImplementorInformation>> _implementors = new Dictionary<TypeDefinition, List<InterfaceImplementorInformation>>();

        public HashSet<MethodDefinition> StubbedTokens { get; } = new HashSet<MethodDefinition>();

        /// <summary>
        /// A method never given an action reads as StubAction.None.
        /// </summary>
        public StubAction GetStubAction(MethodDefinition method) => _stubActions.TryGetValue(method, out var action) ? action : StubAction.None;

        /// <summary>
        /// Setting an action again replaces the earlier one.
        /// </summary>
        public void SetStubAction(MethodDefinition method, StubAction action) => _stubActions[method] = action;

        /// <summary>
        /// A type counts as serialized if it has the serializable flag or
        /// MonoBehaviorUtilities.IsUnityObject accepts it.
        /// </summary>
        public bool IsSerialized(TypeDefinition type) => type.IsSerializable || MonoBehaviorUtilities.IsUnityObject(null, type);

        public void AddImplementor(TypeDefinition iface, InterfaceImplementorInformation implementor)
        {
            // The list is created with the interface's first implementor. Adding the same pair
            // twice stores it twice.
            if (!_implementors.TryGetValue(iface, out var list))
                _implementors[iface] = list = new List<InterfaceImplementorInformation>();
            list.Add(implementor);
        }

        /// <summary>
        /// Returns null, not an empty collection, for an interface with nothing recorded. The
        /// returned view wraps the live list, so it shows later additions.
        /// </summary>
        public ReadOnlyCollection<InterfaceImplementorInformation> GetImplementors(TypeDefinition iface) =>
            _implementors.TryGetValue(iface, out var list) ? list.AsReadOnly() : null;
    }
}
