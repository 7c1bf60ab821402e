namespace jalnenia
{
    /// <summary>
    /// The scenes the game loads by name; Initialization stays loaded at index 0.
    /// </summary>
    public enum SceneName
    {
        Initialization,
        Title,
        Office,
        Gym,
        Fight,
        Story
    }
}
