namespace jalnenia
{
    /// <summary>
    /// Values follow the order of the tactic buttons and of the viewers' tactic poll choices
    /// (casts from the button index, the poll winner index and Random.Range(0, 4)).
    /// Balanced is the neutral default: base punch interval and no dodge/block change.
    /// </summary>
    public enum FightTactic
    {
        Balanced = 0,
        StayOnTheOffensive = 1,
        TakeRisks = 2,
        BideYourTime = 3
    }
}
