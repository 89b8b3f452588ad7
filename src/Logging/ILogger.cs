using Mono.Linker;

namespace AlreTro.Logging
{
    /// <summary>
    /// Receives every message the link context logs.
    /// </summary>
    public interface ILogger
    {
        void Log(MessageCategory category, string text);
    }
}
