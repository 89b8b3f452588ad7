using Mono.Linker.Steps;

namespace AlreTro.Steps.Diagnostic.Reports
{
    /// <summary>
    /// Writes what was kept and what was removed into the diagnostics directory.
    /// </summary>
    public class ReportGenerationStep : BaseStep
    {
    }
}
