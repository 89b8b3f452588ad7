using AlreTro.Api;
using Mono.Linker.Steps;

namespace AlreTro.Steps.Diagnostic
{
    /// <summary>
    /// Gathers the inputs and the arguments into a folder from which the run can be repeated.
    /// </summary>
    public class BuildTestBundle : BaseStep
    {
        readonly LinkRequest _options;
        readonly string[] _originalArguments;

        public BuildTestBundle(LinkRequest options, string[] originalArguments)
        {
            _options = options;
            _originalArguments = originalArguments;
        }
    }
}
