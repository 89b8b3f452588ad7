namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Folds what the target architecture decides.
    /// </summary>
    public class ArchitectureFixingStep
    {
    }
}
