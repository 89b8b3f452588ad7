using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// Loads the references of the input assemblies; the root and resolution steps are placed
    /// before it.
    /// </summary>
    public class UnityLoadReferencesStep : LoadReferencesStep
    {
    }
}
