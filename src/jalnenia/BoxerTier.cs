namespace jalnenia
{
    /// <summary>
    /// Ordered ranks: values index arenas and facility ranks, so the order must not change.
    /// </summary>
    public enum BoxerTier
    {
        Amateur,
        Novice,
        Bronze,
        Silver,
        Gold,
        WorldClass
    }
}
