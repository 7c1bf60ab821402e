namespace jalnenia
{
    /// <summary>
    /// Trinket bonuses are a quarter stronger in the next fight within the week (the fight uses it
    /// up).
    /// </summary>
    public class AnEerieFeeling : DailyEvent
    {
        public AnEerieFeeling()
            : base("AnEerieFeeling", "An Eerie Feeling",
                  "Something strange is in the air. Trinket bonuses are 25% stronger in the next fight.", 7)
        {
        }

        public override bool Qualifies()
        {
            return base.Qualifies() && GameData.GetOwnedTrinkets().Count > 0;
        }
    }
}
