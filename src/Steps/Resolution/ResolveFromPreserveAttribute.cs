using Mono.Linker.Steps;

namespace AlreTro.Steps.Resolution
{
    /// <summary>
    /// Roots the types and members that carry the engine's Preserve attribute.
    /// </summary>
    public class ResolveFromPreserveAttribute : BaseStep
    {
    }
}
