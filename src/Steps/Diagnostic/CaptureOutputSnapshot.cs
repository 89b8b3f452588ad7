using Mono.Linker.Steps;

namespace AlreTro.Steps.Diagnostic
{
    /// <summary>
    /// Copies the output assemblies into the snapshot directory.
    /// </summary>
    public class CaptureOutputSnapshot : BaseStep
    {
    }
}
