// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// Keeps the calendar types that the cultures of the chosen sets use.
    /// </summary>
    public class PreserveCalendarsStep : BaseStep
    {
        public PreserveCalendarsStep(I18nAssemblies assemblies)
        {
        }
    }
}
