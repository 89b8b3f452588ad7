/*
 * Marks code that stripping-control attributes ask to keep. For types, it reads each
 * required-interface attribute to mark the named interface implementations, marks members that
 * carry the required-member attribute, and, for classes or interfaces with the derived or
 * implementors attribute, marks every derived type or implementor the annotations know of. For
 * events, fields, properties, methods and types, any attribute whose own class carries the
 * require-attribute-usages attribute is marked. ShouldMarkCustomAttribute answers for the five
 * control attributes themselves with value false, and returns false for all others.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Mono.Cecil;
using Unity.Cecil.Awesome;
using Unity.Cecil.Awesome.Comparers;
using AlreTro.StrippingControls;

namespace AlreTro.Steps.Marking
{
    public class StrippingControlsMarking : BaseMarkStepExtension
    {
        public StrippingControlsMarking(IMarkStepCallbacks callbacks) : base(callbacks)
        {
        }

        /// <summary>
        /// Returns true with value false for any of the five control attributes; every other
        /// attribute returns false, so this extension gives no answer for it.
        /// </summary>
        public override bool ShouldMarkCustomAttribute(CustomAttribute ca, ICustomAttributeProvider provider,
            out bool value)
        {
            if (ca.IsRequiredInterface() ||
                ca.IsRequireAttributeUsages() ||
                ca.IsRequiredMember() ||
                ca.IsRequireDerived() ||
                ca.IsRequireImplementors())
            {
                value = false;
                return true;
            }

            value = false;
            return false;
        }

        public override void DoAdditionalEventProcessing(EventDefinition evt)
        {
            // Only attributes whose class carries the require-attribute-usages attribute are
            // marked. Events, fields and properties pass null as the last argument, while methods
            // and types pass themselves.
            ProcessCustomAttributeProviderForRequireAttributeUsages(evt,
                attr => MarkCustomAttribute(attr, UnityDependencyInfo.Todo, null));
        }

        public override void DoAdditionalFieldProcessing(FieldDefinition field)
        {
            ProcessCustomAttributeProviderForRequireAttributeUsages(field,
                attr => MarkCustomAttribute(attr, UnityDependencyInfo.Todo, null));
        }

        public override void DoAdditionalPropertyProcessing(PropertyDefinition property)
        {
            ProcessCustomAttributeProviderForRequireAttributeUsages(property,
                attr => MarkCustomAttribute(attr, UnityDependencyInfo.Todo, null));
        }

        public override void DoAdditionalMethodProcessing(MethodDefinition method)
        {
            ProcessCustomAttributeProviderForRequireAttributeUsages(method,
                attr => MarkCustomAttribute(attr, UnityDependencyInfo.Todo, method));
        }

        public override void DoAdditionalTypeProcessing(TypeDefinition type)
        {
            // A type can carry several required-interface attributes. Each is handled on its own
            // and throws if it names no matching interface.
            foreach (var attr in type.CustomAttributes)
            {
                if (attr.IsRequiredInterface())
                    ProcessRequiredInterfaceAttribute(type, attr);
            }

            ProcessCustomAttributeProviderForRequireAttributeUsages(type,
                attr => MarkCustomAttribute(attr, UnityDependencyInfo.Todo, type));

            // Members are marked by their own attributes, whatever attributes the enclosing type
            // carries.
            ProcessTypeForRequiredMembers(type);
            // The derived rule applies only to classes and the implementors rule only to
            // interfaces; the same attributes on other kinds of type are ignored.
            if (type.IsClass && type.CustomAttributes.Any(AttributeHelpers.IsRequireDerived))
                ProcessTypeWithRequireDerivedAttribute(type);
            if (type.IsInterface && type.CustomAttributes.Any(AttributeHelpers.IsRequireImplementors))
                ProcessTypeWithRequireImplementorsAttribute(type);
        }

        private void ProcessTypeForRequiredMembers(TypeDefinition type)
        {
            foreach (var method in type.Methods)
            {
                if (IsRequiredMember(method))
                    MarkMethod(method, UnityDependencyInfo.Todo, method);
            }

            foreach (var property in type.Properties)
            {
                if (IsRequiredMember(property))
                {
                    MarkProperty(property, UnityDependencyInfo.Todo);
                    // Both accessors are marked along with the property. A property with only a
                    // getter or only a setter has the other accessor null.
                    MarkMethodIfNotNull(property.GetMethod, UnityDependencyInfo.Todo, property);
                    MarkMethodIfNotNull(property.SetMethod, UnityDependencyInfo.Todo, property);
                }
            }

            foreach (var field in type.Fields)
            {
                if (IsRequiredMember(field))
                    MarkField(field, UnityDependencyInfo.Todo);
            }

            foreach (var evt in type.Events)
            {
                if (IsRequiredMember(evt))
                    MarkEvent(evt, UnityDependencyInfo.Todo);
            }
        }

        private void ProcessTypeWithRequireDerivedAttribute(TypeDefinition type)
        {
            ReadOnlyCollection<TypeDefinition>? derived = Context.Annotations.GetDerived(type);

            // A null result is treated as having no derived types, so nothing is marked.
            if (derived == null)
                return;

            foreach (var derivedType in derived)
                MarkType(derivedType, UnityDependencyInfo.Todo, derivedType);
        }

        private void ProcessTypeWithRequireImplementorsAttribute(TypeDefinition type)
        {
            ReadOnlyCollection<InterfaceImplementorInformation>? implementors = Context.Annotations.GetImplementors(type);

            if (implementors == null)
                return;

            foreach (var implementor in implementors)
            {
                // The implementing type and its interface-implementation record are each marked.
                MarkType(implementor.Implementor, UnityDependencyInfo.Todo, implementor.Implementor);
                MarkInterfaceImplementation(implementor.InterfaceImplementation, implementor.Implementor);
            }
        }

        private void ProcessCustomAttributeProviderForRequireAttributeUsages(ICustomAttributeProvider provider,
            Action<CustomAttribute> markCustomAttribute)
        {
            foreach (var attr in provider.CustomAttributes)
            {
                // The test is on the attribute's class, not on this usage: an attribute of class X
                // is marked when X's definition carries the require-attribute-usages attribute.
                if (TypeHasAttributeWithRequireAttributeUsages(attr.AttributeType))
                    markCustomAttribute(attr);
            }
        }

        private bool IsRequiredMember(IMemberDefinition member)
        {
            return member.CustomAttributes.Any(AttributeHelpers.IsRequiredMember);
        }

        private bool TypeHasAttributeWithRequireAttributeUsages(TypeReference attributeType)
        {
            TypeDefinition resolvedType = attributeType.Resolve();
            // An attribute class that can't be resolved counts as not carrying the marker, so its
            // usages are not forced.
            if (resolvedType == null)
                return false;
            return resolvedType.CustomAttributes.Any(AttributeHelpers.IsRequireAttributeUsages);
        }

        private void ProcessRequiredInterfaceAttribute(TypeDefinition type, CustomAttribute attr)
        {
            // The interface type is the first constructor argument
            if (!(attr.ConstructorArguments[0].Value is TypeReference interfaceType))
                throw new InvalidStrippingControlAttributeException(
                    $"Invalid stripping attribute `{attr.AttributeType}` on `{type}`.  Could not determine interface type");

            // A first argument that is not a type reference has already thrown. Finding no
            // matching interface is also an error, not a silent skip.
            var interfaces = MatchingRequiredInterfaces(type, interfaceType).ToArray();
            if (interfaces.Length == 0)
                throw new InvalidStrippingControlAttributeException(
                    $"Invalid stripping attribute `{attr.AttributeType}` on `{type}`.  No interface of type `{interfaceType}`");

            foreach (var i in interfaces)
                MarkInterfaceImplementation(i, type);
        }

        private IEnumerable<InterfaceImplementation> MatchingRequiredInterfaces(TypeDefinition type,
            TypeReference interfaceType)
        {
            // In the general case we want a full match of the generic parameters
            if (interfaceType is GenericInstanceType genericInterface)
            {
                // For a generic instance such as IFoo<int>, only an exact match including type
                // arguments counts. The loop stops at the first hit, so at most one implementation
                // is returned.
                foreach (var iface in type.Interfaces)
                {
                    if (TypeReferenceEqualityComparer.AreEqual(iface.InterfaceType, genericInterface))
                    {
                        yield return iface;
                        break;
                    }
                }
            }
            else
            {
                // If there is no generic argument then we're just looking for matching types
                var resolvedInterfaceType = interfaceType.Resolve();
                // With no definition to compare against, an unresolvable interface type throws.
                if (resolvedInterfaceType == null)
                    throw new InvalidStrippingControlAttributeException(
                        $"Could not resolve required interface type : {interfaceType}");

                foreach (var iface in type.Interfaces)
                {
                    // Here interfaces are compared after resolution, so every constructed form of
                    // one definition matches: IFoo<int> and IFoo<string> both match a reference to
                    // IFoo`1.
                    if (iface.InterfaceType.Resolve() == resolvedInterfaceType)
                        yield return iface;
                }
            }
        }
    }
}
