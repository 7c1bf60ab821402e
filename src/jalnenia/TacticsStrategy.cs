namespace jalnenia
{
    /// <summary>
    /// How a computer boxer picks its tactic. The plain strategy keeps TacticsType for the whole
    /// match; the subclasses change it as the fight goes (see FightBoxerController's Check methods).
    /// </summary>
    public class TacticsStrategy
    {
        public FightTactic TacticsType;

        public TacticsStrategy(FightTactic tacticsType)
        {
            TacticsType = tacticsType;
        }
    }
}
