// Stand-in for the linker engine.
using System.Linq;
using Mono.Cecil;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Calls Process, then ProcessAssembly for each loaded assembly, then EndProcess.
    /// </summary>
    public abstract class BaseStep : IStep
    {
        public LinkContext Context { get; private set; }

        public AnnotationStore Annotations => Context.Annotations;

        public void Process(LinkContext context)
        {
            Context = context;
            Process();
            foreach (var assembly in context.GetAssemblies().ToArray())
                ProcessAssembly(assembly);
            EndProcess();
        }

        protected virtual void Process()
        {
        }

        protected virtual void ProcessAssembly(AssemblyDefinition assembly)
        {
        }

        protected virtual void EndProcess()
        {
        }
    }
}
