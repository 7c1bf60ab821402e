namespace jalnenia
{
    /// <summary>
    /// Takes up the tactic the other boxer has just dropped.
    /// </summary>
    public class TacticsCopyStrategy : TacticsStrategy
    {
        public TacticsCopyStrategy(FightTactic tacticsType) : base(tacticsType)
        {
        }
    }
}
