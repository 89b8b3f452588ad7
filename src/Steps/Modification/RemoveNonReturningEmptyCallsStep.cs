namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Removes calls to empty methods that return nothing.
    /// </summary>
    public class RemoveNonReturningEmptyCallsStep
    {
    }
}
