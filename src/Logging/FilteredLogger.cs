using Mono.Linker;

namespace AlreTro.Logging
{
    /// <summary>
    /// Prints only the messages of the given category or a more severe one.
    /// </summary>
    public class FilteredLogger : ConsoleLogger
    {
        readonly MessageCategory _passed;

        public FilteredLogger(UnityLinkContext context, MessageCategory passed) : base(context)
        {
            _passed = passed;
        }

        public override void Log(MessageCategory category, string text)
        {
            if (category <= _passed)
                base.Log(category, text);
        }
    }
}
