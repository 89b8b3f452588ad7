// Stand-in for the linker engine.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Marks what the roots reach; the protected virtual members are where a derived step adds rules.
    /// </summary>
    public class MarkStep : BaseStep
    {
        readonly Queue<object> _queue = new Queue<object>();
        readonly HashSet<string> _unresolved = new HashSet<string>();

        protected override void Process()
        {
            Initialize();
            foreach (var assembly in Context.GetAssemblies().Where(a => Annotations.GetAction(a) == AssemblyAction.Copy).ToArray())
            {
                foreach (var type in assembly.MainModule.Types)
                    MarkTypeAndAllMembers(type, assembly);
            }
            foreach (var root in Annotations.Marked.ToArray())
                _queue.Enqueue(root);
            do
            {
                while (_queue.Count > 0)
                {
                    var item = _queue.Dequeue();
                    if (Annotations.SetProcessed(item))
                        ProcessItem(item);
                }
                MarkPending();
                if (_queue.Count == 0)
                    DoAdditionalProcessing();
            }
            while (_queue.Count > 0);
        }

        void ProcessItem(object item)
        {
            var member = (IMemberDefinition)item;
            MarkType(member.DeclaringType, member);
            MarkCustomAttributes(member);
            switch (item)
            {
                case TypeDefinition type:
                    MarkType(type.BaseType, type);
                    MarkGenericParameters(type);
                    if (type.IsValueType)
                    {
                        // A value type's layout needs its instance fields; an enum keeps its values.
                        Annotations.MarkInstantiated(type);
                        foreach (var field in type.Fields.Where(f => !f.IsStatic || type.IsEnum))
                            Mark(field, type);
                    }
                    MarkMethod(type.Methods.FirstOrDefault(m => m.IsConstructor && m.IsStatic), type);
                    if (type.FullName == "System.Object" && ShouldMarkSystemObjectFinalize())
                        MarkMethod(type.Methods.FirstOrDefault(m => m.Name == "Finalize"), type);
                    DoAdditionalTypeProcessing(type);
                    break;
                case MethodDefinition method:
                    ProcessMethod(method);
                    break;
                case FieldDefinition field:
                    MarkType(field.FieldType, field);
                    DoAdditionalFieldProcessing(field);
                    break;
                case PropertyDefinition property:
                    DoAdditionalPropertyProcessing(property);
                    break;
                case EventDefinition evt:
                    MarkType(evt.EventType, evt);
                    DoAdditionalEventProcessing(evt);
                    break;
            }
        }

        void ProcessMethod(MethodDefinition method)
        {
            MarkType(method.ReturnType, method);
            MarkCustomAttributes(method.MethodReturnType);
            MarkGenericParameters(method);
            foreach (var parameter in method.Parameters)
            {
                MarkType(parameter.ParameterType, method);
                MarkCustomAttributes(parameter);
            }
            foreach (var overridden in method.Overrides)
                MarkMethod(overridden, method);
            if (method.IsConstructor && !method.IsStatic)
                MarkRequirementsForInstantiatedTypes(method.DeclaringType);
            // An accessor keeps its property or event.
            foreach (var property in method.DeclaringType.Properties.Where(p => p.GetMethod == method || p.SetMethod == method))
                MarkProperty(property, method);
            foreach (var evt in method.DeclaringType.Events.Where(e => e.AddMethod == method || e.RemoveMethod == method || e.InvokeMethod == method))
                MarkEvent(evt, method);
            if (method.HasBody && ShouldParseMethodBody(method))
            {
                var body = method.Body;
                foreach (var variable in body.Variables)
                    MarkType(variable.VariableType, method);
                foreach (var handler in body.ExceptionHandlers)
                    MarkType(handler.CatchType, method);
                foreach (var operand in body.Instructions.Select(i => i.Operand))
                {
                    // Only the operand's own type, method or field is marked; the linker's
                    // MarkStep also follows reflection patterns in a body, such as a constant type
                    // name given to Type.GetType, which this stub ignores.
                    if (operand is TypeReference type)
                        MarkType(type, method);
                    else if (operand is MethodReference called)
                        MarkMethod(called, method);
                    else if (operand is FieldReference field)
                        MarkField(field, method);
                }
                DoAdditionalMethodBodyProcessing(body);
            }
            DoAdditionalMethodProcessing(method);
        }

        /// <summary>
        /// What needs more to be marked first: interface implementations, overrides in instantiated
        /// types, and the Link assemblies' own attributes.
        /// </summary>
        void MarkPending()
        {
            foreach (var type in Annotations.Marked.OfType<TypeDefinition>().ToArray())
            {
                foreach (var iface in type.Interfaces.Where(i => !Annotations.IsMarked(i)).ToArray())
                {
                    var resolved = Resolve(iface.InterfaceType, t => t.Resolve());
                    if (resolved != null && ShouldMarkInterfaceImplementation(type, iface, resolved))
                        MarkInterfaceImplementation(iface, type);
                }
                if (!Annotations.IsInstantiated(type))
                    continue;
                // An abstract method of an assembly that is not swept is always there to override.
                foreach (var method in type.Methods.Where(m => m.IsVirtual && !Annotations.IsMarked(m)).ToArray())
                {
                    if (GetBaseMethods(method).Any(b => Annotations.IsMarked(b) || (b.IsAbstract && Annotations.GetAction(b.Module.Assembly) != AssemblyAction.Link)))
                        MarkMethod(method, type);
                }
            }
            foreach (var assembly in Context.GetAssemblies().Where(a => Annotations.GetAction(a) == AssemblyAction.Link).ToArray())
            {
                foreach (var attribute in assembly.CustomAttributes.Concat(assembly.MainModule.CustomAttributes).Where(a => !Annotations.IsMarked(a)).ToArray())
                {
                    var constructor = Resolve(attribute.Constructor, m => m.Resolve());
                    if (constructor != null && ShouldMarkTopLevelCustomAttribute(attribute, assembly, constructor))
                        MarkCustomAttribute(attribute, assembly);
                }
            }
        }

        /// <summary>
        /// The methods a virtual method overrides or implements: explicitly, or by name and parameter count.
        /// </summary>
        IEnumerable<MethodDefinition> GetBaseMethods(MethodDefinition method)
        {
            var found = Enumerable.Empty<MethodDefinition>();
            for (var type = method.DeclaringType; type != null; type = Resolve(type.BaseType, t => t?.Resolve()))
            {
                found = found.Concat(type.Interfaces.Select(i => Resolve(i.InterfaceType, t => t.Resolve())).Where(i => i != null).SelectMany(i => i.Methods));
                if (type != method.DeclaringType)
                    found = found.Concat(type.Methods.Where(m => m.IsVirtual));
            }
            // A base method is matched by name and parameter count only, so an overload of the
            // same arity counts as overridden too; the linker compares full signatures, parameter
            // types included.
            return found.Where(m => m.Name == method.Name && m.Parameters.Count == method.Parameters.Count)
                .Concat(method.Overrides.Select(o => Resolve(o, m => m.Resolve())).Where(m => m != null));
        }

        void MarkGenericParameters(IGenericParameterProvider provider)
        {
            foreach (var constraint in provider.GenericParameters.SelectMany(p => p.Constraints))
                MarkType(constraint.ConstraintType, provider);
        }

        void MarkCustomAttributes(ICustomAttributeProvider provider)
        {
            foreach (var attribute in provider.CustomAttributes.Where(a => !Annotations.IsMarked(a)).ToArray())
            {
                if (ShouldMarkCustomAttribute(attribute, provider))
                    MarkCustomAttribute(attribute, provider);
            }
        }

        void Mark(object item, object reason)
        {
            if (item != null && Annotations.Mark(item))
            {
                Context.Tracer.RecordDependency(item, reason);
                _queue.Enqueue(item);
            }
        }

        /// <summary>
        /// A reference that does not resolve fails the run, or, when the resolver ignores
        /// unresolved references, is reported once and handed to the unresolved hooks.
        /// </summary>
        T Resolve<T, TRef>(TRef reference, Func<TRef, T> resolve) where TRef : MemberReference
        {
            T resolved = default;
            try
            {
                resolved = resolve(reference);
            }
            catch (AssemblyResolutionException)
            {
            }
            if (resolved == null && reference != null && _unresolved.Add(reference.FullName))
            {
                if (!Context.Resolver.IgnoreUnresolved)
                    throw new ResolutionException(reference);
                Context.LogWarning("Unresolved reference " + reference.FullName, 1001);
                if (reference is TypeReference type)
                    HandleUnresolvedType(type);
                else if (reference is MethodReference method)
                    HandleUnresolvedMethod(method);
            }
            return resolved;
        }

        public TypeDefinition MarkType(TypeReference type, object reason)
        {
            switch (type)
            {
                case null:
                case GenericParameter _:
                case FunctionPointerType _:
                    return null;
                case GenericInstanceType generic:
                    foreach (var argument in generic.GenericArguments)
                        MarkType(argument, reason);
                    break;
                case IModifierType modified:
                    MarkType(modified.ModifierType, reason);
                    break;
            }
            if (type is TypeSpecification specification)
                return MarkType(specification.ElementType, reason);
            var resolved = Resolve(type, t => t.Resolve());
            Mark(resolved, reason);
            return resolved;
        }

        public MethodDefinition MarkMethod(MethodReference method, object reason)
        {
            if (method is GenericInstanceMethod generic)
            {
                foreach (var argument in generic.GenericArguments)
                    MarkType(argument, reason);
            }
            if (method == null)
                return null;
            MarkType(method.DeclaringType, reason);
            // Array methods are the runtime's.
            if (method.DeclaringType is ArrayType)
                return null;
            var resolved = Resolve(method, m => m.Resolve());
            Mark(resolved, reason);
            return resolved;
        }

        public FieldDefinition MarkField(FieldReference field, object reason)
        {
            MarkType(field.DeclaringType, reason);
            var resolved = Resolve(field, f => f.Resolve());
            Mark(resolved, reason);
            return resolved;
        }

        public void MarkProperty(PropertyDefinition property, object reason) => Mark(property, reason);

        public void MarkEvent(EventDefinition evt, object reason) => Mark(evt, reason);

        public void MarkCustomAttribute(CustomAttribute attribute, object reason)
        {
            if (!Annotations.Mark(attribute))
                return;
            MarkMethod(attribute.Constructor, reason);
            var attributeType = MarkType(attribute.AttributeType, reason);
            var named = attribute.Properties.Concat(attribute.Fields).ToArray();
            foreach (var argument in attribute.ConstructorArguments.Concat(named.Select(n => n.Argument)))
            {
                MarkType(argument.Type, reason);
                MarkType(argument.Value as TypeReference, reason);
            }
            foreach (var argument in named.Where(_ => attributeType != null))
            {
                MarkMethod(attributeType.Properties.FirstOrDefault(p => p.Name == argument.Name)?.SetMethod, reason);
                Mark(attributeType.Fields.FirstOrDefault(f => f.Name == argument.Name), reason);
            }
        }

        public void MarkInterfaceImplementation(InterfaceImplementation iface, TypeDefinition type)
        {
            if (Annotations.Mark(iface))
                MarkType(iface.InterfaceType, type);
        }

        public void MarkDefaultConstructor(TypeDefinition type, object reason) =>
            MarkMethod(type.Methods.FirstOrDefault(m => m.IsConstructor && !m.IsStatic && m.Parameters.Count == 0), reason);

        /// <summary>
        /// An instantiated type keeps the overrides of marked virtual methods.
        /// </summary>
        public void MarkRequirementsForInstantiatedTypes(TypeDefinition type)
        {
            Mark(type, type);
            Annotations.MarkInstantiated(type);
        }

        public void MarkTypeAndAllMembers(TypeDefinition type, object reason)
        {
            Mark(type, reason);
            foreach (var member in type.Methods.Cast<object>().Concat(type.Fields).Concat(type.Properties).Concat(type.Events))
                Mark(member, reason);
            foreach (var nested in type.NestedTypes)
                MarkTypeAndAllMembers(nested, reason);
        }

        protected virtual void Initialize()
        {
        }

        /// <summary>
        /// With KeepUsedAttributeTypesOnly, only attributes whose type is marked are kept.
        /// </summary>
        protected virtual bool ShouldMarkCustomAttribute(CustomAttribute attribute, ICustomAttributeProvider provider) =>
            !Context.KeepUsedAttributeTypesOnly || Annotations.IsMarked(attribute.AttributeType.Resolve());

        protected virtual bool ShouldMarkTopLevelCustomAttribute(CustomAttribute attribute, ICustomAttributeProvider provider, MethodDefinition resolvedConstructor) =>
            ShouldMarkCustomAttribute(attribute, provider);

        protected virtual bool ShouldMarkInterfaceImplementation(TypeDefinition type, InterfaceImplementation iface, TypeDefinition resolvedInterfaceType) =>
            Annotations.IsMarked(resolvedInterfaceType);

        protected virtual bool ShouldParseMethodBody(MethodDefinition method) => true;

        protected virtual bool ShouldMarkSystemObjectFinalize() => true;

        protected virtual void DoAdditionalProcessing()
        {
        }

        protected virtual void DoAdditionalTypeProcessing(TypeDefinition type)
        {
        }

        protected virtual void DoAdditionalMethodProcessing(MethodDefinition method)
        {
        }

        protected virtual void DoAdditionalFieldProcessing(FieldDefinition field)
        {
        }

        protected virtual void DoAdditionalPropertyProcessing(PropertyDefinition property)
        {
        }

        protected virtual void DoAdditionalEventProcessing(EventDefinition evt)
        {
        }

        protected virtual void DoAdditionalMethodBodyProcessing(MethodBody body)
        {
        }

        protected virtual void HandleUnresolvedType(TypeReference type)
        {
        }

        protected virtual void HandleUnresolvedMethod(MethodReference method)
        {
        }
    }
}
