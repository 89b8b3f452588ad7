namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Removes branches to the next instruction.
    /// </summary>
    public class CleanupEmptyBranchesStep
    {
    }
}
