// Stand-in for the linker engine.
using System.Xml.XPath;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Adds or removes the custom attributes that a link-attributes file names.
    /// </summary>
    public class LinkAttributesStep : BaseStep
    {
        public LinkAttributesStep(XPathDocument document, string file)
        {
        }
    }
}
