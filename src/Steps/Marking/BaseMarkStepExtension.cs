/*
 * Base for marking rules plugged into the mark step. Every Should* hook returns false by default,
 * meaning the extension does not decide, and sets value to false. Every DoAdditional* and Handle*
 * hook does nothing by default. The protected Mark* helpers forward to the IMarkStepCallbacks
 * given to the constructor, so an extension marks items only through the mark step that owns it.
 */
using Mono.Cecil;

namespace AlreTro.Steps.Marking
{
    /// <summary>
    /// A marking rule: the first extension whose Should* hook returns true decides with its value.
    /// </summary>
    public class BaseMarkStepExtension
    {
        /// <summary>
        /// This is the only link to the mark step. Context and Annotations are read through it on
        /// each access.
        /// </summary>
        readonly IMarkStepCallbacks _callbacks;

        protected BaseMarkStepExtension(IMarkStepCallbacks callbacks)
        {
            _callbacks = callbacks;
        }

        protected UnityLinkContext Context => _callbacks.Context;

        protected UnityAnnotations Annotations => _callbacks.Context.Annotations;

        public virtual void Initialize()
        {
        }

        /// <summary>
        /// The expression assigns false to the out parameter and returns the result of that
        /// assignment, which is false, meaning no decision.
        /// </summary>
        public virtual bool ShouldMarkCustomAttribute(CustomAttribute ca, ICustomAttributeProvider provider, out bool value) => value = false;

        public virtual bool ShouldMarkTopLevelCustomAttribute(CustomAttribute attribute, ICustomAttributeProvider provider, MethodDefinition resolvedConstructor, out bool value) => value = false;

        public virtual bool ShouldMarkInterfaceImplementation(TypeDefinition type, InterfaceImplementation iface, TypeDefinition resolvedInterfaceType, out bool value) => value = false;

        public virtual bool ShouldParseMethodBody(MethodDefinition method, out bool value) => value = false;

        public virtual bool ShouldMarkSystemObjectFinalize(out bool value) => value = false;

        public virtual void DoAdditionalProcessing()
        {
        }

        public virtual void DoAdditionalTypeProcessing(TypeDefinition type)
        {
        }

        public virtual void DoAdditionalMethodProcessing(MethodDefinition method)
        {
        }

        public virtual void DoAdditionalFieldProcessing(FieldDefinition field)
        {
        }

        public virtual void DoAdditionalPropertyProcessing(PropertyDefinition property)
        {
        }

        public virtual void DoAdditionalEventProcessing(EventDefinition evt)
        {
        }

        public virtual void DoAdditionalMethodBodyProcessing(Mono.Cecil.Cil.MethodBody body)
        {
        }

        public virtual void HandleUnresolvedType(TypeReference reference)
        {
        }

        public virtual void HandleUnresolvedMethod(MethodReference reference)
        {
        }

        /// <summary>
        /// The info argument is not passed on here; only reason reaches the callbacks. The same
        /// holds for the type-and-members, method, custom-attribute and default-constructor
        /// helpers.
        /// </summary>
        protected void MarkType(TypeReference type, UnityDependencyInfo info, IMemberDefinition reason) => _callbacks.MarkType(type, reason);

        protected void MarkTypeAndAllMembers(TypeDefinition type, UnityDependencyInfo info, IMemberDefinition reason) => _callbacks.MarkTypeAndAllMembers(type, reason);

        protected void MarkMethod(MethodDefinition method, UnityDependencyInfo info, IMemberDefinition reason) => _callbacks.MarkMethod(method, reason);

        /// <summary>
        /// A null method is skipped quietly, so a lookup that found nothing can be passed in
        /// directly.
        /// </summary>
        protected void MarkMethodIfNotNull(MethodDefinition method, UnityDependencyInfo info, IMemberDefinition reason)
        {
            if (method != null)
                MarkMethod(method, info, reason);
        }

        /// <summary>
        /// For fields, properties and events, info is what reaches the callbacks as the reason
        /// object.
        /// </summary>
        protected void MarkField(FieldDefinition field, UnityDependencyInfo info) => _callbacks.MarkField(field, info);

        protected void MarkProperty(PropertyDefinition property, UnityDependencyInfo info) => _callbacks.MarkProperty(property, info);

        protected void MarkEvent(EventDefinition evt, UnityDependencyInfo info) => _callbacks.MarkEvent(evt, info);

        protected void MarkCustomAttribute(CustomAttribute attribute, UnityDependencyInfo info, IMemberDefinition reason) => _callbacks.MarkCustomAttribute(attribute, reason);

        protected void MarkInterfaceImplementation(InterfaceImplementation iface, TypeDefinition type) => _callbacks.MarkInterfaceImplementation(iface, type);

        protected void MarkDefaultConstructor(TypeDefinition type, UnityDependencyInfo info, IMemberDefinition reason) => _callbacks.MarkDefaultConstructor(type, reason);

        protected void MarkRequirementsForInstantiatedTypes(TypeDefinition type) => _callbacks.MarkRequirementsForInstantiatedTypes(type);
    }
}
