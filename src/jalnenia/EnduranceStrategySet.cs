namespace jalnenia
{
    /// <summary>
    /// Below EndurancePercentage of its max HP the boxer switches to Tactic.
    /// </summary>
    public class EnduranceStrategySet
    {
        public float EndurancePercentage;
        public FightTactic Tactic;

        public EnduranceStrategySet(float endurancePercentage, FightTactic tactic)
        {
            EndurancePercentage = endurancePercentage;
            Tactic = tactic;
        }
    }
}
