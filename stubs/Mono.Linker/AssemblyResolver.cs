// Stand-in for the linker engine.
using Mono.Cecil;

namespace Mono.Linker
{
    /// <summary>
    /// Mono.Cecil's resolver (search dirs "." and "bin"), null for a missing assembly.
    /// </summary>
    public class AssemblyResolver : DefaultAssemblyResolver
    {
        readonly LinkContext _context;

        public AssemblyResolver(LinkContext context)
        {
            _context = context;
        }

        public bool IgnoreUnresolved { get; set; }

        public override AssemblyDefinition Resolve(AssemblyNameReference name, ReaderParameters parameters)
        {
            try
            {
                return _context.Register(base.Resolve(name, parameters));
            }
            catch (AssemblyResolutionException)
            {
                // This stub returns null even when IgnoreUnresolved is false, where the linker's
                // resolver rethrows the resolution failure.
                return null;
            }
        }

        public AssemblyDefinition Load(string path)
        {
            var assembly = AssemblyDefinition.ReadAssembly(path, new ReaderParameters { AssemblyResolver = this });
            var known = _context.GetAssembly(assembly.Name.Name);
            if (known != null)
                return known;
            RegisterAssembly(assembly);
            return _context.Register(assembly);
        }
    }
}
