namespace jalnenia
{
    /// <summary>
    /// Uses SecondaryTactic when the boxer's MyStats beats the opponent's OpponentStats, and
    /// TacticsType otherwise.
    /// </summary>
    public class TacticsStatsDependentStrategy : TacticsStrategy
    {
        public BoxerAttributes MyStats;
        public BoxerAttributes OpponentStats;
        public FightTactic SecondaryTactic;

        public TacticsStatsDependentStrategy(FightTactic tacticsType, BoxerAttributes myStats, BoxerAttributes opponentStats, FightTactic secondaryTactic) : base(tacticsType)
        {
            MyStats = myStats;
            OpponentStats = opponentStats;
            SecondaryTactic = secondaryTactic;
        }
    }
}
