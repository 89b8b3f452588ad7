using AlreTro.Api;
using Mono.Linker.Steps;

namespace AlreTro.Steps.Diagnostic
{
    /// <summary>
    /// Copies the input assemblies and the options into the snapshot directory.
    /// </summary>
    public class CaptureInputSnapshot : BaseStep
    {
        readonly LinkRequest _options;

        public CaptureInputSnapshot(LinkRequest options)
        {
            _options = options;
        }
    }
}
