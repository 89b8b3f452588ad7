using Mono.Linker.Steps;

namespace AlreTro.Steps.Resolution
{
    /// <summary>
    /// Roots what the descriptor files of the descriptor directories name.
    /// </summary>
    public class ResolveFromDescriptorsStep : BaseStep
    {
    }
}
