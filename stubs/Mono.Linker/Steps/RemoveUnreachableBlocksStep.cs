// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// Removes the blocks that constant conditions make unreachable.
    /// </summary>
    public class RemoveUnreachableBlocksStep : BaseStep
    {
    }
}
