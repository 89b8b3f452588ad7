namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Removes branches that cannot be taken.
    /// </summary>
    public class UnreachableBranchRemovalStep
    {
    }
}
