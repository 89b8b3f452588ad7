// Stand-in for the linker engine.
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using NiceIO;

namespace Mono.Linker
{
    /// <summary>
    /// Keeps each marked item with the reason it was marked, and writes them all when finished.
    /// </summary>
    public class XmlDependencyRecorder
    {
        readonly LinkContext _context;
        readonly NPath _file;
        readonly List<(string, string)> _dependencies = new List<(string, string)>();

        public XmlDependencyRecorder(LinkContext context, NPath file)
        {
            _context = context;
            _file = file;
        }

        public void RecordDependency(object target, object reason)
        {
            if (!_context.EnableReducedTracing || target is Mono.Cecil.TypeDefinition)
                _dependencies.Add((target.ToString(), reason?.ToString() ?? "root"));
        }

        public void Finish()
        {
            using var stream = new GZipStream(File.Create(_file), CompressionLevel.Optimal);
            using var writer = XmlWriter.Create(stream, new XmlWriterSettings { Indent = true });
            writer.WriteStartElement("dependencies");
            foreach (var (target, reason) in _dependencies)
            {
                writer.WriteStartElement("edge");
                writer.WriteAttributeString("b", reason);
                writer.WriteAttributeString("e", target);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }
    }
}
