namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Removes empty exception-handler scopes.
    /// </summary>
    public class EmptyScopeRemovalStep
    {
    }
}
