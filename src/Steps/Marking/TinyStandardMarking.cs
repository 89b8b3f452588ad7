/*
 * Answers true with value false when asked whether System.Object's Finalize should be marked.
 */
using Mono.Cecil;

namespace AlreTro.Steps.Marking
{
    public class TinyStandardMarking : BaseMarkStepExtension
    {
        public TinyStandardMarking(IMarkStepCallbacks callbacks) : base(callbacks)
        {
        }

        public override bool ShouldMarkSystemObjectFinalize(out bool value)
        {
            value = false;
            return true;
        }
    }
}
