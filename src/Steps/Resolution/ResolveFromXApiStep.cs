using Mono.Linker.Steps;
using System.Xml.XPath;

namespace AlreTro.Steps.Resolution
{
    /// <summary>
    /// Roots the types and members an API listing names.
    /// </summary>
    public class ResolveFromXApiStep : BaseStep
    {
        public ResolveFromXApiStep(XPathDocument document)
        {
        }
    }
}
