namespace jalnenia
{
    /// <summary>
    /// Stored in tournament assets and saves; reordering changes what they point to.
    /// </summary>
    public enum FightType
    {
        Exhibition,
        LocalMatch,
        WeeklyTournament,
        ChallengerTournament,
        ChampionFight,
        Qualifier,
        Championship,
        NamedTournament,
        TwitchExhibition
    }
}
