/*
 * Processes one descriptor file. For each assembly element it resolves the assembly by its full
 * name and finds each named type in the main module. It marks the type, then marks methods and
 * fields as the preserve value allows. It then handles child elements, marking the named members
 * and recording any stub action in the context annotations.
 */
using System.Linq;
using System.Xml.Linq;
using AlreTro.Steps.Marking;
using Mono.Cecil;
using Mono.Linker.Steps;
using NiceIO;

namespace AlreTro.Steps.Resolution
{
    /// <summary>
    /// Roots what a descriptor file names: linker / assembly fullname / type fullname, with
    /// preserve="all" (the default), "fields", "methods" or "nothing" / method or field name; a
    /// method's stub="force" or "ifnotused" sets its stub action.
    /// </summary>
    public class UnityResolveFromXmlStep : BaseStep
    {
        readonly NPath _file;

        public UnityResolveFromXmlStep(NPath file)
        {
            _file = file;
        }

        protected override void Process()
        {
            var annotations = ((UnityLinkContext)Context).Annotations;
            foreach (var assemblyElement in XDocument.Load(_file).Root.Elements("assembly"))
            {
                var module = Context.Resolver.Resolve(AssemblyNameReference.Parse((string)assemblyElement.Attribute("fullname"))).MainModule;
                foreach (var typeElement in assemblyElement.Elements("type"))
                {
                    var type = module.GetType((string)typeElement.Attribute("fullname"));
                    // With no preserve attribute, a type with child elements defaults to
                    // "nothing", otherwise to "all". For example, a type element containing a
                    // single method element marks the type and that one method only.
                    var preserve = (string)typeElement.Attribute("preserve") ?? (typeElement.HasElements ? "nothing" : "all");
                    annotations.Mark(type);
                    // The filters do not depend on the member itself, so each list is taken whole
                    // or not at all. "methods" keeps all methods and "fields" keeps all fields.
                    foreach (var member in type.Methods.Where(m => preserve == "all" || preserve == "methods").Cast<IMemberDefinition>().Concat(type.Fields.Where(f => preserve == "all" || preserve == "fields")))
                        annotations.Mark(member);
                    foreach (var element in typeElement.Elements())
                    {
                        var name = (string)element.Attribute("name");
                        // The method is looked up by name for every child element, and the first
                        // overload found wins.
                        var method = type.Methods.FirstOrDefault(m => m.Name == name);
                        // Any element not named "field" is treated as a method.
                        var member = element.Name == "field" ? type.Fields.FirstOrDefault(f => f.Name == name) : (IMemberDefinition)method;
                        if (member != null)
                            annotations.Mark(member);
                        // Any stub value other than "force" gives IfNotUsed.
                        if (element.Attribute("stub") != null)
                            annotations.SetStubAction(method, (string)element.Attribute("stub") == "force" ? StubAction.Force : StubAction.IfNotUsed);
                    }
                }
            }
        }
    }
}
