namespace AlreTro.Modification
{
    /// <summary>
    /// A code modification that a rule set can enable.
    /// </summary>
    public enum Feature
    {
        RemoveIl2CppForceOffPlatform,
        RemoveIl2CppForceOffArchitecture,
        RemoveEmptyNonReturningCalls,
        InlineDeterminableCalls,
        InlineGetters,
        InlineSetters,
        ConstantCompareReduction,
        UnreachableBranchRemoval,
        UnusedStores,
        EmptyBlocks,
        UnusedLocals,
        EmptyScope
    }
}
