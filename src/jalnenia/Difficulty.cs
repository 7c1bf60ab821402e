namespace jalnenia
{
    /// <summary>
    /// Stored in tournament assets; reordering changes what they point to.
    /// </summary>
    public enum Difficulty
    {
        Easy,
        Medium,
        Hard,
        VeryHard
    }
}
