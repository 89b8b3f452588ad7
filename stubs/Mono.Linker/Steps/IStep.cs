// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// One pass over the link context.
    /// </summary>
    public interface IStep
    {
        void Process(LinkContext context);
    }
}
