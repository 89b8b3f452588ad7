namespace AlreTro.Steps.Marking
{
    /// <summary>
    /// Why a marking rule marked an item.
    /// </summary>
    public enum UnityDependencyInfo
    {
        Todo
    }
}
