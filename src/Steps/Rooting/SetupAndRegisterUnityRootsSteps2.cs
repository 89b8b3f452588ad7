using Mono.Linker.Steps;

namespace AlreTro.Steps.Rooting
{
    /// <summary>
    /// Registers the engine roots once the references are loaded.
    /// </summary>
    public class SetupAndRegisterUnityRootsSteps2 : BaseStep
    {
    }
}
