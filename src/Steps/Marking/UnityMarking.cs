/*
 * Applies Unity-specific keep rules. Link-time and preserve attributes follow the context's
 * KeepLinkTimeAttributes setting, and top-level attributes of UnityEngine module attribute types
 * are always kept. For each type, Unity objects get instantiated-type requirements. Serialized
 * types also keep their default constructor and serialized fields, and qualifying AndroidJavaProxy
 * types are kept whole. Implementations of UnityEngine.ISerializationCallbackReceiver are always
 * marked.
 */
using System.Linq;
using Mono.Cecil;
using Unity.Cecil.Awesome;
using AlreTro.StrippingControls;

namespace AlreTro.Steps.Marking
{
    public class UnityMarking : BaseMarkStepExtension
    {
        public UnityMarking(IMarkStepCallbacks callbacks) : base(callbacks)
        {
        }

        public override bool ShouldMarkCustomAttribute(CustomAttribute ca, ICustomAttributeProvider provider,
            out bool value)
        {
            if (Utilities.IsLinkTimeAttribute(ca))
            {
                // With KeepLinkTimeAttributes off this still returns true, but with value false.
                value = Context.KeepLinkTimeAttributes;
                return true;
            }

            return base.ShouldMarkCustomAttribute(ca, provider, out value);
        }

        public override bool ShouldMarkTopLevelCustomAttribute(CustomAttribute attribute, ICustomAttributeProvider provider, MethodDefinition resolvedConstructor, out bool value)
        {
            if (attribute.AttributeType.IsPreserveAttribute())
            {
                value = Context.KeepLinkTimeAttributes;
                return true;
            }

            // Always keep types that were specifically included in code with the UnityEngine module's attributes
            if (AssemblyUtils.IsUnityEngineModuleAttributeType(attribute.AttributeType))
            {
                value = true;
                return true;
            }

            return base.ShouldMarkTopLevelCustomAttribute(attribute, provider, resolvedConstructor, out value);
        }

        public override void DoAdditionalTypeProcessing(TypeDefinition type)
        {
            if (MonoBehaviorUtilities.IsUnityObject(Context, type))
                MarkRequirementsForInstantiatedTypes(type);

            // This matches the interface definition itself by name, not types that implement it.
            // Those implementations are handled in ShouldMarkInterfaceImplementation.
            if (IsISerializationCallbackReceiver(type))
                ProcessISerializationCallbackReceiver(type);

            ProcessTypeForSerializedFields(type);

            if (MonoBehaviorUtilities.IsAndroidJavaProxyAndShouldBePreserved(Context, type))
                MarkTypeAndAllMembers(type, UnityDependencyInfo.Todo, type);
        }

        public override bool ShouldMarkInterfaceImplementation(TypeDefinition type, InterfaceImplementation iface,
            TypeDefinition resolvedInterfaceType, out bool value)
        {
            // Any implementation of this interface is answered true. Every other interface returns
            // false with no answer.
            if (IsISerializationCallbackReceiver(resolvedInterfaceType))
            {
                value = true;
                return true;
            }

            value = false;
            return false;
        }

        private static bool IsISerializationCallbackReceiver(TypeDefinition type)
        {
            return type.Namespace == "UnityEngine" && type.Name == "ISerializationCallbackReceiver";
        }

        private void ProcessISerializationCallbackReceiver(TypeDefinition type)
        {
            foreach (var method in type.Methods)
                MarkMethod(method, UnityDependencyInfo.Todo, type);
        }

        private void ProcessTypeForSerializedFields(TypeDefinition type)
        {
            if (!Annotations.IsSerialized(type))
                return;

            // Only types the annotations flag as serialized get here. The default constructor and
            // instantiated-type requirements are marked before the fields.
            MarkDefaultConstructor(type, UnityDependencyInfo.Todo, type);
            MarkRequirementsForInstantiatedTypes(type);

            foreach (var field in type.Fields.Where(IsFieldSerialized))
                MarkField(field, UnityDependencyInfo.Todo);
        }

        /// <summary>
        /// Static fields never count. An instance field counts when it is public or carries
        /// SerializeField or SerializeReference, so a private field with SerializeField is kept and
        /// a private field without it is not.
        /// </summary>
        static private bool IsFieldSerialized(FieldDefinition field)
        {
            if (field.IsStatic)
                return false;

            // mimic Unity's serialization logic
            if (field.CustomAttributes.Any(IsSerializationAttribute))
                return true;

            return field.IsPublic;
        }

        static private bool IsSerializationAttribute(CustomAttribute attribute)
        {
            return attribute.AttributeType.IsSerializeField() || attribute.AttributeType.IsSerializeReference();
        }
    }
}
