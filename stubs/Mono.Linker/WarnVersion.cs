// Stand-in for the linker engine.
namespace Mono.Linker
{
    /// <summary>
    /// Warnings newer than the chosen version are not shown.
    /// </summary>
    public enum WarnVersion
    {
        Lowest = 0,
        Latest = 5
    }
}
