// Stand-in for the linker engine.
namespace Mono.Linker
{
    /// <summary>
    /// The kind of a logged message.
    /// </summary>
    public enum MessageCategory
    {
        Error,
        Warning,
        Info
    }
}
