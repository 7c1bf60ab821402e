namespace jalnenia
{
    /// <summary>
    /// Picks a tactic at random whenever the other boxer changes theirs.
    /// </summary>
    public class TacticsRandomStrategy : TacticsStrategy
    {
        public TacticsRandomStrategy(FightTactic tacticsType) : base(tacticsType)
        {
        }
    }
}
