using Mono.Linker.Steps;

namespace AlreTro.Steps
{
    /// <summary>
    /// Removes what marking did not reach; the stubbing steps run after it.
    /// </summary>
    public class UnitySweepStep : SweepStep
    {
    }
}
