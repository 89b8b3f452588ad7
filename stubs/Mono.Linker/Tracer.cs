// Stand-in for the linker engine.
using System.Collections.Generic;

namespace Mono.Linker
{
    /// <summary>
    /// Passes what marking records to every dependency recorder.
    /// </summary>
    public class Tracer
    {
        readonly List<XmlDependencyRecorder> _recorders = new List<XmlDependencyRecorder>();

        public void AddRecorder(XmlDependencyRecorder recorder) => _recorders.Add(recorder);

        public void RecordDependency(object target, object reason)
        {
            foreach (var recorder in _recorders)
                recorder.RecordDependency(target, reason);
        }

        public void Finish()
        {
            foreach (var recorder in _recorders)
                recorder.Finish();
        }
    }
}
