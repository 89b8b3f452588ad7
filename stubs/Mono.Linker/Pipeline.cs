// Stand-in for the linker engine.
using System;
using System.Collections.Generic;
using Mono.Linker.Steps;
using Unity.TinyProfiling;

namespace Mono.Linker
{
    /// <summary>
    /// Runs its steps in order, each in a profiler section. A step may add steps after itself.
    /// </summary>
    public class Pipeline
    {
        readonly List<IStep> _steps = new List<IStep>();

        public void AppendStep(IStep step) => _steps.Add(step);

        public void AddStepBefore(Type target, IStep step)
        {
            var index = _steps.FindIndex(target.IsInstanceOfType);
            _steps.Insert(index < 0 ? _steps.Count : index, step);
        }

        public void AddStepAfter(Type target, IStep step)
        {
            var index = _steps.FindIndex(target.IsInstanceOfType);
            _steps.Insert(index < 0 ? _steps.Count : index + 1, step);
        }

        public void RemoveStep(Type type) => _steps.RemoveAll(type.IsInstanceOfType);

        public void Process(LinkContext context)
        {
            for (int i = 0; i < _steps.Count; i++)
            {
                using (TinyProfiler.Section(_steps[i].GetType().Name))
                    _steps[i].Process(context);
            }
        }
    }
}
