using Mono.Linker.Steps;
using NiceIO;

namespace AlreTro.Steps.Resolution
{
    /// <summary>
    /// Roots what a descriptor file names.
    /// </summary>
    public class UnityResolveFromXmlStep : BaseStep
    {
        public UnityResolveFromXmlStep(NPath file)
        {
        }
    }
}
