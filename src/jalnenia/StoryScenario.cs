namespace jalnenia
{
    /// <summary>
    /// The story mode's scenarios; each one's scenes live in Data/Story/&lt;name&gt;/.
    /// </summary>
    public enum StoryScenario
    {
        A_Fisticuffs_Homecoming,
        An_Underdog_Story,
        The_Rock_from_Brockton,
        The_Pride_of_Harlem,
        Come_See_the_Excitement,
        Teddy_Roosevelt
    }
}
