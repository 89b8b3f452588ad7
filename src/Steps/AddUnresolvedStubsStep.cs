/*
 * Fills gaps left by unresolved references so the output can still load. For each unresolved type
 * and method the context recorded, it adds a type to the owning Link assembly and gives that type
 * a stub method. MarkAssemblyOfType supplies an empty Link assembly for a scope the context has no
 * assembly for, which GetOrAddType can then add types to.
 */
using System.Linq;
using Mono.Cecil;
using Mono.Linker;
using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// Gives the output each missing type and method the unresolved references name, methods throwing.
    /// </summary>
    public class AddUnresolvedStubsStep : BaseStep
    {
        public static void MarkAssemblyOfType(UnityLinkContext context, TypeReference type)
        {
            // Only references scoped to another assembly are handled. An assembly the context
            // already knows is left untouched.
            if (!(type.Scope is AssemblyNameReference name) || context.GetAssembly(name.Name) != null)
                return;
            var assembly = AssemblyDefinition.CreateAssembly(new AssemblyNameDefinition(name.Name, name.Version), name.Name + ".dll", ModuleKind.Dll);
            // Importing System.Object gives the new module a reference to the core library.
            assembly.MainModule.ImportReference(type.Module.TypeSystem.Object);
            context.Register(assembly);
            context.Annotations.SetAction(assembly, AssemblyAction.Link);
        }

        protected override void Process()
        {
            var context = (UnityLinkContext)Context;
            foreach (var type in context.UnresolvedTypes)
                GetOrAddType(type);
            foreach (var method in context.UnresolvedMethods)
            {
                var type = GetOrAddType(method.DeclaringType);
                // A method counts as present when its name and parameter count match. An overload
                // with the same count but other parameter types is therefore not stubbed.
                if (type == null || type.Methods.Any(m => m.Name == method.Name && m.Parameters.Count == method.Parameters.Count))
                    continue;
                var module = type.Module;
                var stub = new MethodDefinition(method.Name, MethodAttributes.Public | MethodAttributes.HideBySig, module.ImportReference(method.ReturnType));
                if (!method.HasThis)
                    stub.IsStatic = true;
                // Constructors need the specialname and rtspecialname flags to be treated as
                // constructors.
                if (method.Name == ".ctor")
                    stub.IsSpecialName = stub.IsRuntimeSpecialName = true;
                foreach (var parameter in method.Parameters)
                    stub.Parameters.Add(new ParameterDefinition(module.ImportReference(parameter.ParameterType)));
                // The stub is added to the type first because ThrowBody reads method.Module, which
                // comes from the declaring type.
                type.Methods.Add(stub);
                // Interface members get no body and are made abstract, virtual and newslot. Stubs
                // on classes throw when called.
                if (type.IsInterface)
                    stub.IsAbstract = stub.IsVirtual = stub.IsNewSlot = true;
                else
                    StubifyStep.ThrowBody(stub, "Missing at link time: " + method.FullName);
            }
        }

        /// <summary>
        /// Returns null when a type should not be extended. That covers a resolved type outside a
        /// Link assembly, a nested type, and a type whose assembly is unknown or not Link. An
        /// existing top-level type with the same namespace and name is reused, so repeated
        /// references add it once.
        /// </summary>
        TypeDefinition GetOrAddType(TypeReference reference)
        {
            var resolved = reference.Resolve();
            if (resolved != null)
                return Annotations.GetAction(resolved.Module.Assembly) == AssemblyAction.Link ? resolved : null;
            var assembly = reference.Scope is AssemblyNameReference name ? Context.GetAssembly(name.Name) : null;
            if (reference.DeclaringType != null || assembly == null || Annotations.GetAction(assembly) != AssemblyAction.Link)
                return null;
            var module = assembly.MainModule;
            var type = module.Types.FirstOrDefault(t => t.Namespace == reference.Namespace && t.Name == reference.Name);
            if (type == null)
            {
                type = new TypeDefinition(reference.Namespace, reference.Name, TypeAttributes.Public | TypeAttributes.BeforeFieldInit, module.TypeSystem.Object);
                module.Types.Add(type);
            }
            return type;
        }
    }
}
