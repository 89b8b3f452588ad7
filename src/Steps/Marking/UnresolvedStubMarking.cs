/*
 * Records unresolved references and later keeps matching implementations and an exception
 * constructor. HandleUnresolvedMethod puts a method whose declaring type resolves to an interface
 * or abstract class into one of two lists, marks the method's declaring, parameter and return
 * types, and records the method in the context. A declaring type that can't be resolved goes
 * through HandleUnresolvedType as well. DoAdditionalProcessing then walks the marked types of
 * every assembly and marks matching implementations not yet processed or marked. If any stubs or
 * unresolved items exist, it marks a one-parameter System.Exception constructor from mscorlib.
 */
using System.Collections.Generic;
using System.Linq;
using Mono.Cecil;
using Unity.Cecil.Awesome;
using Unity.Cecil.Awesome.Comparers;
using Unity.IL2CPP.Common;
using Unity.IL2CPP.Common.StubAssembly;

namespace AlreTro.Steps.Marking
{
    public class UnresolvedStubMarking : BaseMarkStepExtension
    {
        public UnresolvedStubMarking(IMarkStepCallbacks callbacks) : base(callbacks)
        {
        }

        /// <summary>
        /// Filled by HandleUnresolvedMethod and read in DoAdditionalProcessing. Neither list is
        /// cleared, and a method reported twice appears twice.
        /// </summary>
        readonly List<MethodReference> _missingInterfaceMethods = new List<MethodReference>();
        readonly List<MethodReference> _missingAbstractClassMethods = new List<MethodReference>();

        public override void DoAdditionalProcessing()
        {
            //we want this because the use of an unresolved method can, stubbing wise, affect all
            //other types that implement the same interface.  That would include types that implement
            //the interface explicitly with a different name, and also duplicate known interface implementation 
            //methods with different hiding semantics
            var userTypes = Context.GetAssemblies().SelectMany(asm => asm.AllDefinedTypes()).Where(Annotations.IsMarked).ToArray();

            // The marked types are captured once before both loops, so types marked during these
            // loops are not revisited in this pass.
            foreach (var missingInterfaceMethod in _missingInterfaceMethods)
            {
                TypeDefinition interfaceDefinition = missingInterfaceMethod.DeclaringType?.Resolve();

                foreach (var type in userTypes)
                {
                    // The interface must appear in the type's own interface list. The implementing
                    // method is then matched by MissingMethodStubber, not by name.
                    if (type.Interfaces.Any(itf => TypeReferenceEqualityComparer.AreEqual(itf.InterfaceType, interfaceDefinition)))
                    {
                        //interface is implemented. Now find the corresponding method and mark it for stubbing.
                        var implementation = type.Methods.FirstOrDefault(m => MissingMethodStubber.IsInterfaceImplementation(missingInterfaceMethod, m));

                        // Methods already processed or marked are skipped.
                        if (implementation != null && !Annotations.IsProcessed(implementation) && !Annotations.IsMarked(implementation))
                            MarkMethod(implementation, UnityDependencyInfo.Todo, implementation); //eg. MonoBehaviour.x
                    }
                }
            }

            foreach (var missingAbstractClassMethod in _missingAbstractClassMethods)
            {
                TypeDefinition abstractClassDefinition = missingAbstractClassMethod.DeclaringType?.Resolve();

                foreach (var type in userTypes)
                {
                    if (!type.DerivesFrom(abstractClassDefinition, false))
                    {
                        continue;
                    }

                    //it's abstract and they're deriving from it.  Now find the corresponding method and mark it for stubbing.
                    var implementation = type.Methods.FirstOrDefault(m => MethodReferenceComparer.AreSignaturesEqual(m, missingAbstractClassMethod));

                    if (implementation != null && !Annotations.IsProcessed(implementation) && !Annotations.IsMarked(implementation))
                        MarkMethod(implementation, UnityDependencyInfo.Todo, implementation);
                }
            }

            // The exception constructor is marked only when something was stubbed or left
            // unresolved.
            if (Annotations.StubbedTokens.Any() || Context.UnresolvedMethods.Any() || Context.UnresolvedTypes.Any())
            {
                MarkExceptionConstructor();
            }
        }

        public override void HandleUnresolvedType(TypeReference reference)
        {
            AddUnresolvedStubsStep.MarkAssemblyOfType(Context, reference);
            Context.AddUnresolvedType(reference);
        }

        public override void HandleUnresolvedMethod(MethodReference reference)
        {
            TypeDefinition declaringTypeDef = reference.DeclaringType?.Resolve();

            if (declaringTypeDef != null)
            {
                // Interface is tested before abstract. Since interfaces are abstract in metadata,
                // they land only in the interface list. Declaring types that are neither are
                // recorded in the context but not queued.
                if (declaringTypeDef.IsInterface)
                    _missingInterfaceMethods.Add(reference);
                else if (declaringTypeDef.IsAbstract)
                    _missingAbstractClassMethods.Add(reference);
            }
            else
                HandleUnresolvedType(reference.DeclaringType);

            ProcessUnresolvedMethod(reference);
            Context.AddUnresolvedMethod(reference);
        }

        private void ProcessUnresolvedMethod(MethodReference method)
        {
            // The declaring, parameter and return types are marked with a null last argument, even
            // though the method itself is unresolved.
            MarkType(method.DeclaringType, UnityDependencyInfo.Todo, null);

            foreach (var p in method.Parameters)
                MarkType(p.ParameterType, UnityDependencyInfo.Todo, null);

            MarkType(method.ReturnType, UnityDependencyInfo.Todo, null);
        }

        /// <summary>
        /// Set on the first call to MarkExceptionConstructor, so its scan runs once per instance,
        /// even when it finds nothing.
        /// </summary>
        bool _exceptionConstructorMarked;

        private void MarkExceptionConstructor()
        {
            if (_exceptionConstructorMarked)
                return;

            _exceptionConstructorMarked = true;

            foreach (var asm in Context.GetAssemblies())
            {
                if (asm.Name.Name != "mscorlib")
                    continue;

                foreach (var t in asm.MainModule.Types)
                {
                    if (t.Namespace == "System" && t.Name == "Exception")
                    {
                        foreach (var m in t.Methods)
                        {
                            // The first constructor with exactly one parameter is taken and the
                            // search stops, whatever that parameter's type. With no mscorlib or no
                            // System.Exception, nothing is marked.
                            if (m.Name == ".ctor" && m.Parameters.Count == 1)
                            {
                                MarkMethod(m, UnityDependencyInfo.Todo, m);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }
}
