using Mono.Linker.Steps;

namespace AlreTro.Steps.Rooting
{
    /// <summary>
    /// Registers the steps that the engine assemblies need.
    /// </summary>
    public class SetupAndRegisterUnityEngineSteps : BaseStep
    {
    }
}
