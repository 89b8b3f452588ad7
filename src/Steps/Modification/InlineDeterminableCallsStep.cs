namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Replaces calls whose result is a constant with the constant.
    /// </summary>
    public class InlineDeterminableCallsStep
    {
    }
}
