// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// Loads the I18N assemblies of the chosen sets from the search directories and roots them.
    /// </summary>
    public class LoadI18nAssemblies : BaseStep
    {
        public LoadI18nAssemblies(I18nAssemblies assemblies)
        {
        }
    }
}
