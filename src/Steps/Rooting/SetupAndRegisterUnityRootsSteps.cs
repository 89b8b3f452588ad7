using System;
using System.Linq;
using Mono.Linker.Steps;
using NiceIO;

namespace AlreTro.Steps.Rooting
{
    /// <summary>
    /// Registers a root step per root assembly; strategy "all" (default) or "public" members.
    /// </summary>
    public class SetupAndRegisterUnityRootsSteps : BaseStep
    {
        readonly NPath[] _roots;

        public SetupAndRegisterUnityRootsSteps(NPath[] roots)
        {
            _roots = roots;
        }

        protected override void Process()
        {
            // A missing strategy means "all". Matching ignores case, so "Public" selects "public".
            var strategy = ((UnityLinkContext)Context).UnityRootStrategy?.ToLowerInvariant() ?? "all";
            if (strategy != "all" && strategy != "public")
                throw new ArgumentException("Unknown root strategy " + strategy);
            var visibility = strategy == "all" ? ResolveFromAssemblyStep.RootVisibility.Any : ResolveFromAssemblyStep.RootVisibility.PublicAndFamily;
            // Each insertion goes directly after this step, so the roots are added in reverse to
            // keep their order. For roots [a, b], b is inserted first and then a, which gives this
            // step, then a, then b.
            foreach (var root in (_roots ?? new NPath[0]).Reverse())
                Context.Pipeline.AddStepAfter(typeof(SetupAndRegisterUnityRootsSteps), new ResolveFromAssemblyStep(root, visibility));
        }
    }
}
