/*
 * Gives each method in the annotations' stubbed set a body that throws, but only within Link
 * assemblies. ThrowBody is shared with AddUnresolvedStubsStep, which uses it for its stubs.
 */
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Linker;
using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// Gives each kept method whose body marking left unparsed a body that throws.
    /// </summary>
    public class StubifyStep : BaseStep
    {
        protected override void Process()
        {
            var annotations = ((UnityLinkContext)Context).Annotations;
            // Methods without a declaring type or module are skipped, since ThrowBody needs the
            // module.
            foreach (var method in annotations.StubbedTokens.Where(m => m.DeclaringType?.Module != null && annotations.GetAction(m.Module.Assembly) == AssemblyAction.Link))
                ThrowBody(method, "Stubbed by the linker: " + method.FullName);
        }

        public static void ThrowBody(MethodDefinition method, string message)
        {
            var module = method.Module;
            // Builds a reference to System.Exception and its string constructor in the core
            // library without resolving them.
            var exception = new TypeReference("System", "Exception", module, module.TypeSystem.CoreLibrary);
            var constructor = new MethodReference(".ctor", module.TypeSystem.Void, exception) { HasThis = true };
            constructor.Parameters.Add(new ParameterDefinition(module.TypeSystem.String));
            // The old body is replaced whole, with its locals and handlers. The new IL loads the
            // message, constructs the exception and throws it, which is valid for any return type.
            method.Body = new MethodBody(method);
            var il = method.Body.GetILProcessor();
            il.Emit(OpCodes.Ldstr, message);
            il.Emit(OpCodes.Newobj, constructor);
            il.Emit(OpCodes.Throw);
        }
    }
}
