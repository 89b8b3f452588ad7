namespace AlreTro.Steps.Marking
{
    /// <summary>
    /// Whether a method's body is stubbed: never, always, or while nothing uses it.
    /// </summary>
    public enum StubAction
    {
        None,
        Force,
        IfNotUsed
    }
}
