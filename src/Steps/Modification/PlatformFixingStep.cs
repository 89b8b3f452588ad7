namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Folds what the target platform decides.
    /// </summary>
    public class PlatformFixingStep
    {
    }
}
