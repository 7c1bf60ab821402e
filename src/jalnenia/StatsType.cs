namespace jalnenia
{
    /// <summary>
    /// Values index the stat training page's stat items, in their order.
    /// </summary>
    public enum StatsType
    {
        Strength,
        Blocking,
        Endurance,
        Footwork,
        Accuracy,
        Speed,
        Technique
    }
}
