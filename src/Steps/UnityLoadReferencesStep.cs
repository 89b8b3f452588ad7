using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// Loads the references of the inputs; root and resolution steps go before it.
    /// </summary>
    public class UnityLoadReferencesStep : LoadReferencesStep
    {
    }
}
