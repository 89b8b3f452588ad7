// Stand-in for the linker engine.
namespace Mono.Linker
{
    /// <summary>
    /// Writes the run's warnings as suppressions; a plain stand-in that writes nothing yet.
    /// </summary>
    public class WarningSuppressionWriter
    {
        public enum FileOutputKind
        {
            CSharp,
            Xml
        }

        public WarningSuppressionWriter(FileOutputKind kind)
        {
        }

        public void AddWarning(int code)
        {
        }

        public void OutputSuppressions(string directory)
        {
        }
    }
}
