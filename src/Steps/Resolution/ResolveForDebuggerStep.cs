using Mono.Linker.Steps;

namespace AlreTro.Steps.Resolution
{
    /// <summary>
    /// Roots what the debugger needs.
    /// </summary>
    public class ResolveForDebuggerStep : BaseStep
    {
    }
}
