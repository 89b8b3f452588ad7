// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// Checks that overrides keep the annotations of the methods they override.
    /// </summary>
    public class ValidateVirtualMethodAnnotationsStep : BaseStep
    {
    }
}
