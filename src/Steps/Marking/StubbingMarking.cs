/*
 * Looks up the stub action for a method and answers ShouldParseMethodBody, always with value
 * false. Force, and IfNotUsed on an unmarked method, return true. None, and IfNotUsed on a marked
 * method, return false. Any other action throws.
 */
using System;

namespace AlreTro.Steps.Marking
{
    public class StubbingMarking : BaseMarkStepExtension
    {
        public StubbingMarking(IMarkStepCallbacks callbacks) : base(callbacks)
        {
        }

        public override bool ShouldParseMethodBody(Mono.Cecil.MethodDefinition method, out bool value)
        {
            var action = Annotations.GetStubAction(method);

            switch (action)
            {
                case StubAction.IfNotUsed:
                    // The IfNotUsed result depends on marking state at call time, so it changes
                    // once the method is marked.
                    if (Annotations.IsMarked(method))
                    {
                        value = false;
                        return false;
                    }

                    value = false;
                    return true;
                case StubAction.None:
                    value = false;
                    return false;
                case StubAction.Force:
                    value = false;
                    return true;
                default:
                    throw new ArgumentException($"Unhandled {nameof(StubAction)} value of {action}");
            }
        }
    }
}
