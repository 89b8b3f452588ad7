namespace AlreTro.Steps.Marking
{
    /// <summary>
    /// Whether a method's body is replaced by a stub: never, always, or only while nothing uses
    /// the method.
    /// </summary>
    public enum StubAction
    {
        None,
        Force,
        IfNotUsed
    }
}
