namespace jalnenia
{
    /// <summary>
    /// A computer boxer's fighting style; TacticsManager maps each to its tactics strategy.
    /// </summary>
    public enum BoxerArchetype
    {
        Brawler,
        Slugger,
        CounterPuncher,
        OutBoxer,
        Swarmer,
        Tactician,
        Mimic,
        Wildcard
    }
}
