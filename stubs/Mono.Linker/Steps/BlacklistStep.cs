// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// Reads the descriptors embedded as resources in the loaded assemblies.
    /// </summary>
    public class BlacklistStep : BaseStep
    {
    }
}
