using System.Collections.Generic;

namespace AlreTro.Modification
{
    /// <summary>
    /// The rewriting passes, in the order appended.
    /// </summary>
    public class ModificationPipeline
    {
        readonly List<object> _steps = new List<object>();

        public void AppendStep(object step) => _steps.Add(step);
    }
}
