// Stand-in for the linker engine.
namespace Mono.Linker.Steps
{
    /// <summary>
    /// Removes the types of the COM and ETW features when they are disabled.
    /// </summary>
    public class RemoveFeaturesStep : BaseStep
    {
        public bool FeatureCOM { get; set; }

        public bool FeatureETW { get; set; }
    }
}
