/*
 * Adds keep rules for a reduced profile. When the debugger is enabled, Initialize fully marks a
 * fixed set of core types in the module that defines System.Object. Compiler-generated attributes
 * are always kept. System.Array keeps its grafted-on internal methods and is recorded as
 * instantiated. Processing String.CreateString from mscorlib applies instantiated-type
 * requirements to String. The first method body seen with an ldstr instruction marks String and
 * its requirements, and this happens once per instance.
 */
using System.Linq;
using Mono.Cecil;
using Unity.Cecil.Awesome;

namespace AlreTro.Steps.Marking
{
    public class TinyProfileMarking : BaseMarkStepExtension
    {
        public TinyProfileMarking(IMarkStepCallbacks callbacks) : base(callbacks)
        {
        }

        public override void Initialize()
        {
            // Without the debugger, Initialize keeps nothing extra.
            if (!Context.EnableDebugger)
                return;

            // The core module is reached through the first assembly's view of System.Object. Types
            // are matched by namespace and name, with generic interfaces given by their
            // arity-suffixed names such as IList`1.
            foreach (var type in Context.GetAssemblies().First().MainModule.TypeSystem.Object.Resolve().Module.AllDefinedTypes())
            {
                if (
                    (type.Namespace == "System" && (type.Name == "SByte" ||
                        type.Name == "Byte" ||
                        type.Name == "Int16" ||
                        type.Name == "UInt16" ||
                        type.Name == "Int32" ||
                        type.Name == "UInt32" ||
                        type.Name == "Int64" ||
                        type.Name == "UInt64" ||
                        type.Name == "Array" ||
                        type.Name == "Enum" ||
                        type.Name == "Type" ||
                        type.Name == "Nullable" ||
                        type.Name == "RuntimeType" || type.Name == "UInt64")) ||

                    (type.Namespace == "System.Threading" && (type.Name == "InternalThread" || type.Name == "Thread" || type.Name == "ThreadStateException")) ||
                    (type.Namespace == "System.Diagnostics" && type.Name == "DebuggerHiddenAttribute") ||
                    (type.Namespace == "System.Reflection" && type.Name == "RuntimeAssembly") ||
                    (type.Namespace == "System.Collections.Generic" && type.Name == "IList`1") ||
                    (type.Namespace == "System.Collections.Generic" && type.Name == "ICollection`1") ||
                    (type.Namespace == "System.Collections.Generic" && type.Name == "IEnumerable`1") ||
                    (type.Namespace == "System.Collections.Generic" && type.Name == "IReadOnlyList`1") ||
                    (type.Namespace == "System.Collections.Generic" && type.Name == "IReadOnlyCollection`1")
                )
                {
                    // Every member of a matching type is marked, not just the type.
                    MarkTypeAndAllMembers(type, UnityDependencyInfo.Todo, type);
                }
            }
        }

        public override bool ShouldMarkCustomAttribute(CustomAttribute ca, ICustomAttributeProvider provider, out bool value)
        {
            var attributeType = ca.AttributeType;
            // The match is by namespace and name only, so a CompilerGeneratedAttribute from any
            // assembly qualifies. Other attributes fall through to the base decision.
            if (attributeType.Namespace == "System.Runtime.CompilerServices" && attributeType.Name == "CompilerGeneratedAttribute")
            {
                value = true;
                return true;
            }

            return base.ShouldMarkCustomAttribute(ca, provider, out value);
        }

        public override void DoAdditionalTypeProcessing(TypeDefinition type)
        {
            if (type.FullNameEquals("System", "Array"))
                KeepGraftedOnArrayMethods(type);

            base.DoAdditionalTypeProcessing(type);
        }

        private void KeepGraftedOnArrayMethods(TypeDefinition type)
        {
            foreach (var method in type.Methods)
            {
                // Methods with the InternalArray__ prefix and the two generic value accessors are
                // marked regardless of other references to them.
                if (method.Name.StartsWith("InternalArray__") ||
                    method.Name == "GetGenericValueImpl" ||
                    method.Name == "SetGenericValueImpl")
                    MarkMethod(method, UnityDependencyInfo.Todo, method);
            }

            Annotations.MarkInstantiated(type);
        }

        public override void DoAdditionalMethodProcessing(MethodDefinition method)
        {
            var type = method.DeclaringType;
            // All five conditions must hold, so a CreateString on a String type outside mscorlib
            // or outside System does not trigger this.
            if (type.IsClass && method.Name == "CreateString" && type.Module.Assembly.Name.Name == "mscorlib" && type.Name == "String" && type.Namespace == "System")
            {
                // If someone is calling new string() anywhere, we should force the String to be fully implemented.
                MarkRequirementsForInstantiatedTypes(type);
            }
        }

        /// <summary>
        /// Set after the first ldstr is found; from then on every later method body returns at
        /// once, without a scan.
        /// </summary>
        private bool _foundLdstr = false;

        public override void DoAdditionalMethodBodyProcessing(Mono.Cecil.Cil.MethodBody body)
        {
            if (_foundLdstr)
                return;

            if (body.Instructions.Any(_ => _.OpCode.Code == Mono.Cecil.Cil.Code.Ldstr))
            {
                // String is resolved through the scanned method's own module type system.
                var stringDefinition = body.Method.Module.TypeSystem.String.Resolve();
                MarkType(stringDefinition, UnityDependencyInfo.Todo, stringDefinition);
                MarkRequirementsForInstantiatedTypes(stringDefinition);
                _foundLdstr = true;
            }
        }
    }
}
