using AlreTro.Modification;
using Mono.Linker.Steps;

namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Runs the modification pipeline's steps over the method bodies of the Link assemblies.
    /// </summary>
    public class ModificationStep : BaseStep
    {
        public ModificationStep(ModificationPipeline pipeline)
        {
        }
    }
}
