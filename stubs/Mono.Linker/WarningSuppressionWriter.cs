// Stand-in for the linker engine.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Mono.Linker
{
    /// <summary>
    /// Collects warnings and writes one suppression for each code, as C# attributes or XML.
    /// </summary>
    public class WarningSuppressionWriter
    {
        public enum FileOutputKind
        {
            CSharp,
            Xml
        }

        readonly FileOutputKind _kind;
        readonly SortedSet<int> _codes = new SortedSet<int>();

        public WarningSuppressionWriter(FileOutputKind kind)
        {
            _kind = kind;
        }

        public void AddWarning(int code) => _codes.Add(code);

        public void OutputSuppressions(string directory)
        {
            Directory.CreateDirectory(directory);
            if (_kind == FileOutputKind.CSharp)
                File.WriteAllLines(Path.Combine(directory, "WarningSuppressions.cs"), _codes.Select(c =>
                    $"[assembly: System.Diagnostics.CodeAnalysis.UnconditionalSuppressMessage(\"Trimming\", \"IL{c}\")]"));
            else
                File.WriteAllLines(Path.Combine(directory, "WarningSuppressions.xml"), new[] { "<linker>" }
                    .Concat(_codes.Select(c => $"  <suppress code=\"IL{c}\" />")).Concat(new[] { "</linker>" }));
        }
    }
}
