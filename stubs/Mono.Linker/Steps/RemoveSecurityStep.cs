// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// Removes the security declarations of the Link assemblies.
    /// </summary>
    public class RemoveSecurityStep : BaseStep
    {
    }
}
