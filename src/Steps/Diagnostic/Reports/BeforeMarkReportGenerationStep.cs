using Mono.Linker.Steps;

namespace AlreTro.Steps.Diagnostic.Reports
{
    /// <summary>
    /// Writes the roots into the diagnostics directory.
    /// </summary>
    public class BeforeMarkReportGenerationStep : BaseStep
    {
    }
}
