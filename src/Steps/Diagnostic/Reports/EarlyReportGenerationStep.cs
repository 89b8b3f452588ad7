using Mono.Linker.Steps;

namespace AlreTro.Steps.Diagnostic.Reports
{
    /// <summary>
    /// Writes the command line into the diagnostics directory.
    /// </summary>
    public class EarlyReportGenerationStep : BaseStep
    {
        readonly string[] _originalArguments;

        public EarlyReportGenerationStep(string[] originalArguments)
        {
            _originalArguments = originalArguments;
        }
    }
}
