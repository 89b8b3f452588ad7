using Mono.Linker;

namespace AlreTro.Logging
{
    /// <summary>
    /// Prints each message on the console.
    /// </summary>
    public class ConsoleLogger : ILogger
    {
        public ConsoleLogger(UnityLinkContext context)
        {
        }

        public virtual void Log(MessageCategory category, string text) => ConsoleOutput.Info.WriteLine(text);
    }
}
