namespace jalnenia
{
    /// <summary>
    /// Changes tactic as HP runs down. Sets are listed from the highest threshold to the lowest;
    /// the lowest one that HP is under applies.
    /// </summary>
    public class TacticsEnduranceStrategy : TacticsStrategy
    {
        public EnduranceStrategySet[] StrategySets;

        public TacticsEnduranceStrategy(FightTactic tacticsType, params EnduranceStrategySet[] strategySets) : base(tacticsType)
        {
            StrategySets = strategySets;
        }
    }
}
