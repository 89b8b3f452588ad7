namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Removes locals that no instruction uses.
    /// </summary>
    public class CleanupUnusedLocalsStep
    {
    }
}
