using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// Roots what the descriptors embedded in the input assemblies name, and strips those resources.
    /// </summary>
    public class UnityBlacklistStep : BlacklistStep
    {
    }
}
