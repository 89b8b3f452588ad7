// The example input: each type exercises a linking or marking rule that the tests check.
using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Scripting;

[assembly: UnityEngineModuleAssembly]
[assembly: Preserve]

namespace Example
{
    /// <summary>
    /// The root type: its Run method reaches the types and members that the marking tests expect to
    /// survive.
    /// </summary>
    public class Game
    {
        public static int Run()
        {
            // The variable is typed as Shape, but only Circle is ever created, so nothing reaches
            // Square.
            Shape shape = new Circle();
            // Player is created by reflection from its type and used only through the interface,
            // never with new.
            var receiver = (ISerializationCallbackReceiver)Activator.CreateInstance(typeof(Player));
            receiver.OnAfterDeserialize();
            // Sides is called only inside this lambda.
            Func<int> sides = () => shape.Sides();
            // These types are only named, which reaches them for the rule tests without calling
            // anything on them.
            var types = new[] { typeof(Proxy), typeof(Controlled), typeof(Base2), typeof(IPlugin) };
            // Holder.Value is read here but never set.
            return sides() + new Holder().Value + types.Length + Native() + "x".Length;
        }

        /// <summary>
        /// The P/Invoke that --output-pinvokes lists.
        /// </summary>
        [DllImport("native")]
        static extern int Native();

        /// <summary>
        /// Public but never called, so it stays only as a root.
        /// </summary>
        public void Unreferenced()
        {
        }

        /// <summary>
        /// Internal and never called, so it is kept only when all members, not just public ones,
        /// are roots.
        /// </summary>
        internal void NotPublic()
        {
        }
    }

    internal abstract class Shape
    {
        public abstract int Sides();

        /// <summary>
        /// Overridden by Circle but never called.
        /// </summary>
        public virtual string Name() => "shape";
    }

    internal class Circle : Shape
    {
        public override int Sides() => 0;

        public override string Name() => "circle";

        /// <summary>
        /// The finalizer that some modes keep and others remove.
        /// </summary>
        ~Circle()
        {
        }
    }

    internal class Square : Shape
    {
        public override int Sides() => 4;
    }

    internal class Holder
    {
        public int Value { get; set; }
    }

    internal class Player : MonoBehaviour, ISerializationCallbackReceiver
    {
        public int health;
        [SerializeField] int armor;
        [SerializeReference] object data;
        /// <summary>
        /// Neither public nor marked for serialization, unlike the fields above; count is static.
        /// </summary>
        int cache;
        public static int count;

        /// <summary>
        /// An explicit implementation, so its name carries the interface's full name.
        /// </summary>
        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
        }

        public void OnAfterDeserialize()
        {
        }
    }

    internal class Proxy : AndroidJavaProxy
    {
        /// <summary>
        /// Never called; only the AndroidJavaProxy base can keep it.
        /// </summary>
        public void onEvent()
        {
        }
    }

    [RequireImplementors]
    internal interface IPlugin
    {
    }

    internal class PluginA : IPlugin
    {
    }

    internal interface IGreeter
    {
        void Greet();
    }

    [RequiredInterface(typeof(IGreeter))]
    [Tag, Other]
    internal class Controlled : IGreeter
    {
        public void Greet()
        {
        }

        [RequiredMember]
        void Hook()
        {
        }

        /// <summary>
        /// Has no RequiredMember, unlike Hook.
        /// </summary>
        void NotRequired()
        {
        }
    }

    [RequireDerived]
    internal class Base2
    {
    }

    /// <summary>
    /// Never referenced; only RequireDerived on Base2 keeps it.
    /// </summary>
    internal class Derived2 : Base2
    {
    }

    [RequireAttributeUsages]
    internal class TagAttribute : Attribute
    {
    }

    internal class OtherAttribute : Attribute
    {
    }
}
