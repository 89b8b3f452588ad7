namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Removes stores to locals that are never read.
    /// </summary>
    public class CleanupStrandedUnusedStoresStep
    {
    }
}
