// Stand-in for the linker engine.
namespace Mono.Linker
{
    /// <summary>
    /// Link: swept and written; Copy: written unchanged; Skip: not written.
    /// </summary>
    public enum AssemblyAction
    {
        Skip,
        Copy,
        Link
    }
}
