namespace jalnenia
{
    /// <summary>
    /// Values are indices into the fight scene's arenas, after the six rank arenas (0-5).
    /// </summary>
    public enum CustomArenaType
    {
        None = 0,
        Military = 6,
        Harvard = 7,
        WhiteHouse = 8
    }
}
