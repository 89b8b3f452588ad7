namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Replaces calls to trivial setters with the field store.
    /// </summary>
    public class InlineSettersStep
    {
    }
}
