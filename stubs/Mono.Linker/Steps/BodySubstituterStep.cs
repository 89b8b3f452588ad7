// Stand-in for the linker engine.
using System.Xml.XPath;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Replaces the method bodies and field values that a substitutions file names.
    /// </summary>
    public class BodySubstituterStep : BaseStep
    {
        public BodySubstituterStep(XPathDocument document, string file)
        {
        }
    }
}
