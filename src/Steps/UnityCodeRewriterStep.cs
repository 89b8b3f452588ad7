/*
 * For each assembly marked Link, scans every method with a body and replaces it with a throwing
 * body when any instruction operand resolves to a member that marking no longer keeps. A member
 * counts as removed when its outermost declaring type is gone from its module.
 */
using System.Linq;
using Mono.Cecil;
using Mono.Linker;
using Mono.Linker.Steps;
using Unity.Cecil.Awesome;

namespace AlreTro.Steps
{
    /// <summary>
    /// Makes each kept body that refers to a swept member throw instead.
    /// </summary>
    public class UnityCodeRewriterStep : BaseStep
    {
        protected override void ProcessAssembly(AssemblyDefinition assembly)
        {
            // Copy and Skip assemblies are left alone, so only Link assemblies have bodies
            // rewritten.
            if (Annotations.GetAction(assembly) != AssemblyAction.Link)
                return;
            foreach (var method in assembly.AllDefinedTypes().SelectMany(t => t.Methods).Where(m => m.HasBody).ToArray())
            {
                if (method.Body.Instructions.Any(i => i.Operand is MemberReference member && IsSwept(member)))
                    StubifyStep.ThrowBody(method, "Refers to code removed by the linker: " + method.FullName);
            }
        }

        static bool IsSwept(MemberReference reference)
        {
            IMemberDefinition member;
            try
            {
                member = reference.Resolve();
            }
            catch (AssemblyResolutionException)
            {
                // A reference into an assembly that cannot be found is not counted as swept, so
                // the method that uses it keeps its body.
                return false;
            }
            return member != null && IsRemoved(member);
        }

        static bool IsRemoved(IMemberDefinition member)
        {
            // A nested type is removed if its enclosing type is. A top-level type is removed if
            // its module no longer lists it or it has no module. Other members are removed once
            // their declaring type is null or removed.
            if (member is TypeDefinition type)
                return type.DeclaringType != null ? IsRemoved(type.DeclaringType) : type.Module?.Types.Contains(type) != true;
            return member.DeclaringType == null || IsRemoved(member.DeclaringType);
        }
    }
}
