namespace AlreTro
{
    /// <summary>
    /// Engine stripping settings passed with --engine-stripping-flag.
    /// </summary>
    public enum EngineStrippingFlags
    {
        None
    }
}
