using System.Collections.Generic;
using Mono.Linker;

namespace AlreTro.Logging
{
    /// <summary>
    /// Prints each message and keeps it for the report.
    /// </summary>
    public class DiagnosticLogger : ConsoleLogger
    {
        public DiagnosticLogger(UnityLinkContext context) : base(context)
        {
        }

        public List<string> Messages { get; } = new List<string>();

        public override void Log(MessageCategory category, string text)
        {
            Messages.Add(text);
            base.Log(category, text);
        }
    }
}
