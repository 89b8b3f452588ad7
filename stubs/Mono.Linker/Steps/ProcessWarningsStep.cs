// Stand-in for the linker engine.
using System;

namespace Mono.Linker.Steps
{
    /// <summary>
    /// Fails the run once the errors logged so far, warnings made errors included, are counted.
    /// </summary>
    public class ProcessWarningsStep : BaseStep
    {
        protected override void Process()
        {
            if (Context.ErrorCount > 0)
                throw new InvalidOperationException($"Linking failed with {Context.ErrorCount} error(s)");
        }
    }
}
