// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// Roots the members that dynamic-dependency attributes on kept code name.
    /// </summary>
    public class DynamicDependencyLookupStep : BaseStep
    {
    }
}
