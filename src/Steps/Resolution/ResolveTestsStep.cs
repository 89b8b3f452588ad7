using Mono.Linker.Steps;

namespace AlreTro.Steps.Resolution
{
    /// <summary>
    /// Roots the tests of the input assemblies.
    /// </summary>
    public class ResolveTestsStep : BaseStep
    {
    }
}
