using Mono.Linker.Steps;

namespace AlreTro.Steps.Diagnostic
{
    /// <summary>
    /// Writes a readable IL listing of each snapshotted assembly.
    /// </summary>
    public class ProcessSnapshots : BaseStep
    {
    }
}
