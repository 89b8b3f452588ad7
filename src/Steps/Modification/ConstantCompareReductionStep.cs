namespace AlreTro.Steps.Modification
{
    /// <summary>
    /// Folds comparisons of constants.
    /// </summary>
    public class ConstantCompareReductionStep
    {
    }
}
