/*
 * Named insertion points that place a step next to the first existing load-references, mark or
 * output step. Resolution steps and early root steps both go directly before
 * UnityLoadReferencesStep, so later additions still run after earlier ones.
 */
using AlreTro.Steps;
using Mono.Linker;
using Mono.Linker.Steps;

namespace AlreTro
{
    /// <summary>
    /// The pipeline with the driver's insertion points around loading, marking and output.
    /// </summary>
    public class UnityPipeline : Pipeline
    {
        public void AddRootMarkingStepBeforeLoadReferences(IStep step) => AddStepBefore(typeof(UnityLoadReferencesStep), step);

        public void AddResolutionStep(IStep step) => AddStepBefore(typeof(UnityLoadReferencesStep), step);

        /// <summary>
        /// Each call lands directly after the load step, so these steps run in reverse order of
        /// adding.
        /// </summary>
        public void AddRootMarkingStepAfterLoadReferences(IStep step) => AddStepAfter(typeof(UnityLoadReferencesStep), step);

        public void AddStepBeforeMarking(IStep step) => AddStepBefore(typeof(UnityMarkStep), step);

        public void AddStepBeforeOutput(IStep step) => AddStepBefore(typeof(UnityOutputStep), step);
    }
}
