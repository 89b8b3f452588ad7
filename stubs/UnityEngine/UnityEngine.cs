// Stand-in for the game engine's scripting assembly, not rebuilt: only the types the marking rules recognise.
using System;

namespace UnityEngine
{
    /// <summary>The base of every engine object.</summary>
    public class Object
    {
    }

    /// <summary>A script component, created by the engine.</summary>
    public class MonoBehaviour : Object
    {
    }

    /// <summary>Called by the engine around serialization.</summary>
    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();

        void OnAfterDeserialize();
    }

    /// <summary>Serializes a non-public field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    /// <summary>Serializes a field by reference.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeReference : Attribute
    {
    }

    /// <summary>A C# object that Java code calls through an interface.</summary>
    public class AndroidJavaProxy
    {
    }

    /// <summary>Marks an assembly as an engine module.</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public class UnityEngineModuleAssembly : Attribute
    {
    }
}

namespace UnityEngine.Scripting
{
    /// <summary>Keeps the item it is on.</summary>
    public class PreserveAttribute : Attribute
    {
    }

    /// <summary>Keeps the implementation of the given interface.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = true)]
    public class RequiredInterfaceAttribute : Attribute
    {
        public RequiredInterfaceAttribute(Type interfaceType)
        {
        }
    }

    /// <summary>Keeps the member it is on when its type is kept.</summary>
    public class RequiredMemberAttribute : Attribute
    {
    }

    /// <summary>Keeps the classes derived from the class it is on.</summary>
    public class RequireDerivedAttribute : Attribute
    {
    }

    /// <summary>Keeps the implementors of the interface it is on.</summary>
    public class RequireImplementorsAttribute : Attribute
    {
    }

    /// <summary>Keeps the uses of the attribute type it is on.</summary>
    public class RequireAttributeUsagesAttribute : Attribute
    {
    }
}
