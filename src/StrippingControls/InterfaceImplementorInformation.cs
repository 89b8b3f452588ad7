using Mono.Cecil;

namespace AlreTro.StrippingControls
{
    /// <summary>
    /// A type that implements an interface, with its implementation entry.
    /// </summary>
    public class InterfaceImplementorInformation
    {
        public InterfaceImplementorInformation(TypeDefinition implementor, InterfaceImplementation interfaceImplementation)
        {
            Implementor = implementor;
            InterfaceImplementation = interfaceImplementation;
        }

        public TypeDefinition Implementor { get; }

        public InterfaceImplementation InterfaceImplementation { get; }
    }
}
