// Stand-in for the linker engine.
using NiceIO;

namespace Mono.Linker
{
    /// <summary>
    /// Records why each item was marked, into the given file; a plain stand-in that records nothing yet.
    /// </summary>
    public class XmlDependencyRecorder
    {
        public XmlDependencyRecorder(LinkContext context, NPath file)
        {
        }

        public void RecordDependency(object target, object reason)
        {
        }

        public void Finish()
        {
        }
    }
}
