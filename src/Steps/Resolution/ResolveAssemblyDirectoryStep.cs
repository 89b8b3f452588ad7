using System.IO;
using System.Linq;
using Mono.Linker.Steps;

namespace AlreTro.Steps.Resolution
{
    /// <summary>
    /// Adds every assembly in a directory as an input, and the directory as a search directory.
    /// </summary>
    public class ResolveAssemblyDirectoryStep : BaseStep
    {
        readonly string _directory;

        public ResolveAssemblyDirectoryStep(string directory)
        {
            _directory = directory;
        }

        protected override void Process()
        {
            Context.Resolver.AddSearchDirectory(Path.GetFullPath(_directory));
            foreach (var file in Directory.GetFiles(_directory).Where(f => f.EndsWith(".dll") || f.EndsWith(".exe")))
                Context.Resolver.Load(file);
        }
    }
}
