namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Replaces calls to trivial getters with the field load.
    /// </summary>
    public class InlineGettersStep
    {
    }
}
